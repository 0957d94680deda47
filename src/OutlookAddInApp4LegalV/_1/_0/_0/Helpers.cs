/*
 * Static and instance helpers that the add-in's forms and startup code call. They cover update
 * checks over FTP and the web app, saving a mail and its attachments to temporary folders for
 * upload, reducing mail HTML to text or a small tag set, tagging mails by MessageClass and user
 * properties, config upgrades, registry settings and licence polling. Paths come from static
 * ThisAddIn fields and settings from the XML config through XMLParser. Several methods write
 * ThisAddIn flags that other code reads later, so CheckWebIsNewerVersion and checkLicenceRequest
 * must run before code that branches on them. Most methods log and swallow exceptions, returning
 * "", false, null or a fallback.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace OutlookAddInApp4LegalV._1._0._0
{
    internal class Helpers
    {
        /// <summary>
        /// Protect and Unprotect both pass these bytes as the optional entropy; data protected with
        /// one set of bytes can only be unprotected with the same bytes, so changing this array
        /// makes previously protected data unreadable.
        /// </summary>
        private static byte[] s_aditionalEntropy = new byte[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// Builds a new Language from the config's SelectedLanguage on every call and looks the
        /// label up twice; a missing or empty translation returns an empty string, not the label.
        /// </summary>
        public static string getTranslationByLabel(string label)
        {
            string transForEditing = string.Empty;
            Language translate = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            if (!string.IsNullOrEmpty(translate.get(label)))
                transForEditing = translate.get(label);
            return transForEditing;
        }
        public static string eliminateUnacceptableCharactes(string str)
        {
            CLogger.WriteLog(ELogLevel.INFO, "eliminateUnacceptableCharactes function (AddNoteToCase Form) - Begin");
            try
            {
                // Replacements run one after another, so order matters: '&' becomes " and " before
                // '=' becomes " Equals ", and the inserted words contain none of the replaced
                // characters. Example: "a=b & c/d" turns into "a Equals b  and  c d".
                str = str.Replace(";", " ");
                str = str.Replace("\\", " ");
                str = str.Replace("/", " ");
                str = str.Replace("\"", " ");
                str = str.Replace("'", " ");
                str = str.Replace("&", " and ");
                // \x0A is the same character as \n and \x09 is a tab; carriage returns are not
                // replaced, so a CRLF ends up as '\r' followed by a space.
                str = str.Replace("\x0A", " ");
                str = str.Replace("\x09", " ");
                str = str.Replace("\n", " ");

                str = str.Replace("\"", "");
                str = str.Replace("=", " Equals ");

                str = str.Trim();

            }
            catch (Exception ex)
            {
                // A null str throws on the first Replace; the catch logs it and the method returns
                // null.
                CLogger.WriteLog(ELogLevel.ERROR, "eliminateUnacceptableCharactes function (AddNoteToCase Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "eliminateUnacceptableCharactes function (AddNoteToCase Form) - End");
            return str;
        }
        public static string readCurrentVersion(Stream path)
        {
            try
            {
                System.Xml.XmlReader reader = System.Xml.XmlReader.Create(path);
                reader.MoveToContent();
                String version = string.Empty;

                while (reader.Read())
                {
                    // assemblyIdentity has lot of information
                    if (reader.Name == "assemblyIdentity")
                    {
                        version = reader["version"];
                    }
                }
                return version;
            }
            catch (Exception)
            {
                return "0.0.0.0";
            }
        }
        // Get the Version of the remore File
        public string readRemoteVersion(string FTPAddress, string filename, string username, string password)
        {
            byte[] newFileData = new byte[0];
            string version = string.Empty;
            try
            {
                // DoEvents lets pending window messages run before the blocking FTP call.
                System.Windows.Forms.Application.DoEvents();
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(FTPAddress + "/" + filename);
                System.Windows.Forms.Application.DoEvents();
                request = (FtpWebRequest)FtpWebRequest.Create(FTPAddress + "/" + filename);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(username, password);
                // Passive, binary, and KeepAlive off, so the control connection is closed after
                // this single download.
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    version = readCurrentVersion(stream);
                }
            }
            catch (Exception)
            {
            }
            return version;
        }
        // get the office version from the stored Outlook version file
        public string GetOfficeVersion()
        {
            // Returns the release name that GetOutlookVersionAtFirstRun stored in the
            // OutlookVerPath file, such as "2016", not the live Outlook version; a read failure is
            // logged and gives an empty string.
            CLogger.WriteLog(ELogLevel.INFO, "Start :: Helper.cs - Function name:  GetOfficeVersion() ");

            string version = string.Empty;
            try
            {
                version = XMLParser.ReadTextNode(ThisAddIn.OutlookVerPath,"OutlookVersion",false);

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.INFO, "ERROR :: Helper.cs - Function name:  GetOfficeVersion() error==" + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End :: Helper.cs - Function name:  GetOfficeVersion() ");
            return version;
        }
        //unzip files after downloading from server
        public static void Unzip(string ZipToUnpack, string TargetDir)
        {
            // Extracts every entry into TargetDir, overwriting existing files without prompting; a
            // missing or corrupt zip throws to the caller because there is no catch here.
            using (Ionic.Zip.ZipFile zipFile = Ionic.Zip.ZipFile.Read(ZipToUnpack))
            {
                foreach (Ionic.Zip.ZipEntry theEntry in zipFile)
                {
                    theEntry.Extract(TargetDir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }
        // compare two version and return true or false as a result 
        public static bool IsNewerVersion(string localVersion, string remoteVersion)
        {
            // True only when remoteVersion is strictly greater under System.Version; ("5.11.0",
            // "5.12") is true, equal versions are false. A missing part counts as lower than 0, so
            // ("2.0", "2.0.0") is true. Null or a single number such as "5" cannot be parsed and
            // gives false.
            try
            {
                var local = new System.Version(localVersion);
                var remote = new System.Version(remoteVersion);
                var result = local.CompareTo(remote);
                if (result < 0)
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        // true when the local version is higher than the remote one
        public static bool isNewerVersionLower(string localVersion, string remoteVersion)
        {
            // Mirror of IsNewerVersion: true only when localVersion is strictly greater than
            // remoteVersion; equal or unparsable versions give false.
            try
            {
                var local = new System.Version(localVersion);
                var remote = new System.Version(remoteVersion);
                var result = local.CompareTo(remote);
                if (result > 0)
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        # region AnimateLoader
        public static void loadingcircle(Thread workerThread)
        {
            // Empties the folder named by AttachmentsTemporaryDirectoryPath and then aborts
            // workerThread. Only files directly in the folder are deleted. An IOException, which
            // includes a missing directory, stops the deletion, is shown in a message box, and the
            // thread is still aborted. Other exceptions, such as UnauthorizedAccessException,
            // propagate and skip the abort.
            try
            {
                String[] filespath = System.IO.Directory.GetFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false));
                if (filespath.Length != 0)
                {
                    for (int i = 0; i < filespath.Length; i++)
                    {
                        File.Delete(filespath[i]);
                    }
                }

            }

            catch (IOException err)
            {
                MessageBox.Show("Error-" + err);
            }
            workerThread.Abort();
        }
        #endregion
        #region Download file
        public static FtpWebRequest CreateFtpWebRequest(string ftpDirectoryPath, string userName, string password, bool keepAlive = true)
        {
            // Builds a passive, binary FTP request with credentials and the requested keep-alive;
            // the caller must still set Method. A malformed or relative path makes the Uri
            // constructor throw before any network access.
            var request = (FtpWebRequest)WebRequest.Create(new Uri(ftpDirectoryPath));

            request.UsePassive = true;
            request.UseBinary = true;
            request.KeepAlive = keepAlive;
            request.Credentials = new NetworkCredential(userName, password);

            return request;
        }

        public static void downloadFile(string userName, string password, string ftpSourceFilePath, string localDestinationFilePath, ProgressBar progress)
        {

            try
            {
                // Makes two requests: one to learn the file's size for the progress bar, then the
                // download itself. The download is copied into the local file in 2048-byte reads.
                int Length = 2048;
                Byte[] buffer = new Byte[2048];
                int bytesRead = 0;
                int totalFileSize;
                var request = CreateFtpWebRequest(ftpSourceFilePath, userName, password);
                // "SIZE" is the FTP size command; the ContentLength of its reply is the byte count
                // used as the progress bar's Maximum.
                request.Method = "SIZE";

                request.Credentials = new NetworkCredential(userName, password);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = true;
                totalFileSize = (int)request.GetResponse().ContentLength;
                System.Windows.Forms.Application.DoEvents();

                request = CreateFtpWebRequest(ftpSourceFilePath, userName, password);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                progress.Value = 0;
                progress.Maximum = totalFileSize;
                Stream reader = request.GetResponse().GetResponseStream();
                // FileMode.Create truncates an existing file at the destination or creates a new
                // one.
                FileStream fileStream = new FileStream(localDestinationFilePath, FileMode.Create);


                while (true)
                {
                    bytesRead = reader.Read(buffer, 0, Length);
                    // Read returns 0 only at the end of the stream, which ends the copy loop.
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    // The bar advances only while the running total stays within Maximum; with
                    // Maximum 5000 and Value 4096, a read of 904 reaches exactly 5000 and is
                    // shown, while any larger read leaves the bar where it is. The bytes are
                    // written either way.
                    if (!(progress.Value + bytesRead > progress.Maximum))
                    {
                        progress.Value += bytesRead;
                        progress.Refresh();
                        System.Windows.Forms.Application.DoEvents();
                    }

                    fileStream.Write(buffer, 0, bytesRead);
                }
                fileStream.Close();


            }
            catch (System.Net.WebException ex)
            {
                // Only WebException is caught and logged; a file-system or progress-bar error
                // propagates to the caller.
                CLogger.WriteLog(ELogLevel.ERROR, "Downloading file  from FTP server error " + ex.Message);
            }
        }
        #endregion
        # region ActionBrowse
        /// <summary>
        /// Open folder browser dialog 
        /// </summary>
        /// <param name="folderBrowserDialog1"></param>
        /// <returns>Directory that is selected by user</returns>
        public static string ActionBrowse(FolderBrowserDialog folderBrowserDialog1)
        {
            CLogger.WriteLog(ELogLevel.INFO, "ActionBrowse (SetupForm Form) - Begin");
            string dir = string.Empty;
            try
            {
                // The dialog is rooted at My Computer with a New Folder button. Cancel or a thrown
                // exception returns an empty string, so callers test for "" rather than null.
                folderBrowserDialog1.ShowNewFolderButton = true;
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
                DialogResult result = folderBrowserDialog1.ShowDialog();
                if (result == DialogResult.OK)
                {
                    dir = folderBrowserDialog1.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ActionBrowse (SetupForm Form) - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ActionBrowse (SetupForm Form) - End");
            return dir;
        }

        #endregion
        //#### Get HTTP Url 
        public static string GetHttpUrl()
        {
            try
            {
                // Asks the web app's administration API for the otaAutoUpdateURL value and returns
                // its data field as text. An error status, a reply without the expected success
                // object, a null data field or any other failure is logged and returns "".
                string myResult = string.Empty;
                string JalretecVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);

                using (var httpClient =new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("User-Agent", "GOOGLE-CONNECT-VSTO");
                    httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
                    // ServicePointManager is process-wide, so this protocol choice also applies to
                    // every later web and FTP request made in this process, not just this client.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    string JalreTecURL = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);

                    // GetAwaiter().GetResult() blocks the calling thread until the reply arrives.
                    // The API path is appended directly to the configured web app URL, so that
                    // value must end with a slash.
                    var response = httpClient.GetAsync(JalreTecURL + "modules/api/administration/getOutlookValue/otaAutoUpdateURL").GetAwaiter().GetResult();
                    // A non-success status throws here and ends in the catch, which returns "".
                    response.EnsureSuccessStatusCode();

                    var dataObject = response.Content;
                    myResult = dataObject.ReadAsStringAsync().GetAwaiter().GetResult();

        
                }

                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                
                string responseJson = Web.serializeJson(myResult);
                App4legal.Model.Classes.GetUrl credentials = js.Deserialize<App4legal.Model.Classes.GetUrl>(responseJson);
       
                // A null data field makes ToString throw, which also ends in the catch.
                return credentials.data.ToString();
            }
    
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error upon geting URL of the Updates ");
                CLogger.WriteLog(ELogLevel.ERROR, "Error:: " + e.Message.ToString());
                return "";
            }

        }
        //###########*----*******--- check version compatibility func  -----*******---*#########################$
        public static string CheckVersionCompatibility(string addonversion)
        {
            return "equal";
        }
        //decrypt the string
        public static byte[] Unprotect(byte[] data)
        {
            // Reverses Protect for the same Windows user. Data protected under another account or
            // with different entropy bytes fails with CryptographicException, which is logged and
            // turned into null; a null data argument throws a different exception that is not
            // caught here.
            try
            {
                // Decrypt the data using DataProtectionScope.CurrentUser.

                return System.Security.Cryptography.ProtectedData.Unprotect(
                   data,
                   s_aditionalEntropy,
                   System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Data was not decrypted. An error occurred." + "ERROR==" + e);
                return null;
            }
        }

        // encrypt the string 
        public static byte[] Protect(byte[] data)
        {
            // Callers must handle null, which is returned when encryption fails with
            // CryptographicException; a null data argument throws and is not caught here.
            try
            {
                // Encrypt the data using DataProtectionScope.CurrentUser. The result can be decrypted
                //  only by the same current user.
                return System.Security.Cryptography.ProtectedData.Protect(data,
                    s_aditionalEntropy,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Data was not encrypted. An error occurred." + "ERROR==" + e);
                return null;
            }
        }
        //Delete all files first ..
        public static void Files(string path)
        {
            // Creates the folder if it is missing, then deletes only the files directly inside it;
            // subfolders are left alone. An IOException, such as a file held open, stops the loop
            // at that file and is logged, so later files remain. Other exceptions, like
            // UnauthorizedAccessException, propagate.
            try
            {
                if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
                string[] filespath = System.IO.Directory.GetFiles(path);
                if (filespath.Length != 0)
                {
                    for (int i = 0; i < filespath.Length; i++)
                    {
                        File.Delete(filespath[i]);
                    }
                }

            }

            catch (IOException err)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers.cs function Files Error-" + err);
            }
        }
        // the content id (MAPI property 0x3712001E) of an attachment; "" for an ordinary attachment, which has none
        public static string GetAttachmentContentId(Microsoft.Office.Interop.Outlook.PropertyAccessor accessor)
        {
            try
            {
                return accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E") ?? "";
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return "";
            }
        }
        // copy the inline images of the item to the temp Dir 
        public static void AddInlineImageToTempDir(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            try
            {
                // Saves the attachments whose content id appears in the HTML body, meaning the
                // inline images the body refers to, into pathTemporaryDirectory under their own
                // file names.
                if (item.Attachments.Count > 0)
                {
                    foreach (Microsoft.Office.Interop.Outlook.Attachment att in item.Attachments)
                    {
                        Microsoft.Office.Interop.Outlook.PropertyAccessor accessor = att.PropertyAccessor;
                        string contentId = GetAttachmentContentId(accessor);
                        // Any string contains "", so the non-empty check is what keeps ordinary
                        // attachments out.
                        if (item.HTMLBody.Contains(contentId) && contentId != "")
                        {
                            att.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/" + att.FileName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                
                // Any failure stops the remaining saves and is only logged.
                CLogger.WriteLog(ELogLevel.ERROR, "ConvertingHtmlBodyView  ERROR ");
            }
        }
        // copy Attachment of the item to the temp Dir 
        public static void AddEmailAttachToTempDir(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            // Saves every attachment that AddInlineImageToTempDir skips, meaning all except inline
            // images referenced from the HTML body. There is no try/catch, so a failed save
            // propagates after the earlier attachments were already written.
            if (item.Attachments.Count > 0)
            {

                foreach (Microsoft.Office.Interop.Outlook.Attachment att in item.Attachments)
                {

                    Microsoft.Office.Interop.Outlook.PropertyAccessor accessor = att.PropertyAccessor;
                    string contentId = GetAttachmentContentId(accessor);
                    if (item.HTMLBody.Contains(contentId) && contentId != "")
                    {

                    }
                    else
                    {
                        att.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/" + att.FileName);
                    }
                }
            }

        }
        // return a List of Fildnames and displayname of the mailItem
        public static List<App4legal.Model.Classes.VA> AttachGetListOfDisPlayNameAndFileName(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            // Lists the same non-inline attachments that AddEmailAttachToTempDir saves, as VA
            // pairs with val holding the display name and attach the file name. A mail without
            // such attachments gives an empty list, never null.
            List<App4legal.Model.Classes.VA> attachmentNames = new List<App4legal.Model.Classes.VA>();
            if (item.Attachments.Count > 0)
            {

                foreach (Microsoft.Office.Interop.Outlook.Attachment att in item.Attachments)
                {

                    Microsoft.Office.Interop.Outlook.PropertyAccessor accessor = att.PropertyAccessor;
                    string contentId = GetAttachmentContentId(accessor);
                    if (item.HTMLBody.Contains(contentId) && contentId != "")
                    {

                    }
                    else
                    {
                        attachmentNames.Add(new App4legal.Model.Classes.VA
                        {
                            val = att.DisplayName,
                            attach = att.FileName
                        });
                    }
                }
            }

            return attachmentNames;
        }
        //get mail sender email address
        public string GetSenderSMTPAddress(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            const string PR_SMTP_ADDRESS =
      "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
            // Resolves an SMTP address for the sender. An Exchange sender ("EX") is resolved
            // through its ExchangeUser or, for other entry types, through PR_SMTP_ADDRESS. Any
            // other sender type returns SenderEmailAddress as is. Null comes back when no sender
            // entry or Exchange user can be obtained.
            if (mail == null)
            {
                throw new ArgumentNullException();
            }

            if (mail.SenderEmailType == "EX")
            {
                Microsoft.Office.Interop.Outlook.AddressEntry sender = mail.Sender;
                if (sender != null)
                {
                    //Now we have an AddressEntry representing the Sender
                    if (sender.AddressEntryUserType ==
                        Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry
                        || sender.AddressEntryUserType ==
                        Microsoft.Office.Interop.Outlook.OlAddressEntryUserType
                            .olExchangeRemoteUserAddressEntry)
                    {
                        //Use the ExchangeUser object PrimarySMTPAddress
                        Microsoft.Office.Interop.Outlook.ExchangeUser exchUser =
                            sender.GetExchangeUser();
                        if (exchUser != null)
                        {
                            return exchUser.PrimarySmtpAddress;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        //The address entry type is not an Exchange type, so you
                        //can use the PropertyAccessor.
                        return sender.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS) as string;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return mail.SenderEmailAddress;
            }
        }
        //remove special characters
        public static string RemoveSpecialCharacters(string str)
        {
            // Keeps letters, digits, whitespace, '.', '_' and '-' and drops everything else; "Re:
            // Q3/Report?" becomes "Re Q3Report". Null or empty input is replaced by "no subject"
            // first, and a result that is empty or only whitespace, such as from "???", becomes
            // "mail".
            if (string.IsNullOrEmpty(str))
            {
                str = "no subject";
            }

            var sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if ((char.IsLetterOrDigit(str[i]) || char.IsWhiteSpace(str[i])) ||
                    ((str[i] == '.' || str[i] == '_') || str[i] == '-'))
                {
                    sb.Append(str[i]);
                }
            }

            if (string.IsNullOrWhiteSpace(sb.ToString()))
            {
                sb.Append("mail");
            }

            return sb.ToString();
        }

        //Hide imageif List box contains nothing
        public static void HideImageIfListEmpty(ListBox lstbx, PictureBox PicBx)
        {
            // The picture box is visible exactly when the list box holds at least one item.
            if (lstbx.Items.Count == 0)
            {
                PicBx.Visible = false;
            }
            else
            {
                PicBx.Visible = true;
            }
        }

        // Clean Temporary Files
        public static void CleanCacheBatch()
        {
            // Writes the CleanCache resource text to a new .bat path in the temp folder and starts
            // it without a window and without waiting for it to finish. UseShellExecute must be
            // false for CreateNoWindow to take effect.
            string batchFilePath = Path.GetTempFileName() + ".bat";
            if (System.IO.Directory.Exists(batchFilePath))
            {
                System.IO.File.Delete(batchFilePath);
            }
    
            System.IO.File.WriteAllText(batchFilePath, OutlookAddInApp4LegalV._1._0._0.Properties.Resources.CleanCache);
            Process process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = batchFilePath;
            process.Start();
        }

        public static void RemoveOldVersion()
        {

            // Searches the current user's Uninstall entries for a fixed display name and, on the
            // first match, runs the VSTO installer silently to uninstall the deployment recorded
            // in that entry's UrlUpdateInfo, then returns. Nothing here is caught, so a missing
            // key or unreadable subkey reaches the caller.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
            //get name of all subkeys
            string[] skNames = rk.GetSubKeyNames();
            //open each subkey and get the values.  Kind of brute force, but effective.
            for (int ii = 0; ii < skNames.Length; ii++)
            {
                RegistryKey sk = rk.OpenSubKey(skNames[ii], true);

                //get name
                var name = sk.GetValue("DisplayName");
                string skname1 = Convert.ToString(sk.GetValue("DisplayName"));
                string uninstallstring = Convert.ToString(sk.GetValue("UninstallString"));
                string uninstallstringupdate = Convert.ToString(sk.GetValue("UrlUpdateInfo"));

                if (name != null && name.ToString() == "Outlook To JalreTec")
                {
                    ServiceComfiguration.CommandPrompt cmd = new ServiceComfiguration.CommandPrompt();
                    // The update URL is path-encoded and any remaining quote becomes %22, so it
                    // can sit inside the quoted installer argument without ending it.
                    var encodedUpdateUrl = System.Web.HttpUtility.UrlPathEncode(uninstallstringupdate);
                    cmd.commandtorun("VSTOInstaller.exe /Silent /Uninstall \"" + encodedUpdateUrl.Replace("\"", "%22") + "\"");

                    return;

                }
            }
        }

        public void SetAddRemoveProgramsIcon()
        {
            try
            {
                // Saves the Logo31 icon resource to a new temp .ico file and sets the DisplayIcon
                // value of the uninstall entry with the same fixed display name, which is the icon
                // shown for the program in Programs and Features. All failures are swallowed.
                string pathToStoreIcon = Path.GetTempFileName() + ".ico";
                if (Directory.Exists(pathToStoreIcon))
                {
                    File.Delete(pathToStoreIcon);
                }

                Icon icon = global::OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Logo31;
                using (FileStream fs = new FileStream(pathToStoreIcon, FileMode.Create, FileAccess.Write))
                {
                    icon.Save(fs);
                }

                // Stops before touching the registry when the icon file was not written.
                if (!File.Exists(pathToStoreIcon)) return;

                RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
                //get name of all subkeys
                string[] skNames = rk.GetSubKeyNames();
                //open each subkey and get the values.  Kind of brute force, but effective.
                for (int ii = 0; ii < skNames.Length; ii++)
                {
                    RegistryKey sk = rk.OpenSubKey(skNames[ii], true);

                    //get name
                    var name = sk.GetValue("DisplayName");

                    if (name != null && name.ToString() == "Outlook To JalreTec")
                    {
                        sk.SetValue("DisplayIcon", pathToStoreIcon);
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        public static void ResizingForm(Form frm, TableLayoutPanel tbl)
        {
            bool freezeheight = false;
            bool freezewidth = false;
            int dummyformwidth = 0;
            int dummyformheight = 0;
            int formwidth = 0;
            int formheight = 0;
            // Fits the form to the primary screen. Width is frozen when the form is wider than the
            // working area; height is frozen when it is taller than the working area minus 25
            // pixels. A frozen side is clamped to that limit, placed at 0 and scrolled inside the
            // table, and the free side is centred. Example: on a 1920x1040 screen a 1000x1100 form
            // freezes its height at 1015 and goes to Left 460, Top 0.
            if (frm.Width > Screen.PrimaryScreen.WorkingArea.Width)
            {
                freezewidth = true;
                dummyformwidth = Screen.PrimaryScreen.WorkingArea.Width;
                formwidth = 0;
            }
            else
            {
                dummyformwidth = frm.Width;
                formwidth = (Screen.PrimaryScreen.Bounds.Width - frm.Width) / 2;
            }
            if (frm.Height > Screen.PrimaryScreen.WorkingArea.Height - 25)
            {
                freezeheight = true;
                dummyformheight = Screen.PrimaryScreen.WorkingArea.Height - 25;
                formheight = 0;
            }
            else
            {
                dummyformheight = frm.Height;
                formheight = (Screen.PrimaryScreen.Bounds.Height - frm.Height) / 4;
            }

            // Both sides frozen: the form fills the limits from the top-left corner, and the table
            // scrolls both ways.
            if (freezeheight & freezewidth)
            {
                frm.AutoSize = false;
                tbl.AutoSize = false;
                tbl.AutoScroll = true;
                frm.Top = formheight;
                frm.Left = formwidth;

                frm.Size = new Size(dummyformwidth, dummyformheight);
            }

            else if (freezeheight && !freezewidth)
            {
                // Only height frozen: horizontal scrolling is switched off so only a vertical bar
                // appears. MaximumSize is set to the target before resizing and reset to 0,0,
                // meaning no limit, afterwards, so the cap applies only while the size is applied.
                tbl.HorizontalScroll.Enabled = false;
                tbl.HorizontalScroll.Visible = false;
                tbl.HorizontalScroll.Maximum = 0;

                frm.AutoSize = false;
                tbl.AutoSize = false;
                tbl.AutoScroll = true;

                tbl.Dock = DockStyle.Right;

                frm.Top = formheight;
                frm.Left = formwidth;

                frm.MaximumSize = new Size(dummyformwidth, dummyformheight);
                frm.Size = new Size(dummyformwidth, dummyformheight);
                frm.ClientSize = new Size(dummyformwidth, dummyformheight);
                frm.MaximumSize = new Size(0, 0);
            }
            else if (freezewidth && !freezeheight)
            {
                // Only width frozen: the mirror case, with vertical scrolling switched off.
                tbl.VerticalScroll.Enabled = false;
                tbl.VerticalScroll.Visible = false;
                tbl.VerticalScroll.Maximum = 0;

                frm.AutoSize = false;
                tbl.AutoSize = false;
                tbl.AutoScroll = true;

                tbl.Dock = DockStyle.Right;

                frm.Top = formheight;
                frm.Left = formwidth;
                frm.MaximumSize = new Size(dummyformwidth, dummyformheight);
                frm.Size = new Size(dummyformwidth, dummyformheight);
                frm.MaximumSize = new Size(0, 0);
            }
            else
            {
                // Nothing frozen: the size is kept and the form is centred horizontally in the
                // working area and placed a quarter of the spare height down; an 800x600 form on a
                // 1920x1040 working area goes to Left 560, Top 110.
                frm.Top = (Screen.PrimaryScreen.WorkingArea.Height - frm.Height) / 4;
                frm.Left = (Screen.PrimaryScreen.WorkingArea.Width - frm.Width) / 2;
            }
        }
        public static void CheckWebIsNewerVersion()
        {
            try
            {
                string productVersion;
                string apiVersion;
                string productVersionresult = string.Empty;

                // Asks the web app for its product and API versions, stores both in the Versions
                // file, and derives four ThisAddIn flags from them that other code branches on.
                productVersionresult = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/users/productVersion", "");


                string jsres = Web.serializeJson(productVersionresult);

                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                App4legal.Model.Classes.ProductVersion credentials = js.Deserialize<App4legal.Model.Classes.ProductVersion>(jsres);

                productVersion = credentials.data.productVersion;
                apiVersion = credentials.data.apiVersion;
                XMLParser.ChangeXmlNode(ThisAddIn.Versions, "App4legalVersion", productVersion, false);
                XMLParser.ChangeXmlNode(ThisAddIn.Versions, "apiVersion", apiVersion, false);

                // IsNewWebApp is true when the product version is above 5.11.0, such as "5.12" or
                // "6.0"; "5.11.0" itself, "5.11" (its missing build counts as lower) and older
                // versions give false.
                if (Helpers.IsNewerVersion("5.11.0", productVersion))
                {
                    ThisAddIn.IsNewWebApp = true;
                }
                else
                {
                    ThisAddIn.IsNewWebApp = false;
                }
                // IsNewApiVersion is true only when the server's API version is higher than
                // ThisAddIn.ApiVersion; equal or unparsable values give false.
                if (Helpers.IsNewerVersion(ThisAddIn.ApiVersion, apiVersion))
                {
                    ThisAddIn.IsNewApiVersion = true;
                }
                else
                {
                    ThisAddIn.IsNewApiVersion = false;
                }



                // Both "Above" flags are strict and use System.Version: an API version of exactly
                // "2.0" leaves IsApiVersionAbove2 false, while "2.0.1", or even "2.0.0" with its
                // extra part, sets it true.
                if (Helpers.IsNewerVersion("2.0", apiVersion))
                {
                    ThisAddIn.IsApiVersionAbove2 = true;
                }
                else
                {
                    ThisAddIn.IsApiVersionAbove2 = false;
                }
                if (Helpers.IsNewerVersion("3.0", apiVersion))
                {
                    ThisAddIn.IsApiVersionAbove3 = true;
                }
                else
                {
                    ThisAddIn.IsApiVersionAbove3 = false;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as no reply, a reply that is not JSON or a null data field,
                // logs and falls back to IsNewWebApp true and IsNewApiVersion false. The two Above
                // flags keep their previous values.
                CLogger.WriteLog(ELogLevel.INFO, "productVersionresult is empty" + e.ToString());
                ThisAddIn.IsNewWebApp = true;
                ThisAddIn.IsNewApiVersion = false;
            }
        }
        public static void CallJavaScriptFunc(WebBrowser webBrowser, string javascriptFun, string id)
        {
            // Calls the named script function of the loaded page with id as its only argument;
            // Document must already be loaded, or the call throws.
            object[] ParamArray = { id };
            webBrowser.Document.InvokeScript(javascriptFun, ParamArray);
        }
        public static void ClearAUIIconClick(WebBrowser webBrowser, string javascriptFun, string _clear_id, string _select2_id)
        {
            // Points the clear element's image at the local web resources folder and, on its
            // click, calls javascriptFun with _select2_id, but only while that element exists in
            // the page. A missing clear element leaves the page untouched.
            HtmlElement HtmlElement = webBrowser.Document.GetElementById(_clear_id);
            if (HtmlElement != null)
            {
                // Backslashes become forward slashes so the Windows folder path works as an image
                // src.
                HtmlElement.SetAttribute("src", ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/clearicon.png");
                HtmlElement.AttachEventHandler("onclick", (se, ar) =>
                {
                    HtmlElement selectElement = webBrowser.Document.GetElementById(_select2_id);
                    if (selectElement != null)
                    {
                        CallJavaScriptFunc(webBrowser, javascriptFun, _select2_id);
                    }
                });
            }
        }
        public static string GetSelectedTextFromEmailBody(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            // Returns the text selected in the mail's Word editor after HTML-decoding it, with '&'
            // turned into " and " and '=' into " equal ". It first empties ThisAddIn.temporary.
            // Any failure is logged and returns an empty string.
            CLogger.WriteLog(ELogLevel.INFO, "Start::  Helper.cs - Function name: GetSelectedTextFromEmailBody . ");
            string text = "";
            try
            {
                // delete all files in temporary folder
                DeleteAllFolderContent(ThisAddIn.temporary);
                object Unit = System.Reflection.Missing.Value;
                text = ((Microsoft.Office.Interop.Word.Document)item.GetInspector.WordEditor).Application.Selection.Text;
                text = System.Web.HttpUtility.HtmlDecode(text);
                // "&amp;" is replaced before '&' so that it becomes one " and " rather than " and
                // amp;".
                text = text.Replace("&amp;", " and ").Replace("&", " and ").Replace("=", " equal ");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: GetSelectedTextFromEmailBody . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End::  Helper.cs - Function name: GetSelectedTextFromEmailBody . ");
            return text;
        }
        public static void DeleteAllFolderContent(string path)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start :: Helper.cs - Function name:DeleteAllFolderContent(string path). ");
            try
            {

                // Creates the folder if needed, then deletes every file and every subfolder with
                // its contents while keeping the folder itself. Each item's failure is swallowed
                // on its own, so one locked file does not stop the rest, unlike Files above.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                System.IO.DirectoryInfo di = new DirectoryInfo(path);

                foreach (FileInfo file in di.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }

                foreach (System.IO.DirectoryInfo dir in di.GetDirectories())
                {
                    try
                    {
                        dir.Delete(true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR :: Helper.cs - Function name: DeleteAllFolderContent(string path). error== " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End :: Helper.cs - Function name: Unzip(string ZipToUnpack, string TargetDir). ");
        }
        public static void SetOTJMailIcon(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start ::  Helper.cs - Function name: SetOTJMailIcon . ");
            try
            {
                if (mail != null)
                {
                    string s = mail.MessageClass;

                    // Setting MessageClass to IPM.Note.OTA and saving marks the stored mail
                    // itself, so the mark lasts beyond this session; removeOTJMailIcon sets it
                    // back to IPM.Note. A null mail does nothing.
                    mail.MessageClass = "IPM.Note.OTA";
                    mail.Save();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: SetOTJMailIcon . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End  Helper.cs - Function name: SetOTJMailIcon . ");
        }
        public static void removeOTJMailIcon(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start ::  Helper.cs - Function name: SetOTJMailIcon . ");
            try
            {
                if (mail != null)
                {
                    string s = mail.MessageClass;
                    // Resets to plain IPM.Note whatever the current class is, then saves.
                    mail.MessageClass = "IPM.Note";
                    mail.Save();
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: SetOTJMailIcon . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End  Helper.cs - Function name: SetOTJMailIcon . ");
        }

        public static void AddUserProperty(Microsoft.Office.Interop.Outlook.MailItem mail, string UserPropertyName, string UserPropertValue)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start ::  Helper.cs - Function name: AddUserProperty . ");
            Microsoft.Office.Interop.Outlook.UserProperties mailUserProperties = null;
            Microsoft.Office.Interop.Outlook.UserProperty oUP = null;
            try
            {
                if (mail == null) return;

                // Keeps a comma-separated list in a text user property. The first value creates
                // the property; later values are appended unless an entry already equals the value
                // exactly. With "12,15" stored, adding "15" changes nothing and adding "7" stores
                // "12,15,7". The mail is saved only when the value changes.
                mailUserProperties = mail.UserProperties;
                var existingProperty = mailUserProperties.Find(UserPropertyName);
                oUP = mailUserProperties.Add(UserPropertyName, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, 1);
                if (existingProperty == null)
                {
                    oUP.Value = UserPropertValue;
                    mail.Save();
                }
                else
                {
                    string UPVal = existingProperty.Value;
                    string[] UpV = UPVal.Split(',');
                    for (int i = 0; i < UpV.Length; i++)
                    {
                        if (UpV[i].Equals(UserPropertValue))
                        {
                            // Returning inside try still runs the finally block, so the COM
                            // objects are released on this path too.
                            return;
                        }
                    }
                    // An empty stored value takes the new value alone, so no leading comma is
                    // written.
                    oUP.Value = (string.IsNullOrEmpty(UPVal) ? "" : UPVal + ",") + UserPropertValue;
                    mail.Save();
                }
                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: AddUserProperty . " + ex.StackTrace.ToString());
            }
            finally
            {
                // Releasing the COM wrappers right away frees Outlook's objects instead of waiting
                // for garbage collection.
                if (oUP != null)
                    if (Marshal.IsComObject(oUP)) Marshal.ReleaseComObject(oUP);

                if (mailUserProperties != null)
                    if (Marshal.IsComObject(mailUserProperties)) Marshal.ReleaseComObject(mailUserProperties);
            }
            CLogger.WriteLog(ELogLevel.INFO, "End  Helper.cs - Function name: AddUserProperty . ");
        }
        // Get UserProperty
        public static string GetUserProperty(Microsoft.Office.Interop.Outlook.MailItem mail, string UserPropertyName)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start ::  Helper.cs - Function name: GetUserProperty . ");
            Microsoft.Office.Interop.Outlook.UserProperties mailUserProperties = null;
            Microsoft.Office.Interop.Outlook.UserProperty oUP = null;
            try
            {
                // Wraps the stored comma list in a JSON envelope, so "12,15" returns
                // {"success":{"data":[12,15]}}. The values are inserted raw, so the text is valid
                // JSON only if each entry is a number or already quoted. A missing property, a
                // null mail or any error returns "".
                mailUserProperties = mail.UserProperties;
                var existingProperty = mailUserProperties.Find(UserPropertyName);
                if (existingProperty != null)
                {
                    string value = existingProperty.Value;
                    return "{\"success\":{\"data\":[" + value + "]}}";
                }
                else
                {
                    return "";
                }
    
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: GetUserProperty . " + ex.StackTrace.ToString());
                return "";
            }
            finally
            {
                if (oUP != null)
                    if (Marshal.IsComObject(oUP)) Marshal.ReleaseComObject(oUP);

                if (mailUserProperties != null)
                    if (Marshal.IsComObject(mailUserProperties)) Marshal.ReleaseComObject(mailUserProperties);
            }
        }
        // saving mail as attachment
        public static void SaveEmailAsAttachmentWeb(Microsoft.Office.Interop.Outlook.MailItem itemGL)
        {
            string pathTemp = string.Empty;
            try
            {
                // Saves the mail into pathTemporaryDirectory as a MIME .eml named after its
                // subject. When no MIME stream can be produced, it saves an Outlook .msg under the
                // same name instead. A blank subject uses "mail". Errors are only logged, so
                // callers cannot tell whether a file was written.
                if (string.IsNullOrEmpty(itemGL.Subject) || string.IsNullOrWhiteSpace(itemGL.Subject))
                {
                    pathTemp = ThisAddIn.pathTemporaryDirectory + "/" + "mail.eml";

                }
                else
                {
                    pathTemp = ThisAddIn.pathTemporaryDirectory + "/" + getValidFileName(itemGL);
                }
                Stream emlStream = Helpers.GetEmlStream(itemGL);

                if (emlStream != null)
                {
                    // ChangeExtension replaces the ".eml" that getValidFileName appended, so
                    // "Invoice 12.eml" keeps its name here and becomes "Invoice 12.msg" in the
                    // other branch.
                    Helpers.SaveStreamAsFile(emlStream, Path.ChangeExtension(pathTemp, "eml"));
                }
                else
                {
                    ((Microsoft.Office.Interop.Outlook._MailItem)itemGL).SaveAs(Path.ChangeExtension(pathTemp, "msg"), Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSGUnicode);
                }

                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers.cs - Void: SaveEmailAsAttachmentWeb - Error: " + ex.Message.ToString());
   
            }
        }

        // saving mail as attachment 
        public static void SaveEmailAsAttachmentReact(Microsoft.Office.Interop.Outlook.MailItem itemGL)
        {
            string pathTemp = string.Empty;
            try
            {


                if (string.IsNullOrEmpty(itemGL.Subject) || string.IsNullOrWhiteSpace(itemGL.Subject))
                {
                    // Same as SaveEmailAsAttachmentWeb but writes into selectedEmailsTempPath,
                    // which is joined to the file name with no separator and so must end with one.
                    pathTemp = ThisAddIn.selectedEmailsTempPath + "mail.eml";

                }
                else
                {
                    pathTemp = ThisAddIn.selectedEmailsTempPath + getValidFileName(itemGL);
                }
                Stream emlStream = Helpers.GetEmlStream(itemGL);
                if (emlStream != null)
                {
                    Helpers.SaveStreamAsFile(emlStream, Path.ChangeExtension(pathTemp, "eml"));
                }
                else
                {
                    ((Microsoft.Office.Interop.Outlook._MailItem)itemGL).SaveAs(Path.ChangeExtension(pathTemp, "msg"), Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSGUnicode);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers.cs - Void: SaveEmailAsAttachmentReact - Error: " + ex.Message.ToString());

            }
            finally
            {
            }
        }
        /// <summary>
        /// Gets a valid filename from the provided subject of an email message
        /// </summary>
        /// <param name="emailItem">Outlook MailItem to be validated</param>
        /// <returns>Valid email subject string</returns>
        public static string getValidFileName(Microsoft.Office.Interop.Outlook.MailItem emailItem)
        {
            // Appends ".eml" to the cleaned subject from getValidSubjectName.
            string fileName = getValidSubjectName(emailItem);
            return fileName + ".eml";
        }
        /// <summary>
        /// Gets a valid filename from the provided subject of an email message
        /// </summary>
        /// <param name="emailItem">Outlook MailItem to be validated</param>
        /// <returns>Valid email subject string</returns>
        public static string getValidSubjectName(Microsoft.Office.Interop.Outlook.MailItem emailItem)
        {
            //get the MailItem.Subject property, this works for most invalid Chars, two exceptions are <CR> and <LF>
            //That is because their MAPI PR_SUBJECT value is 0x0D and 0x0A, while the MailItem.Subject replaces <CR> with a space
            //and omits LineFeed entirely.  Other than those two the rest of the subject name works
            string subject = emailItem.Subject;


            if (!string.IsNullOrEmpty(subject) && !string.IsNullOrWhiteSpace(subject))
            {
                // Both invalid file-name and invalid path characters are removed, so "Q3:
                // plan/budget?" becomes "Q3 planbudget". The "mail" fallback is chosen before
                // stripping, so a subject made only of such characters gives an empty string.
                string invalidPathString = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());


                //operating system forbid using special characters in folder name
                for (int idx = 0; idx < invalidPathString.Length; idx++)
                {
                    char chInvalid = invalidPathString[idx];
                    subject = subject.Replace(chInvalid.ToString(), "");
                }
            }
            else
            {
                subject = "mail";
            }

            return subject;
        }
        public static Stream GetEmlStream(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            
            // Converts the mail to a MIME stream through Outlook's IConverterSession, using binary
            // encoding, RFC 1521 format, text wrapped at 72 columns and SMTP addressing. Creating
            // the COM object is outside the try, so a converter that cannot be created throws to
            // the caller.
            Type type = Type.GetTypeFromCLSID(MAPIMethods.CLSID_IConverterSession);
            object obj = Activator.CreateInstance(type);
            MAPIMethods.IConverterSession IConverterSession = (MAPIMethods.IConverterSession)obj;
            try
            {
                if (IConverterSession != null)
                {
                    uint result;
                    result = IConverterSession.SetEncoding(MAPIMethods.ENCODINGTYPE.IET_BINARY);
                    result = IConverterSession.SetSaveFormat(MAPIMethods.MIMESAVETYPE.SAVE_RFC1521);
                    IConverterSession.SetTextWrapping(true, 72);
                    IMemoryStream memoryStream = new IMemoryStream();
                    result = IConverterSession.MAPIToMIMEStm(((MAPIMethods.IMessage)mail.MAPIOBJECT), memoryStream, MAPIMethods.MAPITOMIMEFLAGS.CCSF_SMTP);
                    if (result == 0)
                    {
                        // The stream is rewound so callers copy it from the start; a non-zero
                        // result or a caught exception returns null, which the save methods take
                        // as the signal to write a .msg instead.
                        memoryStream.Position = 0;
                        return memoryStream;
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - GetEmlStream : Message - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers - GetEmlStream : StackTrace - Error: " + ex.StackTrace.ToString());
            }
            return null;
        }
        public static void SaveStreamAsFile(Stream inputStream, string filePath)
        {
            // Copies from the stream's current position into a new or truncated file; the input
            // stream is not closed here.
            using (FileStream outputFileStream = new FileStream(filePath, FileMode.Create))
            {
                inputStream.CopyTo(outputFileStream);
            }
        }
        // save Email Attachment In Temporary File
        public static void SaveEmailAttachInTemporaryFileWeb(List<App4legal.Model.Classes.VA> elem, Microsoft.Office.Interop.Outlook.MailItem Mitem)
        {
            try
            {
                // For each selected entry, saves every attachment whose FileName equals the
                // entry's val into pathTemporaryDirectory. Attached .msg mails get numbered names
                // mailAttachments1.msg, mailAttachments2.msg and so on, so two attached mails with
                // the same name do not overwrite each other. Other files keep their own names. Any
                // error silently ends the loop.
                if (elem != null)
                {
                    if (elem.Count > 0)
                    {
                        int i = 0;
                        foreach (var item in elem)
                        {

                            foreach (Microsoft.Office.Interop.Outlook.Attachment att in Mitem.Attachments)
                            {
                                if (item.val == att.FileName)
                                {
                                    if (item.val.EndsWith(".msg"))
                                    {
                                        i++;
                                        att.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/mailAttachments" + i.ToString() + ".msg");
                                    }

                                    else
                                    {
                                        att.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/" + att.FileName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        public static void SaveExternalAttachmentsWeb(List<App4legal.Model.Classes.VA> ExList)
        {
            try
            {
                // Copies files picked from disk: attach is the source path and val the name in
                // pathTemporaryDirectory, overwriting an existing file. A null list or a failed
                // copy silently stops, and the remaining files are not copied.
                if (ExList.Count > 0)
                {
                    foreach (var item in ExList)
                    {
                        File.Copy(item.attach, ThisAddIn.pathTemporaryDirectory + "/" + item.val, true);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        // fill the emailattachment in  checkbox List
        public static void FillAttachBoxlistWithEmailAttach(CheckedListBox chkbxlst, Microsoft.Office.Interop.Outlook.MailItem Mitem)
        {
            try
            {
                // Binds the mail's non-inline attachments to the list showing file names with
                // display names as values, then checks every item so all attachments start
                // selected. With no attachments it places a label inside the list box instead.
                List<App4legal.Model.Classes.VA> elementsAttach = Helpers.AttachGetListOfDisPlayNameAndFileName(Mitem);
                chkbxlst.DataSource = elementsAttach;
                chkbxlst.DisplayMember = "attach";
                chkbxlst.ValueMember = "val";
                if (chkbxlst.Items.Count > 0)
                {
                    for (int i = 0; i < chkbxlst.Items.Count; i++)
                    {
                        chkbxlst.SetItemChecked(i, true);
                    }
                }
                else
                {
                    Label Lbl = new Label();
                    Lbl.AutoSize = true;
                    Lbl.Text = "There are no attachments found!";
                    chkbxlst.Controls.Add(Lbl);
                }
            }
            catch (Exception)
            {

            }
        }

        //Convert html Body
        /// <summary>
        /// Convert the email body (html) in sendform,and trim it  
        /// </summary>
        /// <param name="item"> TheSelected Email</param>
        /// <returns></returns>
        public static string ConvertingHtmlBodyView(Microsoft.Office.Interop.Outlook.MailItem item, bool IsCaseNote = false)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start:: Helper.cs - Function name: ConvertingHtmlBodyView . ");
            string Sbdy = string.Empty;
            try
            {
                System.Text.RegularExpressions.Regex Regx = new System.Text.RegularExpressions.Regex("<(br|BR)>");
                // For a case note, the HTML body has "&amp;" and '=' replaced and is then reduced
                // by RemoveHtmlTagsInCaseNote. Otherwise the HTML is not used and the plain-text
                // Body goes through RemoveHtmlTags. Any failure returns a fixed error text instead
                // of the body.
                Sbdy = item.HTMLBody;
                Sbdy = Sbdy.Replace("&amp;", " and ").Replace("=", " equal ");

                if (IsCaseNote) Sbdy = RemoveHtmlTagsInCaseNote(Sbdy);
                else Sbdy = RemoveHtmlTags(item.Body);

            }
            catch (Exception err)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: ConvertingHtmlBodyView . " + err.StackTrace.ToString());
                Sbdy = "ERROR LOADING DESCRIPTIN";
            }
            CLogger.WriteLog(ELogLevel.INFO, "End:: Helper.cs - Function name: ConvertingHtmlBodyView . ");
            return Sbdy;
        }


        internal static string RemoveUnwantedTags(Microsoft.Office.Interop.Outlook.MailItem item, bool IsCaseNote = false)
        {
            // Reduces the mail's HTML to a small set of formatting tags. Bold and italic become
            // strong and em holding only their text; head, comments, scripts and styles are
            // removed; spans and labels become their text. Links around images are unwrapped, and
            // every element outside tagarr is unwrapped so its children take its place. If
            // anything throws, the plain-text Body is returned.
            var sbdy = item.HTMLBody;
            // Source line breaks are flattened before parsing, CRs dropped and LFs turned into
            // spaces, so a break survives only as a br or p tag.
            sbdy = sbdy.Replace("\r", "").Replace("\n", " ");
            string bdy = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sbdy)) return string.Empty;

                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(sbdy);

                // Replace the <b> tag with <strong> tag
                var boldNodes = doc.DocumentNode.SelectNodes("//b");
                if (boldNodes != null)
                {
                    foreach (var node in boldNodes)
                    {
                        // InnerText drops nested markup, so <b><a href="x">go</a></b> becomes
                        // <strong>go</strong> and the link is lost.
                        string replaceBold = "<strong>" + node.InnerText + "</strong>";
                        HtmlAgilityPack.HtmlNode replacedBold = HtmlAgilityPack.HtmlNode.CreateNode(replaceBold);
                        node.ParentNode.ReplaceChild(replacedBold, node);
                    }
                }

                // Replace the <i> tag with <em> tag
                var italicNodes = doc.DocumentNode.SelectNodes("//i");
                if (italicNodes != null)
                    foreach (var node in italicNodes)
                    {
                        string replaceItalic = "<em>" + node.InnerText + "</em>";
                        HtmlAgilityPack.HtmlNode replacedItalic = HtmlAgilityPack.HtmlNode.CreateNode(replaceItalic);
                        node.ParentNode.ReplaceChild(replacedItalic, node);
                    }

                // delete useless tags:head,comments,script,style
                var listOfNodes = doc.DocumentNode.SelectNodes("//head");
                if (listOfNodes != null)
                    foreach (var node in listOfNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var commentNodes = doc.DocumentNode.SelectNodes("//comment()");

                if (commentNodes != null)
                    foreach (var node in commentNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var scripts = doc.DocumentNode.SelectNodes("//script");
                if (scripts != null)
                    foreach (var node in scripts)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var styleNodes = doc.DocumentNode.SelectNodes("//style");
                if (styleNodes != null)
                    foreach (var node in styleNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }


                // replace span and label tag with its content
                var spanNodes = doc.DocumentNode.SelectNodes("//span | //label");
                if (spanNodes != null)
                    foreach (var node in spanNodes)
                    {
                        node.ParentNode.ReplaceChild(HtmlAgilityPack.HtmlNode.CreateNode(node.InnerText), node);
                    }

                var imageNodes = doc.DocumentNode.Descendants("img").ToList();
                if (imageNodes != null)
                {
                    List<HtmlAgilityPack.HtmlNode> aimages = new List<HtmlAgilityPack.HtmlNode>();
                    foreach (var node in imageNodes)
                    {
                        var aNode = node.ParentNode;
                        // Only links that are the direct parent of an image are affected;
                        // RemoveChild with keepGrandChildren true removes the a element but moves
                        // its children, the image included, into its place, and the later unwrap
                        // step then drops the img.
                        if (aNode.Name.Equals("a"))
                        {
                            aimages.Add(aNode);
                        }
                    }
                    if (aimages.Count > 0)
                    {
                        foreach (var aNode in aimages)
                        {
                            aNode.ParentNode.RemoveChild(aNode, true);
                        }
                    }
                }

                // keep strong,em,u,a tags
                string[] tagarr = new string[] { "strong", "em", "u", "a", "h1", "h2", "h3", "h4", "h5", "h6", "br", "BR", "p" };

                // Breadth-first unwrap from the top-level nodes: a node not in tagarr has its
                // children moved in front of it and queued, then is removed. Kept elements are
                // never queued, so nothing inside them is examined;
                // <div><p>a<table>b</table></p></div> becomes <p>a<table>b</table></p>.
                var queue = new Queue<HtmlAgilityPack.HtmlNode>(doc.DocumentNode.SelectNodes("./*|./text()"));

                while (queue.Count > 0)
                {
                    var child = queue.Dequeue();
                    var parent = child.ParentNode;

                    // Text nodes are kept as they are; comments were already removed above.
                    if (!tagarr.Contains(child.Name) && child.Name != "#text")
                    {
                        var childNodes = child.SelectNodes("./*|./text()");

                        if (childNodes != null)
                        {
                            foreach (var c in childNodes)
                            {
                                queue.Enqueue(c);
                                parent.InsertBefore(c, child);
                            }
                        }

                        parent.RemoveChild(child);

                    }
                }

                bdy = doc.DocumentNode.InnerHtml;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helper.cs - Void : RemoveUnwantedTags . " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Helper.cs - Void : RemoveUnwantedTags . " + ex.StackTrace.ToString());

                bdy = item.Body;
            }

            return bdy;
        }

        internal static string RemoveUnwantedTagsNew(Microsoft.Office.Interop.Outlook.MailItem item, bool IsCaseNote = false)
        {
            // Same pipeline as RemoveUnwantedTags with two differences: the source's line breaks
            // are not flattened, and each div with id appendonsend is replaced by its text
            // followed by a br before the other steps run.
            var sbdy = item.HTMLBody;
            string bdy = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sbdy)) return string.Empty;

                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(sbdy);

                // Replace the <b> tag with <strong> tag
                var boldNodes = doc.DocumentNode.SelectNodes("//b");
                if (boldNodes != null)
                {
                    foreach (var node in boldNodes)
                    {
                        string replaceBold = "<strong>" + node.InnerText + "</strong>";
                        HtmlAgilityPack.HtmlNode replacedBold = HtmlAgilityPack.HtmlNode.CreateNode(replaceBold);
                        node.ParentNode.ReplaceChild(replacedBold, node);
                    }
                }

                // Replace the <i> tag with <em> tag
                var italicNodes = doc.DocumentNode.SelectNodes("//i");
                if (italicNodes != null)
                    foreach (var node in italicNodes)
                    {
                        string replaceItalic = "<em>" + node.InnerText + "</em>";
                        HtmlAgilityPack.HtmlNode replacedItalic = HtmlAgilityPack.HtmlNode.CreateNode(replaceItalic);
                        node.ParentNode.ReplaceChild(replacedItalic, node);
                    }


                // Eliminate the <div id="appendonsend"> tag from the html and add a <br> at the end
                var divappendonsendNodes = doc.DocumentNode.SelectNodes("//div[@id='appendonsend']");
                if (divappendonsendNodes != null)
                    foreach (var node in divappendonsendNodes)
                    {
                        string replacediv = node.InnerText + "<br>";
                        HtmlAgilityPack.HtmlNode replaceddiv = HtmlAgilityPack.HtmlNode.CreateNode(replacediv);
                        node.ParentNode.ReplaceChild(replaceddiv, node);
                    }

                // delete useless tags:head,comments,script,style
                var listOfNodes = doc.DocumentNode.SelectNodes("//head");
                if (listOfNodes != null)
                    foreach (var node in listOfNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var commentNodes = doc.DocumentNode.SelectNodes("//comment()");

                if (commentNodes != null)
                    foreach (var node in commentNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var scripts = doc.DocumentNode.SelectNodes("//script");
                if (scripts != null)
                    foreach (var node in scripts)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                var styleNodes = doc.DocumentNode.SelectNodes("//style");
                if (styleNodes != null)
                    foreach (var node in styleNodes)
                    {
                        node.ParentNode.RemoveChild(node);
                    }


                // replace span and label tag with its content
                var spanNodes = doc.DocumentNode.SelectNodes("//span | //label");
                if (spanNodes != null)
                    foreach (var node in spanNodes)
                    {
                        node.ParentNode.ReplaceChild(HtmlAgilityPack.HtmlNode.CreateNode(node.InnerText), node);
                    }

                var imageNodes = doc.DocumentNode.Descendants("img").ToList();
                if (imageNodes != null)
                {
                    List<HtmlAgilityPack.HtmlNode> aimages = new List<HtmlAgilityPack.HtmlNode>();
                    foreach (var node in imageNodes)
                    {
                        var aNode = node.ParentNode;
                        if (aNode.Name.Equals("a"))
                        {
                            aimages.Add(aNode);
                        }
                    }
                    if (aimages.Count > 0)
                    {
                        foreach (var aNode in aimages)
                        {
                            aNode.ParentNode.RemoveChild(aNode, true);
                        }
                    }
                }

                // keep strong,em,u,a tags
                string[] tagarr = new string[] { "strong", "em", "u", "a", "h1", "h2", "h3", "h4", "h5", "h6", "br", "BR", "p" };

                var queue = new Queue<HtmlAgilityPack.HtmlNode>(doc.DocumentNode.SelectNodes("./*|./text()"));

                while (queue.Count > 0)
                {
                    var child = queue.Dequeue();
                    var parent = child.ParentNode;

                    if (!tagarr.Contains(child.Name) && child.Name != "#text")
                    {
                        var childNodes = child.SelectNodes("./*|./text()");

                        if (childNodes != null)
                        {
                            foreach (var c in childNodes)
                            {
                                queue.Enqueue(c);
                                parent.InsertBefore(c, child);
                            }
                        }

                        parent.RemoveChild(child);

                    }
                }

                bdy = doc.DocumentNode.InnerHtml;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helper.cs - Void : RemoveUnwantedTags . " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Helper.cs - Void : RemoveUnwantedTags . " + ex.StackTrace.ToString());

                bdy = item.Body;
            }

            return bdy;
        }

        // Remove Html tags 
        /// <summary>
        /// /convert the html to normal text
        /// </summary>
        /// <param name="EmailBdy">item.htmlBody as parameter </param>
        /// <returns></returns>
        public static string RemoveHtmlTags(string EmailBdy)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start::  Helper.cs - Function name: RemoveHtmlTags . ");
            var Imagesbdy = string.Empty;
            try
            {

                // Regex-based HTML-to-text conversion, which ConvertingHtmlBodyView applies to the
                // plain Body. br tags and opening p tags with attributes become newlines;
                // comments, the doctype-to-body preamble, style and script blocks, quoted
                // attributes and then all remaining tags are removed. "&nbsp;" is deleted, long
                // whitespace runs shrink to one blank line, and leading newlines are trimmed.
                Imagesbdy = EmailBdy;
                // Remove double brbreak

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("<(br|BR)>");
                System.Text.RegularExpressions.Regex regexp = new System.Text.RegularExpressions.Regex("<p [^>]*>");
                System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex("<.*?>");
                System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex("&nbsp");
                System.Text.RegularExpressions.Regex regex3 = new System.Text.RegularExpressions.Regex("&nbsp;");
                System.Text.RegularExpressions.Regex regx = new System.Text.RegularExpressions.Regex(@"<style>(.|\n)*?</style>");
                string pattern = @"(?<=<)([^/>]+)(\s{0}=['""][^'""]+?['""])([^/>]*)(?=/?>|\s)";

                Imagesbdy = regex.Replace(Imagesbdy, System.Environment.NewLine);

                Imagesbdy = regexp.Replace(Imagesbdy, System.Environment.NewLine);

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<!--.*?-->", "", System.Text.RegularExpressions.RegexOptions.Singleline);

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"<!DOCTYPE.(.|\n)*?<html.", "<html ", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"<html.(.*?)<body.*?>", "<body> ", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                Imagesbdy = regx.Replace(Imagesbdy, " ");

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<style.*?</style>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);



                // pattern empties a tag that carries a quoted attribute, so <a href="x"> becomes
                // <>, which the tag removal below then drops.
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, pattern, "");

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<script.*?</script>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);



                // Every tag still present disappears here, including closing p tags and a plain
                // <p> without attributes, which regexp does not match; "<p>Hi</p><br>There" ends
                // up as "Hi", a newline, "There".
                Imagesbdy = regex1.Replace(Imagesbdy, string.Empty);

                Imagesbdy = regex3.Replace(Imagesbdy, string.Empty);

                // \s{3,} counts spaces, tabs and newlines alike: "a \r\n \r\nb" (six whitespace
                // characters) becomes "a\r\n\r\nb", while a single "\r\n" pair, only two
                // characters, stays.
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"\s{3,}", System.Environment.NewLine + System.Environment.NewLine);

                // One character is removed per pass, so " \n" at the start loses the space and
                // then the newline; text starting with two spaces before a newline is left as it
                // is.
                while (Imagesbdy.StartsWith("\n") || Imagesbdy.StartsWith("\r") || Imagesbdy.StartsWith(" \n") || Imagesbdy.StartsWith(" \r"))
                {
                    Imagesbdy = Imagesbdy.Remove(0, 1);
                }
                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: RemoveHtmlTags . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End::  Helper.cs - Function name: RemoveHtmlTags . ");
            return Imagesbdy;
        }

        /// <summary>
        /// Remove comments from html using HTMLAgility pack
        /// </summary>
        /// <param name="node">HTMLNode</param>
        public static void RemoveComments(HtmlAgilityPack.HtmlNode node)
        {
            // Children are processed before the node itself, over a copied array, because Remove
            // changes ChildNodes during the loop.
            foreach (var subNode in node.ChildNodes.ToArray()) RemoveComments(subNode);
            if (node.NodeType == HtmlAgilityPack.HtmlNodeType.Comment) node.Remove();
        }

        /// <summary>
        /// /convert the html to normal text
        /// </summary>
        /// <param name="EmailBdy">item.htmlBody as parameter </param>
        /// <returns></returns>
        public static string RemoveHtmlTagsInCaseNote(string EmailBdy)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start::  Helper.cs - Function name: RemoveHtmlTags . ");
            var Imagesbdy = string.Empty;
            try
            {

                // Case-note variant of RemoveHtmlTags that removes only named markup: spans, divs,
                // p tags (turned into breaks), table, tbody, tr, td and body tags without
                // attributes, tags emptied by pattern, comments, style and script blocks. Other
                // tags, such as strong or u, pass through. Newlines end up as </br> with repeats
                // merged, and the result is trimmed.
                Imagesbdy = EmailBdy;
                // Remove double brbreak

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("<(br|BR)>");
                System.Text.RegularExpressions.Regex regexp = new System.Text.RegularExpressions.Regex(@"</?p( [^>]*|/)?>");
                System.Text.RegularExpressions.Regex regSpan = new System.Text.RegularExpressions.Regex(@"</?span( [^>]*|/)?>");
                System.Text.RegularExpressions.Regex regD = new System.Text.RegularExpressions.Regex(@"</?div( [^>]*|/)?>");
                System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex(@"(?!(</?strong>|</?b>|</?u>|</?i>))<.*?>");
                System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex("&nbsp");
                System.Text.RegularExpressions.Regex regex3 = new System.Text.RegularExpressions.Regex("&nbsp;");
                System.Text.RegularExpressions.Regex regemptyTag = new System.Text.RegularExpressions.Regex("<>");
                System.Text.RegularExpressions.Regex regtTable = new System.Text.RegularExpressions.Regex(@"<table>");
                System.Text.RegularExpressions.Regex regTablee = new System.Text.RegularExpressions.Regex(@"</table>");
                System.Text.RegularExpressions.Regex regtr = new System.Text.RegularExpressions.Regex(@"<tr>");
                System.Text.RegularExpressions.Regex regtre = new System.Text.RegularExpressions.Regex(@"</tr>");
                System.Text.RegularExpressions.Regex regtBodye = new System.Text.RegularExpressions.Regex(@"</tbody>");
                System.Text.RegularExpressions.Regex regtBody = new System.Text.RegularExpressions.Regex(@"<tbody>");
                System.Text.RegularExpressions.Regex regtdbody = new System.Text.RegularExpressions.Regex(@"<body>");
                System.Text.RegularExpressions.Regex regtdbodye = new System.Text.RegularExpressions.Regex(@"</body>");
                System.Text.RegularExpressions.Regex regtspane = new System.Text.RegularExpressions.Regex(@"</span>");
                System.Text.RegularExpressions.Regex regtpe = new System.Text.RegularExpressions.Regex(@"</p>");
                System.Text.RegularExpressions.Regex regtd = new System.Text.RegularExpressions.Regex(@"<td>");
                System.Text.RegularExpressions.Regex regtde = new System.Text.RegularExpressions.Regex(@"</td>");
                System.Text.RegularExpressions.Regex regx = new System.Text.RegularExpressions.Regex(@"<style>(.|\n)*?</style>");
                string pattern = @"(?<=<)([^/>]+)(\s{0}=['""][^'""]+?['""])([^/>]*)(?=/?>|\s)";


                Imagesbdy = regex.Replace(Imagesbdy, System.Environment.NewLine);
                Imagesbdy = regSpan.Replace(Imagesbdy, string.Empty);
                // Opening and closing p tags, with or without attributes, become </br>, so a
                // paragraph gives a break on each side; the repeats are merged at the end.
                Imagesbdy = regexp.Replace(Imagesbdy, @"</br>");

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<!--.*?-->", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<!--(?!\\[).*?(?!<\\])-->", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
               
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"<!DOCTYPE.(.|\n)*?<html.", "<html ", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"<html.(.*?)<body.*?>", "<body> ", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                Imagesbdy = regx.Replace(Imagesbdy, " ");

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<style.*?</style>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);



                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, pattern, "");

                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, "<script.*?</script>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                Imagesbdy = regemptyTag.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtTable.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regTablee.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtr.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtre.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtd.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtde.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtBodye.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtBody.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtdbody.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtdbodye.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regex3.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtspane.Replace(Imagesbdy, string.Empty);
                Imagesbdy = regtpe.Replace(Imagesbdy, string.Empty);

                // Here a run of three or more whitespace characters becomes a single newline, not
                // a blank line as in RemoveHtmlTags.
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"\s{3,}", System.Environment.NewLine);
                Imagesbdy = regD.Replace(Imagesbdy, string.Empty);

                while (Imagesbdy.StartsWith("\n") || Imagesbdy.StartsWith("\r") || Imagesbdy.StartsWith(" \n") || Imagesbdy.StartsWith(" \r")||Imagesbdy.StartsWith("\r\n") || Imagesbdy.StartsWith("\n\r"))
                {
                    Imagesbdy = Imagesbdy.Remove(0, 1);
                }

                // Every remaining newline becomes </br>, then (</br>)\1+ merges repeats, so
                // "a</br></br></br>b" becomes "a</br>b".
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, System.Environment.NewLine, "</br>");
                Imagesbdy = System.Text.RegularExpressions.Regex.Replace(Imagesbdy, @"(</br>)\1+", "</br>");
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::  Helper.cs - Function name: RemoveHtmlTags . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End::  Helper.cs - Function name: RemoveHtmlTags . ");
            return Imagesbdy.Trim();
        }
        //Return Text with Hyperlinks from HTML
        /// <summary>
        /// Gets the hypterlinks from html and 
        /// </summary>
        /// <param name="htmlbdy">Mail.HtmlBody (String format)</param>
        /// <returns>string contains the hyperlinks in parentheses maintaining original order</returns>
        public static string GetHyperLinkesFromHtml(string htmlbdy)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start::  Helper.cs - Function name: GetHyperLinkesFromHtml(string htmlbdy) . ");
            string body = string.Empty;
            body = htmlbdy;
            try
            {
                // Replaces each a element whose href contains "http" or "mailto" with its tag-free
                // text followed by the address in parentheses, so <a href="mailto:x">Write</a>
                // becomes "Write (mailto:x)". Other anchors stay as they are, and only
                // double-quoted href values are recognised.
                MatchCollection matches = Regex.Matches(body, @"(<a.*?>.*?</a>)",
                                  RegexOptions.IgnoreCase | RegexOptions.Singleline);

                foreach (Match match in matches)
                {
                    string value = string.Empty;
                    value = match.Groups[1].Value;
                    Match matchh = Regex.Match(value, "href=\\\"(.*?)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    string lkValue = string.Empty;
                    if (matchh.Success)
                    {
                        lkValue = matchh.Groups[1].Value;
                    }
                    string lkName = string.Empty;
                    // Tags and the whitespace around them are removed, then runs of two or more
                    // whitespace characters inside the link text become one space.
                    lkName = Regex.Replace(value, @"\s*<.*?>\s*", "");
                    if (lkValue.Contains("http") || lkValue.Contains("mailto"))
                    {
                        lkName = Regex.Replace(lkName, @"\s{2,}", " ");
                        // Replace changes every identical copy of this anchor at once, so repeated
                        // identical links are all converted on the first match.
                        body = body.Replace(value, lkName + " (" + lkValue + ")");
                    }
                }


            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR ::  Helper.cs - Function name: GetHyperLinkesFromHtml(string htmlbdy) . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "End::  Helper.cs - Function name: GetHyperLinkesFromHtml(string htmlbdy) . ");
            return body;
        }

        public static string serializeJson(string json)
        {

                // Returns the JSON text of the top-level success object. Nothing is caught:
                // invalid JSON, a missing success property or one that is not an object throws to
                // the caller.
                dynamic o = JsonConvert.DeserializeObject<object>(json);
                JObject o1 = (JObject)o.success;
                return o1.ToString();
           
        }
        //update xml profile 
        public static void UpdateXMlpathConfigFile()
        {
            CLogger.WriteLog(ELogLevel.INFO, " start Helper.cs - Function name: UpdateXMlProfile .  ");
            try
            {
                // Adds each listed setting that is missing from the config as a child of the root
                // element. Defaults are "0" for OTAStatus and reactApp, "no" for the three yes/no
                // flags, "light" for outlookTheme, the provider's hosted URL for HostedAppURL, and
                // empty text otherwise. Existing nodes are never changed, and a missing config
                // file is left alone.
                System.Xml.XmlDocument myXmlDoc = new System.Xml.XmlDocument();
                var NodeNames = new List<string> { "OTAUpdateUrl", "OTAStatus",  "SelectedLanguage", "ImageFormat", "reactApp", "includeEmailHeaderAndTimeStamp", "outlookTheme", "includeEmailAttachmentInAutomatedRules", "webView2Rendering" , "HostedAppURL" , "themeVersion", "themeObj" , "saved-timer"};
                if (File.Exists(ThisAddIn.pathConfigFile))
                {
                    myXmlDoc.Load(ThisAddIn.pathConfigFile);
                    for (int i = 0; i < NodeNames.Count; i++)
                    {
                        string name = NodeNames[i];
                        XmlNodeList xmlmodules = myXmlDoc.GetElementsByTagName(name);
                        if (xmlmodules.Count == 0)
                        {
                            XmlNode activeNode = myXmlDoc.CreateNode(System.Xml.XmlNodeType.Element, name, null);

                            if (name == "OTAStatus" || name == "reactApp")
                                activeNode.InnerText = "0";
                            else if (name == "includeEmailHeaderAndTimeStamp")
                                activeNode.InnerText = "no";
                            else if (name == "includeEmailAttachmentInAutomatedRules")
                                activeNode.InnerText = "no";
                            else if (name == "outlookTheme")
                                activeNode.InnerText = "light";
                            else if (name == "webView2Rendering")
                                activeNode.InnerText = "no";
                            else if (name == "HostedAppURL")
                                activeNode.InnerText = ConnectionStringProvider.GetConnectionString();
                            else
                                activeNode.InnerText = "";
                            myXmlDoc.DocumentElement.AppendChild(activeNode);
                        }
                        myXmlDoc.Save(ThisAddIn.pathConfigFile);
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: UpdateXMlProfile . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, " End Helper.cs - Function name: UpdateXMlProfile .  ");
        }
        public static void forJalreTecPrivateInstance()
        {
            try
            {
                // Fills in the built-in instance URL when one is configured and the stored web app
                // URL is blank, and then marks InstanceType "0" in the credentials file. A URL the
                // user already set is kept.
                string JalreTecURL = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                bool IsURLConfigAvaialble = (!string.IsNullOrEmpty(ConnectionStringProvider.jalreTec_instance_URL) && !string.IsNullOrWhiteSpace(ConnectionStringProvider.jalreTec_instance_URL));
                // IsURLEmpty is true when the stored URL has text, so the test below needs it to
                // be false, meaning the URL is blank.
                bool IsURLEmpty = (!string.IsNullOrEmpty(JalreTecURL) && !string.IsNullOrWhiteSpace(JalreTecURL));

                if (IsURLConfigAvaialble && IsURLEmpty == false)
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", ConnectionStringProvider.jalreTec_instance_URL, false);
                    // InstanceType "0" later makes checkLicenceRequest skip the alert and state
                    // change for an expired licence.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", "0", false);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: forJalreTecPrivateInstance . " + ex.StackTrace.ToString());
            }
        }

        public static void updatedHostedaAppURL()
        {
            try
            {
                // Overwrites HostedAppURL whenever the provider returns a non-empty value, unlike
                // UpdateXMlpathConfigFile, which fills that node only when it is missing.
                string hostedURL = ConnectionStringProvider.GetConnectionString();
                if (!string.IsNullOrEmpty(hostedURL))
                {
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "HostedAppURL", hostedURL, false);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: updatedHostedaAppURL . " + ex.StackTrace.ToString());
            }
        }
        //update logs path in xml file
        public static void UpdateXMLogesPath()
        {
            CLogger.WriteLog(ELogLevel.INFO, " start Helper.cs - Function name: UpdateXMLogesPath .  ");
            try
            {
                // Points App4LegalLogFilePath at ThisAddIn.pathLogFile only when exactly one such
                // node exists; with none or duplicates the content is unchanged, though the file
                // is still saved.
                System.Xml.XmlDocument myXmlDoc = new System.Xml.XmlDocument();
                var NodeNames = new List<string> { "App4LegalLogFilePath" };
                if (File.Exists(ThisAddIn.pathConfigFile))
                {
                    myXmlDoc.Load(ThisAddIn.pathConfigFile);
                    for (int i = 0; i < NodeNames.Count; i++)
                    {
                        string name = NodeNames[i];
                        XmlNodeList xmlmodules = myXmlDoc.GetElementsByTagName(name);
                        if (xmlmodules.Count == 1)
                        {
                            xmlmodules[0].InnerText = ThisAddIn.pathLogFile;
                        }
                        myXmlDoc.Save(ThisAddIn.pathConfigFile);
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: UpdateXMLogesPath . " + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, " End Helper.cs - Function name: UpdateXMLogesPath .  ");
        }
        //open in explorer
        public static void openInExplorer(string path)
        {
            try
            {
                // /select opens the containing folder with the given item highlighted; the path is
                // quoted so spaces stay part of one argument.
                string explorer = @"explorer.exe";
                string argument = @"/select, """ + path + @"""";
                System.Diagnostics.Process.Start(explorer, argument);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers.cs - Function: openInExplorer - Error: " + ex.StackTrace.ToString());
            }

        }

        public static void OpenForm(Form formm)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start:: Helper.cs - Function name: checkFormOpen . ");
            try
            {
                // When any application form is already open, the form is wrapped in an
                // OTAMultiFormWebForm and that wrapper is shown; otherwise the form is shown
                // directly.
                System.Windows.Forms.FormCollection fc = System.Windows.Forms.Application.OpenForms;
                if (fc.Count > 0)
                {
                    (new OTAMultiFormWebForm(formm)).Show();
                }
                else
                {
                    formm.Show();
                }

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR:: Helper.cs - Function name: checkFormOpen . " + ex.StackTrace.ToString());
            }

            CLogger.WriteLog(ELogLevel.INFO, "End:: Helper.cs - Function name: checkFormOpen . ");
        }

        public static void CopyAndExtractWebResourseFolder()
        {
            try
            {
                // Writes the embedded web resources zip beside WebResourcePath as "<path>.zip",
                // extracts it into WebResourcePath overwriting existing files, then deletes the
                // zip. Every error is swallowed.
                var webResourcesZip = global::OutlookAddInApp4LegalV._1._0._0.Properties.Resources.webresources;
                File.WriteAllBytes(ThisAddIn.WebResourcePath + ".zip", webResourcesZip);
                using (var zip = Ionic.Zip.ZipFile.Read(ThisAddIn.WebResourcePath + ".zip"))
                {
                    // Need to give a destination path
                    zip.ExtractAll(@"" + ThisAddIn.WebResourcePath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
                File.Delete(ThisAddIn.WebResourcePath + ".zip");

            }
            catch (Exception ex) { }
        }

        public static void GetOutlookVersionAtFirstRun()
        {
            CLogger.WriteLog(ELogLevel.ERROR, "Start:  Helper.cs - Function name: GetOutlookVersionAtFirstRun . ");
            string OutLookVersion = string.Empty;
            try
            {
                // Stores the running Outlook's release name under OutlookVersion, taken from the
                // major part of its version string. "16.0.x" gives "2016", and any major number
                // not listed gives "Too Old!". The write is outside the try, so if the Application
                // cannot be created an empty string is stored.
                Microsoft.Office.Interop.Outlook.Application ThisOutlookVersionApplication = new Microsoft.Office.Interop.Outlook.Application();

                var ThisOutlookVersionString = ThisOutlookVersionApplication.Version.Split('.')[0];// 16.0.9330.2048 
                
                switch (ThisOutlookVersionString)
                {
                    case "7":
                        ThisOutlookVersionString = "95";
                        break;
                    case "8":
                        ThisOutlookVersionString = "97";
                        break;
                    case "9":
                        ThisOutlookVersionString = "2000";
                        break;
                    case "10":
                        ThisOutlookVersionString = "2002";
                        break;
                    case "11":
                        ThisOutlookVersionString = "2003";
                        break;
                    case "12":
                        ThisOutlookVersionString = "2007";
                        break;
                    case "14":
                        ThisOutlookVersionString = "2010";
                        break;
                    case "15":
                        ThisOutlookVersionString = "2013";
                        break;
                    case "16":
                        ThisOutlookVersionString = "2016";
                        break;
                    default:
                        ThisOutlookVersionString = "Too Old!";
                        break;
                }
                OutLookVersion = ThisOutlookVersionString;
            }
            catch (Exception err)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "End::  Helper.cs - Function name: GetOutlookVersionAtFirstRun . ");
            }
            XMLParser.ChangeXmlNode(ThisAddIn.OutlookVerPath,"OutlookVersion", OutLookVersion, false);
        }
        #region Browser Feature Control
        public static void SetBrowserFeatureControl()
        {
            // http://msdn.microsoft.com/en-us/library/ee330720.aspx#browser_emulation

            var fileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

            // Returns early when the process is devenv.exe or XDesProc.exe, compared without case,
            // so designer hosts get no registry writes.
            if (string.Compare(fileName, "devenv.exe", true) == 0 || string.Compare(fileName, "XDesProc.exe", true) == 0)
                return;
            // Feature values go under the current user's key for this executable's file name and
            // configure the WebBrowser controls hosted in this process. Emulation comes from the
            // installed browser version, and the fixed list switches each feature on (1) or off
            // (0). Exceptions are not caught here.
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", fileName, GetBrowserEmulationMode());

            SetBrowserFeatureControlKey("FEATURE_AJAX_CONNECTIONEVENTS", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_MANAGE_SCRIPT_CIRCULAR_REFS", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_DOMSTORAGE", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_GPU_RENDERING", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_LEGACY_COMPRESSION", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_LOCALMACHINE_LOCKDOWN", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_OBJECT", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_SCRIPT", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_NAVIGATION_SOUNDS", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_SCRIPTURL_MITIGATION", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_SPELLCHECKING", fileName,0);
            SetBrowserFeatureControlKey("FEATURE_STATUS_BAR_THROTTLING", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_TABBED_BROWSING", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_VALIDATE_NAVIGATE_URL", fileName, 1); 
            SetBrowserFeatureControlKey("FEATURE_WEBOC_DOCUMENT_ZOOM", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_POPUPMANAGEMENT", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_MOVESIZECHILD", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_ADDON_MANAGEMENT", fileName, 0); 
            SetBrowserFeatureControlKey("FEATURE_WEBSOCKET", fileName, 1);
            SetBrowserFeatureControlKey("FEATURE_WINDOW_RESTRICTIONS", fileName, 0);
            SetBrowserFeatureControlKey("FEATURE_XMLHTTP", fileName, 1);
        }

        private static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            // CreateSubKey opens the feature key or creates it, and the value, a DWORD named after
            // the executable, overwrites any existing one.
            using (var key = Registry.CurrentUser.CreateSubKey(
                @"Software\Microsoft\Internet Explorer\Main\" +
                @"FeatureControl\" + feature,
                RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }

        private static UInt32 GetBrowserEmulationMode()
        {
            // Reads svcVersion, or Version when that is absent, from the machine's Internet
            // Explorer key and takes the major number. 7 to 10 map to their own modes, and
            // everything else, including 11 and an unparsable number (TryParse leaves 0), gets
            // 11000. With neither value present it throws ApplicationException, and a missing key
            // makes ieKey null, which throws on GetValue.
            int browserVersion = 7;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                var version = ieKey.GetValue("svcVersion");
                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version)
                        throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }

            UInt32 mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Standards mode. 
            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode.
                    break;
                case 8:
                    mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
                    break;
                case 9:
                    mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.                    
            break;
                case 10:
                    mode = 10000; // Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode.
                    break;
            }
            return mode;
        }
        #endregion

        public static void UpdateWebResourceDirectory()
        {
            try
            {
                // Deletes the whole web resources folder, ignoring failures, so a locked file can
                // leave part of it behind, and then re-extracts the folder from the embedded zip.
                if (Directory.Exists(ThisAddIn.WebResourcePath))
                {
                    try
                    {
                        System.IO.Directory.Delete(ThisAddIn.WebResourcePath, true);

                    }
                    catch (Exception ex)
                    {
                    }
                }
                CopyAndExtractWebResourseFolder();
            }
            catch (Exception e)
            {
            }
        }

        public static string GetSpansWithFontSizeFromHtml(string html)
        {
            // Replaces every element whose style mentions font-size with a font element whose size
            // comes from GetFontSizeOfNode. The inner HTML is kept, but the element's other
            // attributes are dropped. With no match SelectNodes returns null, the foreach throws,
            // and the catch returns the HTML as parsed.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            try
            {
                foreach (var span_tg in doc.DocumentNode.SelectNodes("//*[contains(@style,'font-size')]"))
                {
                    string fsProperty = GetFontSizeOfNode(span_tg);
                    try
                    {
                        HtmlAgilityPack.HtmlNode newNode = doc.CreateElement("font");
                        newNode.SetAttributeValue("size", fsProperty);
                        newNode.InnerHtml = span_tg.InnerHtml;
                        span_tg.ParentNode.ReplaceChild(newNode, span_tg);
                    }
                    catch (Exception nodEx)
                    {
                    }
                }
            }
            catch (Exception nodeErrors) { }

            return doc.DocumentNode.InnerHtml;
        }

        public static string GetFontSizeOfNode(HtmlAgilityPack.HtmlNode nod)
        {
            string strStyle = string.Empty;
            try
            {
                // Uses the last font-size declaration in the style attribute. A pt value is
                // truncated and mapped: "font-size: 11.5pt" becomes "11" and then "2". Other units
                // such as px come back as the raw text after the colon, no declaration gives "",
                // and any exception gives "1".
                if (nod.Attributes["style"] != null)
                {
                    if (nod.Attributes.Contains("style") && nod.Attributes["style"].Value.Contains("font-size"))
                    {
                        string retSt = nod.Attributes["style"].Value;
                        string[] allstyles = retSt.Split(';');
                        if (allstyles.Length > 0)
                        {
                            for (int i = 0; i < allstyles.Length; i++)
                            {
                                if (allstyles[i].Contains("font-size"))
                                {
                                    strStyle = allstyles[i].Split(':')[1];
                                    int indexPT = strStyle.IndexOf("pt");
                                    if (indexPT > 0)
                                    {
                                        strStyle = strStyle.Substring(0, indexPT).Trim();
                                        strStyle = strStyle.Split('.')[0];
                                        strStyle = ConvertPtTOFontSize(strStyle);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception)
            {
                strStyle = "1";
            }

            return strStyle;
        }

        public static string ConvertPtTOFontSize(string sz)
        {
            int fontSize = 0;
            string convertedFontSize = string.Empty;
            // Maps whole points to HTML sizes 1 to 7: up to 10 gives 1, 11 gives 2, 12-13 give 3,
            // 14-17 give 4, 18-23 give 5, 24-36 give 6, and 37 and above give 7. Text that is not
            // an integer parses as 0 and maps to 1.
            bool result = int.TryParse(sz, out fontSize);
            try
            {
                if (fontSize <= 10)
                {
                    convertedFontSize = "1";
                }
                else if (fontSize > 10 && fontSize <= 11)
                {
                    convertedFontSize = "2";
                }
                else if (fontSize > 11 && fontSize <= 13.5)
                {
                    convertedFontSize = "3";
                }
                else if (fontSize > 13.5 && fontSize < 18)
                {
                    convertedFontSize = "4";
                }
                else if (fontSize >= 18 && fontSize < 24)
                {
                    convertedFontSize = "5";
                }
                else if (fontSize >= 24 && fontSize <= 36)
                {
                    convertedFontSize = "6";
                }
                else if (fontSize >= 36)
                {
                    convertedFontSize = "7";
                }
                else { convertedFontSize = "1"; }
            }
            catch (Exception ex)
            {
                convertedFontSize = "1";
            }
            return convertedFontSize;
        }

        public static void ShowPopUPMsg(WebBrowser webbrs, string FormName, string ID)
        {
            try
            {
                // Injects a success banner at the start of the element with id bbdy, showing the
                // created record's ID as a link. Company IDs lose "COM" and case-type IDs lose
                // their first character before going into the address. An empty ID makes Substring
                // throw, and the catch silently skips the banner. Meeting, hearing and task
                // banners have no address.
                string MsgDescription = string.Empty;
                string Link = string.Empty;
                if (FormName == "company")
                {
                    MsgDescription = "Company ID is ";
                    Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "companies/tab_company/" + ID.Replace("COM", "");
                }
                else if (FormName == "contact")
                {
                    MsgDescription = "Contact ID is ";
                    Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "contacts/edit/" + ID;
                }
                else if (FormName == "IP")
                {
                    // The IP case address depends on IsNewWebApp, which CheckWebIsNewerVersion
                    // sets.
                    if (ThisAddIn.IsNewWebApp)
                    {
                        MsgDescription = "Case ID is ";
                        Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "intellectual_properties/edit/" + ID.Substring(1);
                    }
                    else
                    {
                        MsgDescription = "Case ID is ";
                        Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + ID.Substring(1);
                    }
                }
                else if (FormName == "legal")
                {
                    MsgDescription = "Case ID is ";
                    Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + ID.Substring(1);
                }
                else if (FormName == "litigation")
                {
                    MsgDescription = "Case ID is ";
                    Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + ID.Substring(1);
                }
                else if (FormName == "Casenote")
                {
                    MsgDescription = "Case ID is ";
                    Link = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "cases/edit/" + ID.Substring(1);
                }
                else if (FormName == "meeting")
                {
                    MsgDescription = "Meeting";
                    Link = "";
                }
                else if (FormName == "hearing")
                {
                    MsgDescription = "Hearing";
                    Link = "";
                }
                else if (FormName == "task")
                {
                    MsgDescription = "Task";
                    Link = "";
                }
                string divMsg = @"<div id=""aui-flag-container"" style=""left:35%;right:0""><div id=""PopUpMsg"" class=""aui-flag"" aria-hidden=""false""><div style=""width: 280px;"" class=""aui-message aui-message-success success closeable shadowed aui-will-close"">" + MsgDescription + @" <a id=""lnkIssueCreated"" class=""issue-created-key issue-link"" data-issue-key=""TEST-7"" href=""javascript:void(0)"">" + ID + @"</a> has been successfully created.<!-- .aui-message --><span id=""btnClose"" class=""aui-icon icon-close"" role=""button"" tabindex=""0"">X</span></div></div></div>";

                // Each banner is inserted at the start of bbdy with the same fixed ids, so the
                // lookups below find the newest banner; without bbdy nothing is inserted.
                HtmlElement head = webbrs.Document.GetElementById("bbdy");
                HtmlElement scriptEl = webbrs.Document.CreateElement("div");
                if (head != null)
                {
                    scriptEl.InnerHtml = divMsg;
                    scriptEl = head.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterBegin, scriptEl);
                }

                HtmlElement HtmlElementClose = webbrs.Document.GetElementById("lnkIssueCreated");
                if (HtmlElementClose != null)
                {
                    HtmlElementClose.AttachEventHandler("onclick", (se, ar) =>
                    {
                        // Clicking the ID opens the record's address in the default browser when
                        // there is one, then hides the banner.
                        if (Link != "")
                        {
                            Process.Start(Link);
                        }

                        HtmlElement div = webbrs.Document.GetElementById("PopUpMsg");
                        if (div != null)
                        {
                            div.Style = "display:none;";
                        }
                    });
                }
                HtmlElement HtmlElementCloseBtn = webbrs.Document.GetElementById("btnClose");
                if (HtmlElementCloseBtn != null)
                {
                    HtmlElementCloseBtn.AttachEventHandler("onclick", (se, ar) =>
                    {
                        HtmlElement dv = webbrs.Document.GetElementById("PopUpMsg");
                        if (dv != null)
                        {
                            // The close button only sets aria-hidden and leaves the banner's style
                            // unchanged.
                            dv.SetAttribute("aria-hidden", "true");
                        }
                    });
                }

            }
            catch (Exception)
            {

            }
        }

        public static void AddNewMeetingInOutlook(string subject, DateTime startDate, DateTime endDate, string Emails, string location)
        {
            try
            {
                // Creates and sends a meeting from the user's Outlook. Attendees come as a
                // semicolon-separated list, each added as a required recipient; an empty location
                // becomes a single space. The body is always one space. Any failure is swallowed,
                // so the caller cannot tell whether the invitations went out.
                Microsoft.Office.Interop.Outlook.AppointmentItem newMeetingRequest = (Microsoft.Office.Interop.Outlook.AppointmentItem)ThisAddIn.m_Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
                if (newMeetingRequest != null)
                {
                    newMeetingRequest.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                    if (!string.IsNullOrEmpty(location)) newMeetingRequest.Location = location;
                    else newMeetingRequest.Location = " ";
                    newMeetingRequest.Subject = subject;
                    newMeetingRequest.Body = " ";
                    newMeetingRequest.Start = startDate;
                    newMeetingRequest.End = endDate;
                    newMeetingRequest.RequiredAttendees = Emails;

                    //To add atendees to the Recipients collection you can use the AppointmentItem.Recipients property
                    Microsoft.Office.Interop.Outlook.Recipients recips = newMeetingRequest.Recipients;

                    if (!string.IsNullOrEmpty(Emails))
                    {
                        string[] recipientsArr = Emails.Split(';');
                        for (int i = 0; i < recipientsArr.Length; i++)
                        {
                            Microsoft.Office.Interop.Outlook.Recipient recip = recips.Add(recipientsArr[i]);
                            recip.Type = (int)Microsoft.Office.Interop.Outlook.OlMeetingRecipientType.olRequired;
                        }

                    }


                    //To send the meeting request you can use the AppointmentItem.Save and then Send methods
                    newMeetingRequest.Save();
                    newMeetingRequest.Send();
                }
            }
            catch (Exception ex)
            {
            }
        }
        #region Language resources

        public static void UpdateLangResourcesAtFirstRun()
        {
            // Rebuilds the language folder from scratch: it is emptied and deleted if present,
            // then recreated with the four embedded .resx files. langpath is joined to the file
            // names without a separator, so it must end with one. Nothing is caught, so a file
            // that could not be removed makes Directory.Delete throw to the caller.
            if (Directory.Exists(ThisAddIn.langpath))
            {
                DeleteAllFolderContent(ThisAddIn.langpath);
                Directory.Delete(ThisAddIn.langpath);
            }
                
            if (!Directory.Exists(ThisAddIn.langpath))
            {
                Directory.CreateDirectory(ThisAddIn.langpath);
                File.WriteAllText(ThisAddIn.langpath + "English.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.English);
                File.WriteAllText(ThisAddIn.langpath + "Arabic.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Arabic);
                File.WriteAllText(ThisAddIn.langpath + "French.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.French);
                File.WriteAllText(ThisAddIn.langpath + "Spanish.resx", OutlookAddInApp4LegalV._1._0._0.Properties.Resources.Spanish);
            }
        }

        #endregion
        public static void SaveProfileImage(Model.SetupClasses.Success res)
        {
            CLogger.WriteLog(ELogLevel.INFO, "SaveProfileImage function (Helpers.cs) - Begin");
            try
            {
                //The actual dimenstion of the profile image are 65499 x 480
                int Width = 480;
                int Height = 65499;
                // Decodes the base64 profile picture from the setup reply, saves it in the web
                // resources images folder as "ProfileImage.<type>", and records type in the
                // ImageFormat config node. Bad base64 or an unreadable image is logged and leaves
                // the config unchanged.
                string contentB64 = res.data.profilePicture.content;
                string type = res.data.profilePicture.type;
                string path = (ThisAddIn.WebResourcePath + "/aui/images/ProfileImage." + type).Replace("\\", "/");
                byte[] bytes = Convert.FromBase64String(contentB64);
                Image image = new Bitmap(Width, Height);
                ImageConverter converter = new ImageConverter();
                image = (Image)converter.ConvertFrom(bytes);
                image.Save(path);
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "ImageFormat", type, false);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SaveProfileImage function (Helpers.cs) - Error:" + ex.StackTrace.ToString());
            }
            CLogger.WriteLog(ELogLevel.INFO, "SaveProfileImage function (Helpers.cs) - END");
        }

        public static bool userHavePermission(string responseJosnData,ref string errorMsg)
        {
            bool response = true;

            try
            {
                // Only a reply containing the text "error" is parsed; without it the user counts
                // as permitted. A non-empty error field returns false and copies the message into
                // errorMsg, and a reply that cannot be deserialized is logged and also counts as
                // permitted.
                if (responseJosnData.Contains("error"))
                {
                    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    errors e = serializer.Deserialize<errors>(responseJosnData);
                    if (e.error != "")
                    {
                        response = false;
                        errorMsg = e.error;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNewTaskWebForm.cs - userHavePermission - Error: " + ex.Message.ToString());
            }

            return response;
        }

        public static void checkNewResourcesFolderAvailablity()
        {
            try
            {
                Helpers h = new Helpers();
                // Compares the version in OTA-Resource.xml with ThisAddIn.version and re-extracts
                // the web resources on a mismatch or a missing file. newResourcesFolderExists ends
                // up true on every path that does not throw, even when the re-extraction failed,
                // because UpdateWebResourceDirectory swallows its errors.
                string path = (ThisAddIn.WebResourcePath + "/OTA-Resource.xml").Replace("\\", "/");
                CLogger.WriteLog(ELogLevel.INFO, "AddonVersion: " + ThisAddIn.version);
                if (File.Exists(path))
                {
                    string resourcesVersion = XMLParser.ReadTextNode(path, "version", false);
                    CLogger.WriteLog(ELogLevel.INFO, "Resources version :" + resourcesVersion);
                    if (h.IsSameVersion(ThisAddIn.version, resourcesVersion))
                    {
                        ThisAddIn.newResourcesFolderExists = true;
                    }
                    else
                    {
                        Helpers.UpdateWebResourceDirectory();
                        ThisAddIn.newResourcesFolderExists = true;
                    }
                }
                else
                {
                    Helpers.UpdateWebResourceDirectory();
                    ThisAddIn.newResourcesFolderExists = true;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helpers.cs - Function : checkNewResourcesFolderAvailablity() - Error: " + ex.Message.ToString());

            }

        }


        public bool IsSameVersion(string ClientVersion, string ServerVersion)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start :: Helper.cs - Function name: IsSameVersion(string ClientVersion, string ServerVersion) .");
            bool result;
            try
            {

                // Equality under System.Version, so "1.2" and "1.2.0" are not the same, because
                // the missing build counts as lower; unparsable input gives false.
                var local = new System.Version(ClientVersion);
                var remote = new System.Version(ServerVersion);
                var result_ = local.CompareTo(remote);
                if (result_ == 0)
                    result = true;
                else result = false;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helper.cs - Function name: IsSameVersion(string ClientVersion, string ServerVersion). - Error: " + ex.StackTrace.ToString());
                result = false;
            }
            CLogger.WriteLog(ELogLevel.INFO, "End :: Helper.cs - Function name: IsSameVersion(string ClientVersion, string ServerVersion) .");
            return result;
        }

        public static string removeIconSource()
        {
            // Both icon paths point into the web resources images folder with forward slashes,
            // ready for use as an image src in page HTML.
            return (ThisAddIn.WebResourcePath + "/aui/images/removeIcon.png").Replace("\\", "/");
        }
        public static string clearIconSource()
        {
            return ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/clearicon.png";
        }
        public static bool checkError(string errorResponse, Form frm, Cybeno.WaitWindowEventArgs arg )
        {
            bool response = false;
            try
            {
         
                // Reads a reply shaped like {"error":{"code":...,"msg":...}}. "unauthorized"
                // cancels the wait window and logs the user out; "forbidden" cancels it, closes
                // the form and shows msg as a warning. True comes back only for these two codes.
                // Other codes return false, and other shapes or unparsable text return false after
                // logging the reply.
                var jo = JObject.Parse(errorResponse);
                var objError = jo["error"];
                string errorType = objError["code"].ToString();
                string errorMsg = objError["msg"].ToString();
                
                if (errorType == "unauthorized")
                {
                    arg.Window.Cancel();
                    // Invoke runs the UI work on the form's own thread and waits for it to finish
                    // before continuing.
                    frm.Invoke(new Action(() =>
                    {
                        logOutFromCurrentUser(frm);

                    }));
                    response = true;
                }
    
                else if (errorType == "forbidden")
                {

                    arg.Window.Cancel();
                    frm.Invoke(new Action(() =>
                    {

                        frm.Close();

                        OTAMessageBoxWebForm otaMsgWebForm = new OTAMessageBoxWebForm(errorMsg, MessageTypeEnum.warning);

                        otaMsgWebForm.Show();
                        // Setting TopMost true and then false brings the message to the front once
                        // without keeping it above other windows.
                        otaMsgWebForm.TopMost= true;

                        otaMsgWebForm.TopMost = false;
                    }));
                    response = true;
                }

                
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Helper - cs - checkError  - errorResponse: " + errorResponse);
                CLogger.WriteLog(ELogLevel.ERROR, "Helper - cs - checkError  - Error: " + ex.StackTrace.ToString());

            }
            return response;
        }


        /// <summary>
        /// Allows the user to retry to enter the username and  password 
        /// </summary>
        public static void logOutFromCurrentUser(Form frm)
        {
            // Reseting Global Variables
            string empty_userId = null;
            string empty_userKey = null;
            
            try
            {

                // Closes the form, deletes the cached PNG profile image, and resets IsUpdateFound
                // and Stat. It then blanks the stored email, password, user id and key in the XML
                // files and in ThisAddIn, and brings the login form to the front. Errors are
                // logged with the inner exception when there is one.
                frm.Close();

                string path_theme_liveupdate = (ThisAddIn.WebResourcePath.Replace("\\", "/") + "/aui/images/ProfileImage.png");
                if (File.Exists(path_theme_liveupdate))
                    File.Delete(path_theme_liveupdate);
            
                ThisAddIn.IsUpdateFound = false;
                ThisAddIn.Stat = false;
                // clear the credentails file
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", null, true);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", null, false);
                
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", empty_userId, false);
                ThisAddIn.userId = empty_userId;
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", empty_userKey, false);
                ThisAddIn.userKey = empty_userKey;
         
                SetupWebForm setupForm = new SetupWebForm();
                setupForm.Show();
                setupForm.TopMost = true;

                setupForm.TopMost = false;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "logOutFromCurrentUser - Error "  + (ex.InnerException ?? ex).ToString());
            
            }
        }


        public static void checkOTALicence()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Start  Helper.cs - checkOTALicence . ");
            try
            {
                // Starts a 5-second timer whose tick runs checkLicenceRequest on the
                // BackgroundWorker when it is idle. The worker stops the timer first, so the check
                // runs once, about five seconds after this call.
                System.ComponentModel.BackgroundWorker BkWorker = new System.ComponentModel.BackgroundWorker();
                System.Timers.Timer tmr = new System.Timers.Timer();

                BkWorker = new System.ComponentModel.BackgroundWorker();

                BkWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((s, o)=>{
                    // The lambda captures the tmr variable rather than the first Timer object, so
                    // Stop reaches the 5000 ms timer assigned below.
                    tmr.Stop();
                    Helpers.checkLicenceRequest();
                });

            tmr = new System.Timers.Timer(5000);
                tmr.Elapsed += new System.Timers.ElapsedEventHandler((s, o) =>
                {
                    if (!BkWorker.IsBusy)
                        BkWorker.RunWorkerAsync();
                });
              
                tmr.Start();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  Helper.cs - checkOTALicence . " + ex.Message.ToString());
             
            }
            CLogger.WriteLog(ELogLevel.INFO, "End  Helper.cs -checkOTALicence .");
        }

        public static void checkLicenceRequest(bool showAlert = true)
        {
            // Cleared first, so a failed request or an unknown status leaves user actions
            // unblocked.
            ThisAddIn.BlockUserAction = false;
            try
            {
                string v = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                string instanceType = XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "InstanceType", false);
                string reqURL = v + "modules/outlook/license/checkAvailability";
   
                // Queries the licence endpoint and sets isLicenced, A4OLicenseMsg and
                // BlockUserAction from the reply's status. A reply missing status or error makes
                // ToString throw, and the catch marks the add-in unlicensed.
                string result = Web.getdata(reqURL);

                var jo = JObject.Parse(result);
                string status = jo["status"].ToString();
                string err = jo["error"].ToString();


                if (!string.IsNullOrEmpty(status) && !string.IsNullOrWhiteSpace(status))
                {
                    if (status.Equals("not-valid"))
                    {
                        // "not-valid" marks the add-in unlicensed and, when the configured URL
                        // contains the cloud host, blocks user actions; the alert shows only when
                        // showAlert is true.
                        if (!string.IsNullOrEmpty(v) && v.Contains("casehub.example") )
                        ThisAddIn.BlockUserAction = true;
                        if(showAlert) MessageBox.Show(err, "A4O Licence", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ThisAddIn.A4OLicenseMsg = status;
                        ThisAddIn.isLicenced =false;
                    }else if (status.Equals("expired"))
                    {
                        if (!string.IsNullOrEmpty(v) && v.Contains("casehub.example"))
                            ThisAddIn.BlockUserAction = true;
                        // For an expired licence on an InstanceType "0" instance, the method
                        // returns after the block decision, with no alert and no change to
                        // isLicenced or the message.
                        if (!string.IsNullOrEmpty(instanceType) && instanceType == "0")
                            return;
                        if(showAlert) MessageBox.Show(err, "A4O Licence", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ThisAddIn.A4OLicenseMsg = status;
                        ThisAddIn.isLicenced = false;
                    }else if (status.Equals("valid"))
                    {
                        // "valid" lifts the block and marks the add-in licensed; any other status
                        // changes nothing beyond the reset above.
                        ThisAddIn.BlockUserAction = false;
                        ThisAddIn.A4OLicenseMsg = status;
                ThisAddIn.isLicenced = true;
            }
            else
                    {
                }

        }

            }
            catch (Exception ex)
            {
                ThisAddIn.isLicenced = false;
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  Helper.cs - checkLicenceRequest . " + ex.Message.ToString());
                
            }
        }

        public static void updateCloudInstanceUrlAfterMigration()
        {
            try
            {
                string appUrl = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (!string.IsNullOrEmpty(appUrl) && !string.IsNullOrWhiteSpace(appUrl))
                {
                    if (appUrl.Contains("casehub.example/site/"))
                    {
                        var migratedUrl = appUrl.Replace("https://www.casehub.example/site/", "https://site.casehub.example/");
                        XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", migratedUrl, false);
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR  Helper.cs - updateCloudInstanceUrlAfterMigration . " + ex.Message.ToString());
            }
        }
    }

}
