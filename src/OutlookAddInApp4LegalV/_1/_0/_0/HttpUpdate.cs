/*
 * Checks a remote update location for a newer add-in version and, on request, downloads and starts
 * the installer. CheckForUpdates and SettingCheckForUpdates both add a trailing slash to the URL
 * and fetch config.xml into ThisAddIn.temporary. At startup they fetch it directly; otherwise they
 * fetch it inside a wait window. They then read its version node and compare it with the running
 * version: the first method shows forms, the second returns a localized message.
 * WorkerMethodDownloadingFiles reuses the HttpUrl left by an earlier check, so a check must run
 * first on the same instance. Language serves localized strings from .resx files, and
 * LogExtensions caches loggers by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Cybeno;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// HttpUrl, startupGl and wc are set by a check method and then read by the worker callbacks,
    /// which receive only event args, so those callbacks depend on state from the most recent check
    /// on this instance.
    /// </summary>
    public class HttpUpdate
    {
        /// <summary>
        /// After a check this ends with "/", so the worker methods can append file names such as
        /// "config.xml" or "update.zip" directly.
        /// </summary>
        private string HttpUrl = string.Empty;
        /// <summary>
        /// Version text read from the downloaded config.xml, also copied into ThisAddIn.newVersion.
        /// </summary>
        public string httpversion = string.Empty;

        //to manage an option startup or web request
        private bool startupGl = false;

        private Helpers h = new Helpers();
        /// <summary>
        /// Replaced by the client created inside each check so that
        /// WorkerMethodLoadingCheckForUpdate downloads through it while that check runs.
        /// </summary>
        private WebClient wc = new WebClient();
        /// <summary>
        /// Set by WorkerMethodDownloadingFiles to the per-user folder that receives update.zip and
        /// its extracted files.
        /// </summary>
        private string directory = string.Empty;

        /// <summary>
        /// Only stores the URL and returns the localized "no updates found" text; no request is
        /// made and startup is not read.
        /// </summary>
        public string Update(string UpdateUrl, bool startup = false)
        {
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            HttpUrl = UpdateUrl;
            return language.get("Alert_No_updates_found");
        }

        /// <summary>
        /// With startup true, the download runs silently and any form opens on its own STA thread,
        /// so the caller is not blocked; with startup false, a wait window and modal dialogs are
        /// used. A failed download shows its message and ends the method.
        /// </summary>
        public void CheckForUpdates(string UpdateUrl, bool startup = false)
        {
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));

            HttpUrl = UpdateUrl;
            startupGl = startup;

            string BlockMsg = null;
            // When set, this block text is passed to every form shown below and stored in
            // ThisAddIn.A4OBlockMsg.
            if (ThisAddIn.IsNewApiVersion)
            {
                BlockMsg = language.get("Alert_OTA_blocked_not compatible_version");
                ThisAddIn.A4OBlockMsg = language.get("Alert_OTA_blocked_not compatible_version");
            }

            // A null or empty URL skips all network work and only shows the "no updates found"
            // dialog.
            if (!String.IsNullOrEmpty(HttpUrl))
            {
                using (WebClient client = new WebClient())
                {
                    if (!HttpUrl.EndsWith("/"))
                    {
                        HttpUrl += "/";
                    }

                    // Removes the previous copy so the version read after the download cannot come
                    // from an earlier check.
                    if (File.Exists(ThisAddIn.temporary + "\\config.xml"))
                        File.Delete(ThisAddIn.temporary + "\\config.xml");

                    // This callback is process-wide: it accepts a server certificate only when
                    // there are no SSL policy errors, and applies to all later ServicePointManager
                    // requests.
                    ServicePointManager.ServerCertificateValidationCallback = delegate (object senderX, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };

                    // Also process-wide, so the protocol set applies to every later request in the
                    // add-in.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    #region check url control
                    //when startup
                    try
                    {
                        wc = client;

                        if (startupGl)
                        {
                            // At startup the download blocks the calling thread and shows no UI.
                            wc.DownloadFile(@HttpUrl + "config.xml", ThisAddIn.temporary + "\\config.xml");
                        }
                        else
                        {
                            // The download runs in WorkerMethodLoadingCheckForUpdate; its rethrown
                            // exception lands in the catch below.
                            Cybeno.WaitWindow.Show(WorkerMethodLoadingCheckForUpdate, "Downloading, Please wait.....");
                        }
                    }
                    catch (Exception)
                    {
                        // At startup a failed download stays silent unless a block message exists.
                        if (startupGl)
                        {
                            if (BlockMsg != null)
                            {
                                // WinForms needs an STA thread with its own message loop, so the
                                // form runs there and this method returns immediately.
                                Thread thread = new Thread(() => {
                                    using (OTAInformationMessageBoxWebForm okInfoMessageBox = new OTAInformationMessageBoxWebForm(language.get("Alert_Please_contact _your_OTA_administrator"), BlockMsg))
                                        Application.Run(okInfoMessageBox);
                                });
                                thread.SetApartmentState(ApartmentState.STA);
                                thread.Start();
                            }
                        }
                        else
                        {
                            // A manual check reports a failed download with the same "no updates
                            // found" text, shown modally.
                            OTAMessageBoxWebForm okInfoMessageBox = new OTAMessageBoxWebForm(language.get("Alert_No_updates_found"), MessageTypeEnum.info, null, null, BlockMsg);
                            okInfoMessageBox.ShowDialog();
                        }
                        return;
                    }
                    #endregion

                    // The file exists here because every failed download returns from the catch
                    // above.
                    httpversion = XMLParser.ReadTextNode(ThisAddIn.temporary + "\\config.xml", "version");

                    ThisAddIn.newVersion = httpversion;
                    //update
                    if (Helpers.IsNewerVersion(ThisAddIn.version, httpversion))
                    {
                        ThisAddIn.IsUpdateFound = true;

                        if (startupGl)
                        {
                            Thread thread = new Thread(() => {
                                using (OTAUpdateMessageBoxWebForm okInfoMessageBox = new OTAUpdateMessageBoxWebForm(language.get("Alert_New_OTA_version_detected_updatenow"), httpversion, BlockMsg))
                                    Application.Run(okInfoMessageBox);
                            });
                            thread.SetApartmentState(ApartmentState.STA);
                            thread.Start();
                        }
                        else
                        {
                            OTAUpdateMessageBoxWebForm fc = new OTAUpdateMessageBoxWebForm(language.get("Alert_New_OTA_version_detected_updatenow"), httpversion, BlockMsg);
                            // Shown non-modally, so the method returns while the update form stays
                            // open.
                            fc.Show();
                        }
                    }
                    else
                    {
                        // A startup check with no update shows nothing unless there is a block
                        // message.
                        if (startupGl)
                        {
                            if (BlockMsg != null)
                            {
                                Thread thread = new Thread(() => {
                                    using (OTAInformationMessageBoxWebForm okInfoMessageBox = new OTAInformationMessageBoxWebForm(language.get("Alert_Please_contact _your_OTA_administrator"), BlockMsg))
                                        Application.Run(okInfoMessageBox);
                                });
                                thread.SetApartmentState(ApartmentState.STA);
                                thread.Start();
                            }
                        }
                        else
                        {
                            // Display always this message if it's a manual  checking OTA
                            OTAMessageBoxWebForm fc = new OTAMessageBoxWebForm(language.get("Alert_No_updates_found"), MessageTypeEnum.info, null, null, BlockMsg);
                            fc.ShowDialog();
                        }
                    }
                }
            }
            else
            {
                OTAMessageBoxWebForm fc = new OTAMessageBoxWebForm(language.get("Alert_No_updates_found"), MessageTypeEnum.info, null, null, BlockMsg);
                fc.ShowDialog();
            }
        }

        /// <summary>
        /// Runs the same download and comparison steps as CheckForUpdates but shows no result form
        /// and returns localized text. Every path below replaces Msg, so the result is always the
        /// new-version, no-updates or contact-administrator text. The block text reaches callers
        /// only through ThisAddIn.A4OBlockMsg.
        /// </summary>
        public string SettingCheckForUpdates(string UpdateUrl, bool startup = false)
        {
            string Msg = string.Empty;
            Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
            HttpUrl = UpdateUrl;
            startupGl = startup;
            if (ThisAddIn.IsNewApiVersion)
            {
                ThisAddIn.A4OBlockMsg = language.get("Alert_OTA_blocked_not compatible_version");
                Msg = language.get("Alert_OTA_blocked_not compatible_version");
            }
            if (!String.IsNullOrEmpty(HttpUrl))
            {
                using (WebClient client = new WebClient())
                {
                    if (!HttpUrl.EndsWith("/"))
                    {
                        HttpUrl += "/";
                    }

                    if (File.Exists(ThisAddIn.temporary + "\\config.xml"))
                        File.Delete(ThisAddIn.temporary + "\\config.xml");

                    ServicePointManager.ServerCertificateValidationCallback = delegate (object senderX, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    #region check url control
                    //when startup
                    try
                    {
                        wc = client;

                        if (startupGl)
                        {
                            wc.DownloadFile(@HttpUrl + "config.xml", ThisAddIn.temporary + "\\config.xml");

                        }
                        else
                        {
                            Cybeno.WaitWindow.Show(WorkerMethodLoadingCheckForUpdate, "Downloading, Please wait.....");
                        }
                    }
                    catch (Exception)
                    {
                        // Any failed download, including one rethrown by the wait window, yields
                        // the contact-administrator text.
                        Msg = language.get("Alert_Please_contact _your_OTA_administrator");
                        return Msg;
                    }

                    #endregion

                    httpversion = XMLParser.ReadTextNode(ThisAddIn.temporary + "\\config.xml", "version");

                    ThisAddIn.newVersion = httpversion;
                    //update
                    if (Helpers.IsNewerVersion(ThisAddIn.version, httpversion))
                    {
                        // Set only here; this method never clears it on the other paths.
                        ThisAddIn.IsUpdateFound = true;
                        Msg = language.get("Alert_New_OTA_version_detected_updatenow");
                    }
                    else
                    {
                        Msg = language.get("Alert_No_updates_found");
                    }
                }
            }
            else
            {
                Msg = language.get("Alert_No_updates_found");
            }
            return Msg;
        }

        /// <summary>
        /// Fetches config.xml through wc and HttpUrl as set by the calling check; on failure, it
        /// logs the URL and stack trace.
        /// </summary>
        private void WorkerMethodLoadingCheckForUpdate(object sender, WaitWindowEventArgs e)
        {

            try
            {
                wc.DownloadFile(@HttpUrl + "config.xml", ThisAddIn.temporary + "\\config.xml");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "HttpUpdate.cs  - " + "WorkerMethodLoadingCheckForUpdate -- httpURL: " + HttpUrl + Environment.NewLine + "Exception ERROR==" + ex.StackTrace);
                // WaitWindow.Show re-throws it, so the caller takes its error path.
                throw;
            }
        }

        /// <summary>
        /// Downloads update.zip into a fresh per-user folder, unpacks it, runs the helper cleanups,
        /// starts setup.exe and deletes the cached config.xml. Every exception is logged and
        /// swallowed, so the wait window's caller sees no error.
        /// </summary>
        public void WorkerMethodDownloadingFiles(object sender, WaitWindowEventArgs e)
        {
            try
            {
                #region load Latest version from server
                directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lanneria\\App4legal";
                // A recursive delete followed by recreation leaves an empty folder, so files from
                // an earlier update cannot mix with this one.
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }

                Directory.CreateDirectory(directory);
                using (WebClient client = new WebClient())
                {
                    ServicePointManager.ServerCertificateValidationCallback = delegate (object senderX, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // Because HttpUrl ends with "/" after a check, the archive is taken from the
                    // same location as config.xml.
                    client.DownloadFile(HttpUrl + "update.zip", directory + "\\update.zip");
                }
                #endregion

                #region unzip included Setup.exe
                if (File.Exists(directory + "\\update.zip"))
                {
                    // The archive is extracted into the same folder, which is why setup.exe is
                    // looked up there below.
                    Helpers.Unzip(directory + "\\update.zip", directory);

                    // Failures in removal and cleanup are only logged at INFO and never stop the
                    // installer launch.
                    try
                    {
                        Helpers.RemoveOldVersion();
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.INFO, "REMOVEOLDVERSION ERROR==" + ex.StackTrace);
                    }

                    try
                    {
                        Helpers.CleanCacheBatch();
                        Helpers.CleanCacheBatch();
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.INFO, "CLEANREGISTRY ERROR==" + ex.StackTrace);
                    }
                    // If the archive held no setup.exe at its root, Process.Start throws and the
                    // outer catch logs it.
                    Process.Start(directory + "\\setup.exe");

                    // With config.xml gone, the next check must download it again.
                    if (File.Exists(ThisAddIn.temporary + "/config.xml"))
                        File.Delete(ThisAddIn.temporary + "/config.xml");
                }
                #endregion                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Progress form-error " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Loads localized strings from "&lt;language&gt;.resx" under ThisAddIn.langpath, falling back
    /// to English.resx.
    /// </summary>
    public class Language
    {

        /// <summary>
        /// Stays null when the language folder is missing at construction; get handles that case.
        /// </summary>
        ResXResourceSet resxSet;
        public Language(string lang)
        {

            // The XmlDocument created here is not read.
            XmlDocument doc = new XmlDocument();

            // Paths are built by plain concatenation, so langpath must end with a separator; for
            // "French" the file is langpath + "French.resx".
            if (Directory.Exists(ThisAddIn.langpath))
            {
                try
                {
                    resxSet = new ResXResourceSet(ThisAddIn.langpath + lang + ".resx");
                }
                catch
                {
                    // If the selected file cannot be loaded, English.resx is written from embedded
                    // resources when absent and loaded instead.
                    if (!File.Exists(ThisAddIn.langpath + "English.resx"))
                    {
                        File.WriteAllText(ThisAddIn.langpath + "English.resx", Properties.Resources.English);
                    }
                    resxSet = new ResXResourceSet(ThisAddIn.langpath + "English.resx");
                }
            }
        }

        /// <summary>
        /// Returns "" when no resource set was loaded or the lookup throws. For a key absent from a
        /// loaded set, GetString returns null rather than "". On the null-set path it may create
        /// the folder and the four built-in .resx files, but this instance keeps returning ""
        /// because resxSet is not reloaded.
        /// </summary>
        public string get(string key)
        {
            try
            {
                if (resxSet == null)
                {
                    if (!Directory.Exists(ThisAddIn.langpath))
                    {
                        Directory.CreateDirectory(ThisAddIn.langpath);
                        File.WriteAllText(ThisAddIn.langpath + "English.resx", Properties.Resources.English);
                        File.WriteAllText(ThisAddIn.langpath + "Arabic.resx", Properties.Resources.Arabic);
                        File.WriteAllText(ThisAddIn.langpath + "French.resx", Properties.Resources.French);
                        File.WriteAllText(ThisAddIn.langpath + "Spanish.resx", Properties.Resources.Spanish);
                    }
                    // The ribbon is invalidated on every call that finds no resource set.
                    ThisAddIn.ribbonInstance.Invalidate();
                    return "";
                }
                else
                {
                    return resxSet.GetString(key);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Copies English.resx to "&lt;mylang&gt;.resx", overwriting any existing file, so a new
        /// language starts with the English texts.
        /// </summary>
        public static void createResource(string mylang)
        {
            string src = ThisAddIn.langpath + "English.resx";
            string dest = ThisAddIn.langpath + mylang + ".resx";
            File.Copy(src, dest, true);
        }

        /// <summary>
        /// Maps a lowercase two-letter code to a "Name-code" label, e.g. "fr" gives "French-fr".
        /// Any other value, including uppercase codes or null, reaches default and throws "Not
        /// Available".
        /// </summary>
        public static String GetLang(string lang)
        {
            switch (lang)
            {
                case "ar":
                    return "Arabic-ar";
                case "fr":
                    return "French-fr";
                case "en":
                    return "English-en";
                case "de":
                    return "German-de";
                case "ru":
                    return "Russian-ru";
                case "zh":
                    return "Chinese-zh";
                case "it":
                    return "Italian-it";
                case "es":
                    return "Spanish-es";
                case "tr":
                    return "Turkish-tr";
                case "ja":
                    return "Japanese-ja";
                case "la":
                    return "Latin-la";
                case "cs":
                    return "Czech-cs";
                case "el":
                    return "Greek-el";
                case "hy":
                    return "Armenian-hy";
                default:
                    throw new Exception("Not Available");
            }

        }

        /// <summary>
        /// Rewrites the .resx at path with the values in data, copying each key's comment from the
        /// existing file, or from English.resx when path does not exist yet. Only keys in data are
        /// written. A key absent from the source makes dict[key] throw; the exception is logged,
        /// and the method returns normally.
        /// </summary>
        public static void UpdateResourceFileTrial(Hashtable data, string path)
        {
            try
            {
                Hashtable item = new Hashtable();
                string enFilePath = ThisAddIn.langpath + "English.resx";
                string alias = string.Empty;
                ResXResourceReader rsxr = null;
                if (!File.Exists(path))
                {
                    rsxr = new ResXResourceReader(enFilePath);
                }
                else
                {
                    rsxr = new ResXResourceReader(path);
                }

                // With data nodes enabled, enumeration yields ResXDataNode values, so the cast
                // below works and comments are readable.
                rsxr.UseResXDataNodes = true;
                Dictionary<string, string> dict = new Dictionary<string, string>();
                rsxr.UseResXDataNodes = true;
                IDictionaryEnumerator id = rsxr.GetEnumerator();

                List<ResXDataNode> nodeList = new List<ResXDataNode>();
                foreach (DictionaryEntry entry in rsxr)
                {
                    nodeList.Add((ResXDataNode)entry.Value);
                }

                foreach (ResXDataNode node in nodeList)
                {
                    dict.Add(node.Name, node.Comment);
                }

                ResXResourceWriter rw = new ResXResourceWriter(path);

                foreach (string key in data.Keys)
                {
                    // The new node takes its value from data and its comment from the source file.
                    ResXDataNode node = new ResXDataNode(key, data[key]);
                    node.Comment = dict[key];
                    rw.AddResource(node);
                }
                // Generate writes all added nodes to path, and Close releases the file.
                rw.Generate();
                rw.Close();
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "UpdateResourceFileTrial-Function error in saving Language file " + exc.ToString());
            }
        }
    }

    /// <summary>
    /// Keeps one ILog per name in a concurrent dictionary, so repeated calls for the same name
    /// return the same logger.
    /// </summary>
    public static class LogExtensions
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, LoggingExtensions.Logging.ILog> _dictionary = new System.Collections.Concurrent.ConcurrentDictionary<string, LoggingExtensions.Logging.ILog>();

        /// <summary>
        /// The key is the compile-time type T, not the runtime type: calling this on a variable
        /// typed object gives the "System.Object" logger.
        /// </summary>
        public static LoggingExtensions.Logging.ILog Log<T>(this T type)
        {
            string typeName = typeof(T).FullName;
            return typeName.Log();
        }

        public static LoggingExtensions.Logging.ILog Log(this string objectName)
        {
            // GetOrAdd calls the factory only for a missing name; under concurrent first calls it
            // may run more than once, but one logger is stored.
            return _dictionary.GetOrAdd(objectName, LoggingExtensions.Logging.Log.GetLoggerFor);
        }
    }
}
