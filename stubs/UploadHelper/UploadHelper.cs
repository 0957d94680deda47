// Stand-in for the Krystalware.UploadHelper library, which no package registry serves: a small
// multipart/form-data POST of form fields and files, written from how Web.cs calls it.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace Krystalware.UploadHelper
{
    public class UploadFile
    {
        public UploadFile(string fileName, string contentType)
        {
            FileName = fileName;
            ContentType = contentType;
        }

        public string FileName { get; }
        public string ContentType { get; }
    }

    public static class HttpUploadHelper
    {
        /// <summary>
        /// Posts the fields and files as multipart/form-data with the add-in's API headers and
        /// returns the reply text. The files are sent as the fields "file0", "file1", ... The last
        /// argument selects nothing here.
        /// </summary>
        public static string Upload(string url, UploadFile[] files, NameValueCollection form, string apiKey, bool addEmailAsNote)
        {
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            req.Headers["X-api-key"] = apiKey;
            req.Headers["x-api-channel"] = "outlook";

            using (MemoryStream body = new MemoryStream())
            {
                foreach (string name in form.AllKeys)
                {
                    Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + form[name] + "\r\n");
                }
                for (int i = 0; i < files.Length; i++)
                {
                    Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file" + i + "\"; filename=\""
                        + Path.GetFileName(files[i].FileName) + "\"\r\nContent-Type: " + files[i].ContentType + "\r\n\r\n");
                    byte[] content = File.ReadAllBytes(files[i].FileName);
                    body.Write(content, 0, content.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");

                req.ContentLength = body.Length;
                using (Stream stream = req.GetRequestStream())
                {
                    body.WriteTo(stream);
                }
            }

            using (WebResponse response = req.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
