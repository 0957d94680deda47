using System;
using System.IO;
using System.Text;
using System.Xml;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Reads and writes single elements of the add-in's XML files. A missing file or element reads
    /// as an empty string. With protect set, the value is stored as base64 of the DPAPI-protected
    /// UTF-8 bytes (Helpers.Protect / Helpers.Unprotect).
    /// </summary>
    class XMLParser
    {
        private const string RootName = "settings";
        // One file access at a time: a write (which empties the file first) meeting a read on
        // another thread fails with a sharing violation under Mono and leaves the file empty.
        private static readonly object fileLock = new object();

        public static string ReadTextNode(string file, string node, bool protect = false)
        {
            lock (fileLock)
            {
                try
                {
                    if (!File.Exists(file))
                    {
                        return string.Empty;
                    }
                    XmlDocument myXmlDoc = new XmlDocument();
                    myXmlDoc.Load(file);
                    XmlNodeList xmlNodes = myXmlDoc.GetElementsByTagName(node);
                    if (xmlNodes.Count == 0)
                    {
                        return string.Empty;
                    }
                    string text = xmlNodes[0].InnerText;
                    if (protect && !string.IsNullOrEmpty(text))
                    {
                        byte[] data = Helpers.Unprotect(Convert.FromBase64String(text));
                        return data == null ? string.Empty : Encoding.UTF8.GetString(data);
                    }
                    return text;
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "XMLParser.cs - ReadTextNode - node: " + node + " - Error: " + ex.Message);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Sets the first element with that name, adding it under the root when missing and creating
        /// the file when it does not exist. A null value empties the element.
        /// </summary>
        public static void ChangeXmlNode(string file, string node, string value, bool protect = false)
        {
            lock (fileLock)
            {
                try
                {
                    XmlDocument myXmlDoc = LoadOrCreate(file);
                    XmlNodeList xmlNodes = myXmlDoc.GetElementsByTagName(node);
                    XmlNode target = xmlNodes.Count > 0 ? xmlNodes[0] : myXmlDoc.DocumentElement.AppendChild(myXmlDoc.CreateElement(node));
                    string text = value ?? string.Empty;
                    if (protect && text.Length > 0)
                    {
                        // A failed protection returns null, so ToBase64String throws and nothing is written.
                        text = Convert.ToBase64String(Helpers.Protect(Encoding.UTF8.GetBytes(text)));
                    }
                    target.InnerText = text;
                    myXmlDoc.Save(file);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "XMLParser.cs - ChangeXmlNode - node: " + node + " - Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Creates the settings-app file with an empty rules node (empty rules read as no rules).
        /// </summary>
        public static void CreateXMLSettingsApp(string path)
        {
            lock (fileLock)
            {
                try
                {
                    XmlDocument myXmlDoc = LoadOrCreate(path);
                    if (myXmlDoc.GetElementsByTagName("rules").Count == 0)
                    {
                        myXmlDoc.DocumentElement.AppendChild(myXmlDoc.CreateElement("rules"));
                    }
                    myXmlDoc.Save(path);
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "XMLParser.cs - CreateXMLSettingsApp - Error: " + ex.Message);
                }
            }
        }

        private static XmlDocument LoadOrCreate(string file)
        {
            XmlDocument myXmlDoc = new XmlDocument();
            if (File.Exists(file))
            {
                myXmlDoc.Load(file);
                return myXmlDoc;
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            myXmlDoc.AppendChild(myXmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            myXmlDoc.AppendChild(myXmlDoc.CreateElement(RootName));
            return myXmlDoc;
        }
    }
}
