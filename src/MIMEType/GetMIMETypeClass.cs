using System.Web;

namespace MIMEType
{
    public class GetMIMETypeClass
    {
        /// <summary>
        /// Returns the MIME type for a file extension given with its leading dot, or
        /// "application/octet-stream" when it is not known.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            string mimeType = string.IsNullOrEmpty(extension) ? null : MimeMapping.GetMimeMapping("x" + extension);
            return string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType;
        }
    }
}
