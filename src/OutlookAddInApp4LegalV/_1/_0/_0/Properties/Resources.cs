/*
 * Reads the add-in's embedded files out of the assembly's manifest resources: PNG images, one
 * icon, batch and .resx text, an HTML page and a zip. Every property passes a file name to one of
 * four readers. Each reader calls Open for the stream, then converts the data and closes the
 * stream before returning. Open is the single place where a missing name becomes an error. Nothing
 * is cached, so the caller owns each Bitmap or Icon it receives and is responsible for disposing
 * it.
 */
using System.Drawing;
using System.IO;

namespace OutlookAddInApp4LegalV._1._0._0.Properties
{
    /// <summary>
    /// The add-in's resources. Each file of the Resources folder is embedded in the assembly under
    /// "OutlookAddInApp4LegalV._1._0._0.Properties.Resources." + its file name, and every property
    /// reads it again on each call, so callers get their own copy.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// This must match the manifest names exactly, trailing dot included, because
        /// GetManifestResourceStream compares names case-sensitively. For example, "About.png" is
        /// looked up as "OutlookAddInApp4LegalV._1._0._0.Properties.Resources.About.png".
        /// </summary>
        private const string Prefix = "OutlookAddInApp4LegalV._1._0._0.Properties.Resources.";

        private static Stream Open(string fileName)
        {
            Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(Prefix + fileName);
            // GetManifestResourceStream gives null for an unknown name. Throwing here reports the
            // full resource name that was asked for, instead of letting a reader fail later on a
            // null stream.
            if (stream == null)
            {
                throw new FileNotFoundException("Embedded resource not found: " + Prefix + fileName);
            }
            return stream;
        }

        private static Bitmap GetBitmap(string fileName)
        {
            // The copy does not depend on the stream, which is closed here.
            using (Stream stream = Open(fileName))
            using (Bitmap bitmap = new Bitmap(stream))
            {
                // A Bitmap built straight from a stream needs that stream to stay open for as long
                // as the image lives. The image is therefore redrawn into a second Bitmap before
                // both the first image and the stream are disposed.
                return new Bitmap(bitmap);
            }
        }

        private static Icon GetIcon(string fileName)
        {
            using (Stream stream = Open(fileName))
            {
                // The icon is returned after the stream is closed. This works because the Icon
                // constructor reads the icon data in full.
                return new Icon(stream);
            }
        }

        private static string GetText(string fileName)
        {
            // StreamReader detects a byte order mark and otherwise decodes as UTF-8. Disposing the
            // reader also closes the resource stream that Open returned.
            using (StreamReader reader = new StreamReader(Open(fileName)))
            {
                return reader.ReadToEnd();
            }
        }

        private static byte[] GetBytes(string fileName)
        {
            using (Stream stream = Open(fileName))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                // ToArray copies only the bytes written, not the MemoryStream's larger internal
                // buffer, so the array length equals the resource size.
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Each image property decodes its PNG again on every read and hands out a new Bitmap. Code
        /// that shows the same image many times pays for a decode each time, so it should keep one
        /// instance and dispose it itself.
        /// </summary>
        internal static Bitmap A4O_Outlook32 { get { return GetBitmap("A4O_Outlook32.png"); } }
        internal static Bitmap About { get { return GetBitmap("About.png"); } }
        internal static Bitmap activities32 { get { return GetBitmap("activities32.png"); } }
        internal static Bitmap activity48 { get { return GetBitmap("activity48.png"); } }
        internal static Bitmap addNew32 { get { return GetBitmap("addNew32.png"); } }
        internal static Bitmap Alltasks { get { return GetBitmap("Alltasks.png"); } }
        internal static Bitmap app4legal64 { get { return GetBitmap("app4legal64.png"); } }
        internal static Bitmap Companies { get { return GetBitmap("Companies.png"); } }
        internal static Bitmap company32 { get { return GetBitmap("company32.png"); } }
        internal static Bitmap Contact { get { return GetBitmap("Contact.png"); } }
        internal static Bitmap contact32 { get { return GetBitmap("contact32.png"); } }
        internal static Bitmap contract32 { get { return GetBitmap("contract32.png"); } }
        internal static Bitmap expense32 { get { return GetBitmap("expense32.png"); } }
        internal static Bitmap favicon { get { return GetBitmap("favicon.png"); } }
        internal static Bitmap hearing32 { get { return GetBitmap("hearing32.png"); } }
        internal static Bitmap Home { get { return GetBitmap("Home.png"); } }
        internal static Bitmap IPCase { get { return GetBitmap("IPCase.png"); } }
        internal static Bitmap ipCase32 { get { return GetBitmap("ipCase32.png"); } }
        internal static Bitmap Legal { get { return GetBitmap("Legal.png"); } }
        internal static Bitmap legalMatter32 { get { return GetBitmap("legalMatter32.png"); } }
        internal static Bitmap Litigation { get { return GetBitmap("Litigation.png"); } }
        internal static Bitmap litigation32 { get { return GetBitmap("litigation32.png"); } }
        internal static Bitmap lock_blue { get { return GetBitmap("lock_blue.png"); } }
        internal static Bitmap logtime32 { get { return GetBitmap("logtime32.png"); } }
        internal static Bitmap meeting32 { get { return GetBitmap("meeting32.png"); } }
        internal static Bitmap Note { get { return GetBitmap("Note.png"); } }
        internal static Bitmap note32 { get { return GetBitmap("note32.png"); } }
        internal static Bitmap OTAViewCase { get { return GetBitmap("OTAViewCase.png"); } }
        internal static Bitmap Reminder { get { return GetBitmap("Reminder.png"); } }
        internal static Bitmap setup32 { get { return GetBitmap("setup32.png"); } }
        internal static Bitmap Task { get { return GetBitmap("Task.png"); } }
        internal static Bitmap task32 { get { return GetBitmap("task32.png"); } }
        internal static Bitmap update { get { return GetBitmap("update.png"); } }

        internal static Icon Logo31 { get { return GetIcon("Logo31.ico"); } }

        /// <summary>The batch file Helpers.CleanCacheBatch writes to a temporary .bat and runs.</summary>
        internal static string CleanCache { get { return GetText("CleanCache.bat"); } }

        /// <summary>The language files (.resx text) written into ThisAddIn.langpath.</summary>
        internal static string English { get { return GetText("English.resx"); } }
        internal static string Arabic { get { return GetText("Arabic.resx"); } }
        internal static string French { get { return GetText("French.resx"); } }
        internal static string Spanish { get { return GetText("Spanish.resx"); } }

        /// <summary>The page of AddCompanyV8 (HTML text), written into the web resources folder.</summary>
        internal static string AddCompanyV8 { get { return GetText("AddCompanyV8.html"); } }

        /// <summary>The zipped web resources folder extracted into ThisAddIn.WebResourcePath.</summary>
        internal static byte[] webresources { get { return GetBytes("webresources.zip"); } }
    }
}
