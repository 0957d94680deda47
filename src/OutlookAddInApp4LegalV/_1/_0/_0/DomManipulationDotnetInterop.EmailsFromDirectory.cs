/*
 * Turns mail items, files in configured temporary folders and log archives into JSON arrays of
 * EmailAttachmentClass records for the web page, each file carried as Base64 with a MIME type
 * taken from its extension. The directory readers list the folder named by the
 * AttachmentsTemporaryDirectoryPath node of the config file. The selected-email reader rebuilds
 * each EML path under selectedEmailsTempPath from the mail's subject. The two log methods share
 * AddlastModifiedFilesInloggers, which puts the newest log files into a zip before the version and
 * config files are added, the archive is saved to the debugger folder, and it is read back. Within
 * their try blocks, the string-returning methods log errors and return null.
 */
using A4O_MailItem_Class;
using Ionic.Zip;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using Exception = System.Exception;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {


        /// <summary>
        /// Calls saveEmailAttachmentAndEmailAsEML with true and the given emailType before the try
        /// block, so an exception from that call reaches the caller instead of being logged here;
        /// only then is the temporary folder read. Unlike getEmailAttachmentsFromDirectory, each
        /// record also gets hasAttachment = 0.
        /// </summary>
        public string getEmailAsAttachmentFromDirectory(string emailType = null)
        {
            saveEmailAttachmentAndEmailAsEML(true, emailType);
            CLogger.WriteLog(ELogLevel.INFO, "START: read Files From Directory ");
            string resObj = null;
            try
            {
                List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
                var tempPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath");
                // Directory.GetFiles lists only the top level of the folder, so files in
                // subfolders are not returned. Any failure to find the folder or read a file ends
                // in the catch and the method returns null, not a partial list.
                string[] filePaths = Directory.GetFiles(tempPath);
                foreach (string filePath in filePaths)
                {

                    // GetMimeMapping goes by the extension alone, e.g. ".pdf" gives
                    // "application/pdf", and an unknown or missing extension gives
                    // "application/octet-stream".
                    string mimtype = MimeMapping.GetMimeMapping(Path.GetExtension(filePath));
                    string fileName = Path.GetFileName(filePath);
                    // Each file is read whole into memory and Base64 adds about a third, so a 3 MB
                    // file becomes a string of about 4 MB in the JSON.
                    byte[] fileBytes = File.ReadAllBytes(filePath);
                    string fileAsBase64 = Convert.ToBase64String(fileBytes);
                    // The file name serves as both id and name; names are unique within one
                    // folder, so ids are unique in the returned array.
                    list.Add(new EmailAttachmentClass { id = fileName, hasAttachment = 0, name = fileName, file = fileAsBase64, type = mimtype, inline = false });
                }
                // send object to javascript
                resObj = JsonConvert.SerializeObject(list.ToArray());

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: error readFilesFromDirectory - ERROR: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "OBject returned:  " + ex.StackTrace.ToString());

            }

            return resObj;
        }
        /// <summary>
        /// Reads the same configured folder as getEmailAsAttachmentFromDirectory but saves nothing
        /// first, so it returns whatever files are already there; an empty folder gives "[]".
        /// </summary>
        public string getEmailAttachmentsFromDirectory()
        {
            CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - getEmailAttachmentsFromDirectory - START: read Files From Directory ");
            string resObj = null;
            try
            {
                List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
                var tempPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath");
                string[] filePaths = Directory.GetFiles(tempPath);
                foreach (string filePath in filePaths)
                {

                    string mimtype = MimeMapping.GetMimeMapping(Path.GetExtension(filePath));
                    string fileName = Path.GetFileName(filePath);
                    byte[] fileBytes = File.ReadAllBytes(filePath);
                    string fileAsBase64 = Convert.ToBase64String(fileBytes);
                    list.Add(new EmailAttachmentClass { id = fileName, name = fileName, file = fileAsBase64, type = mimtype, inline = false });
                }
                // send object to javascript
                resObj = JsonConvert.SerializeObject(list.ToArray());
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - getEmailAttachmentsFromDirectory - END");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationDotnetInterop - getEmailAttachmentsFromDirectory  error readFilesFromDirectory - ERROR: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - getEmailAttachmentsFromDirectory  - OBject returned:  " + ex.StackTrace.ToString());

            }

            return resObj;
        }

        /// <summary>
        /// Returns the selected mails, or the opened mail when emailType is "open", as EML records
        /// of type message/rfc822 with the EntryID as id; any failure inside the try returns null.
        /// </summary>
        public string getSelectedEmailsFromDirectory(string emailType = null)
        {
            CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - getSelectedEmailsFromDirectory - START:");

            List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
            string resObj = null;
            try
            {
                // The test reduces to emailType != "open": null, "" and e.g. "reply" all take the
                // selection branch, and only the exact, case-sensitive "open" takes the
                // opened-mail branch.
                if (string.IsNullOrEmpty(emailType) || (!string.IsNullOrEmpty(emailType) && emailType != "open"))
                {
                    List<MailItem> selectedMails = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                    foreach (MailItem currentMail in selectedMails)
                    {
                        string currentMailPath = string.Empty;

                        // IsNullOrWhiteSpace already covers null and empty. A mail without a
                        // subject is read from the fixed name mail.eml, so every such mail maps to
                        // the same path, as do mails of the same subject.
                        if (string.IsNullOrEmpty(currentMail.Subject) || string.IsNullOrWhiteSpace(currentMail.Subject))
                        {

                            currentMailPath = ThisAddIn.selectedEmailsTempPath + "mail.eml";
                        }
                        else
                        {
                            // getValidFileName gives both the file name under the temp folder and
                            // the record name, so path and name agree.
                            currentMailPath = ThisAddIn.selectedEmailsTempPath + Helpers.getValidFileName(currentMail);
                        }
                        // Each mail is written there again just before it is read, so a shared
                        // path holds this mail and not the last one saved. ReadAllBytes throws if
                        // the EML was not written under this path. The catch then returns null for
                        // the whole batch, not a partial list.
                        Helpers.SaveEmailAsAttachmentReact(currentMail);
                        byte[] fileBytes = File.ReadAllBytes(currentMailPath);
                        string fileAsBase64 = Convert.ToBase64String(fileBytes);

                        list.Add(new EmailAttachmentClass
                        {
                            id = currentMail.EntryID,
                            name = Helpers.getValidFileName(currentMail),
                            file = fileAsBase64,
                            type = "message/rfc822",
                            inline = false
                        });
                    }


                }
                else
                {

                    // This branch reads the EML without saving it first, so it depends on the file
                    // already existing at the path derived from the subject; if it does not,
                    // ReadAllBytes throws and null is returned. A null open mail leaves the list
                    // empty and the result is "[]".
                    MailItem currentMail = ManagementRibbon.openMailItemInSingleThread;
                    if (currentMail != null)
                    {
                        string currentMailPath = string.Empty;
                        if (string.IsNullOrEmpty(currentMail.Subject) || string.IsNullOrWhiteSpace(currentMail.Subject))
                        {

                            currentMailPath = ThisAddIn.selectedEmailsTempPath + "mail.eml";
                        }
                        else
                        {
                            currentMailPath = ThisAddIn.selectedEmailsTempPath + Helpers.getValidFileName(currentMail);
                        }

                        byte[] fileBytes = File.ReadAllBytes(currentMailPath);
                        string fileAsBase64 = Convert.ToBase64String(fileBytes);

                        list.Add(new EmailAttachmentClass
                        {
                            id = currentMail.EntryID,
                            name = Helpers.getValidFileName(currentMail),
                            file = fileAsBase64,
                            type = "message/rfc822",
                            inline = false
                        });
                    }

                }

                // send object to javascript
                resObj = JsonConvert.SerializeObject(list.ToArray());
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - getSelectedEmailsFromDirectory - END");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: error readFilesFromDirectory - ERROR: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "OBject returned:  " + ex.StackTrace.ToString());

            }

            return resObj;
        }

        /// <summary>
        /// Collects the recipients of one type, such as To or CC, with display name and an SMTP
        /// address read through the recipient's PropertyAccessor. The array is stored under the key
        /// "to" even when CC or BCC recipients are requested, and no exception is caught here.
        /// </summary>
        public dynamic GetSMTPAddressForRecipients(MailItem mail, OlMailRecipientType receiverType)
        {
            dynamic obj = new ExpandoObject();
            List<EmailSMTPRecipient> list = new List<EmailSMTPRecipient>();

            Recipients recips = mail.Recipients;

            foreach (Recipient recip in recips)
            {
                // Recipient.Type is an int, so the enum is cast for the comparison.
                if (recip.Type == (int)receiverType)
                {

                    PropertyAccessor pa = recip.PropertyAccessor;
                    string SMTPAddress =
                    pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();
                    EmailSMTPRecipient item = new EmailSMTPRecipient();
                    item.displayName = recip.Name;
                    item.emailAddress = SMTPAddress;
                    list.Add(item);
                }
            }
            // With no matching recipients the "to" array is empty, not null.
            obj.to = list.ToArray();

            return obj;
        }
        /// <summary>
        /// Describes the attachments of the given mail, or of the single selected mail when none is
        /// given, without their content. The result is null with no mail, an array when attachments
        /// exist, and an empty ExpandoObject when the mail has none or an error occurs, so callers
        /// must handle three shapes.
        /// </summary>
        public object getEmailAttachmentList(MailItem item = null)
        {
            dynamic obj = new ExpandoObject();
            MailItem mail = item;
            Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder currentFolder = explorer?.CurrentFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;

            try
            {
                // The selection is consulted only when ThisAddIn.Stat is true; a passed-in mail is
                // used whatever Stat holds.
                if (ThisAddIn.Stat && mail == null)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0
                    && explorer.Selection.Count == 1)
                    {
                        // Outlook collections are indexed from 1, so [1] is the first and only
                        // selected item.
                        object o = explorer.Selection[1];
                        if (o is MailItem)
                        {
                            mail = o as MailItem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }
            // With no mail given, null when Stat is false, when the selection is not exactly one
            // item, when the item is not a MailItem, or when the lookup threw.
            if (mail == null)
            {
                return null;
            }
            try
            {
                List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
                dynamic emailAttachments = new ExpandoObject();
                if (mail.Attachments.Count > 0)
                {
                    foreach (Attachment a in mail.Attachments)
                    {
                        PropertyAccessor pa = a.PropertyAccessor;
                        string contentID = Helpers.GetAttachmentContentId(pa);
                        // The id comes from the attachment's position, e.g. Index 2 gives
                        // "email_2", so it stays distinct within one mail even when the content id
                        // is empty.
                        string tempCid = "email_" + a.Index.ToString();
                        string mimtype = MimeMapping.GetMimeMapping(Path.GetExtension(a.FileName));
                        // Contains("") is always true, so the contentID != "" test is what keeps
                        // attachments without a content id from being marked inline. A null
                        // HTMLBody throws here, and the catch returns the empty object.
                        if (mail.HTMLBody.Contains(contentID) && contentID != "")
                        {

                            // Inline entries differ only in the inline flag; neither kind carries
                            // file bytes.
                            list.Add(new EmailAttachmentClass { id = tempCid, name = a.DisplayName, inline = true, type = mimtype });

                        }
                        else
                        {
                            // stored in the attachment part of the email
                            list.Add(new EmailAttachmentClass { id = tempCid, name = a.DisplayName, inline = false, type = mimtype });
                        }
                    }
                    // Only here is the ExpandoObject replaced by an array, which is why a mail
                    // without attachments returns the empty object.
                    emailAttachments = list.ToArray();
                }
                // send object to javascript

                return emailAttachments;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - FillEmailAttach - Error: " + ex.Message.ToString());
                return obj;
            }
        }

        /// <summary>
        /// Packs up to five of the newest log files, the Outlook version file, the config file and
        /// optional client log text into a zip, saves it in the debugger folder and returns it as a
        /// one-element JSON array, or null on any failure.
        /// </summary>
        public string zipLoggersFile(string clientLogs)
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - zipLoggersFile - STRAT ");
                // "hh" is the 12-hour clock, so calls at 09:30 and 21:30 on the same day both give
                // a name ending in -09-30.zip, while the client log name below uses the 24-hour
                // HH.
                string debuggerFileName = "A4O-Loggers-" + DateTime.Now.ToString("dd-MM-yyyy-hh-mm") + ".zip";
                string debuggerPath = ThisAddIn.DebuggerFolderPath + debuggerFileName;
                // Every entry goes into the archive root through the "\\" directory path; the
                // newest logs are added first, then the version and config files.
                using (ZipFile zip = new ZipFile())
                {
                    AddlastModifiedFilesInloggers(zip);
                    zip.AddFile(ThisAddIn.OutlookVerPath, "\\");
                    zip.AddFile(ThisAddIn.pathConfigFile, "\\");

                    if (!string.IsNullOrEmpty(clientLogs) && !string.IsNullOrWhiteSpace(clientLogs))
                    {
                        // The client log is written into the log folder after the newest logs were
                        // already chosen, so it is added on its own here. It stays in the folder
                        // and can count toward the five newest on a later call; one written in the
                        // same minute is then in the archive already, and its entry is updated.
                        string jsPath = ThisAddIn.logFolderpath + "A4O-client-web-" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm") + ".text";
                        File.WriteAllText(jsPath, clientLogs);
                        zip.UpdateFile(jsPath, "\\");

                    }

                    // The zip is saved inside the using block, and the file is read back only
                    // after disposal, so the bytes returned are the finished archive.
                    zip.Save(debuggerPath);

                }
                List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
                string fileName = Path.GetFileName(debuggerPath);
                string mimtype = MimeMapping.GetMimeMapping(Path.GetExtension(debuggerFileName));
                byte[] fileBytes = File.ReadAllBytes(debuggerPath);
                string fileAsBase64 = Convert.ToBase64String(fileBytes);

                // No inline value is set, so the record keeps the class default for it.
                list.Add(new EmailAttachmentClass { id = fileName, name = fileName, file = fileAsBase64, type = mimtype });
                return JsonConvert.SerializeObject(list.ToArray());
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - zipLoggersFile - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop -zipLoggersFile - Error: " + ex.StackTrace.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds, saves and returns the same archive and JSON as zipLoggersFile, writing the same
        /// log lines, with the same minute-based archive name.
        /// </summary>
        public string zipLoggersFileToBlob(string clientLogs)
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop - zipLoggersFile - STRAT ");
                string debuggerFileName = "A4O-Loggers-" + DateTime.Now.ToString("dd-MM-yyyy-hh-mm") + ".zip";
                string debuggerPath = ThisAddIn.DebuggerFolderPath + debuggerFileName;
                using (ZipFile zip = new ZipFile())
                {
                    AddlastModifiedFilesInloggers(zip);
                    zip.AddFile(ThisAddIn.OutlookVerPath, "\\");
                    zip.AddFile(ThisAddIn.pathConfigFile, "\\");

                    if (!string.IsNullOrEmpty(clientLogs) && !string.IsNullOrWhiteSpace(clientLogs))
                    {
                        string jsPath = ThisAddIn.logFolderpath + "A4O-client-web-" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm") + ".text";
                        File.WriteAllText(jsPath, clientLogs);
                        zip.UpdateFile(jsPath, "\\");

                    }

                    zip.Save(debuggerPath);

                }
                List<EmailAttachmentClass> list = new List<EmailAttachmentClass>();
                string fileName = Path.GetFileName(debuggerPath);
                string mimtype = MimeMapping.GetMimeMapping(Path.GetExtension(debuggerFileName));
                byte[] fileBytes = File.ReadAllBytes(debuggerPath);
                string fileAsBase64 = Convert.ToBase64String(fileBytes);

                list.Add(new EmailAttachmentClass { id = fileName, name = fileName, file = fileAsBase64, type = mimtype });
                return JsonConvert.SerializeObject(list.ToArray());
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop - zipLoggersFile - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop -zipLoggersFile - Error: " + ex.StackTrace.ToString());
                return null;
            }
        }

        /// <summary>
        /// Adds the most recently written files of the log folder to the zip, up to five. Every
        /// top-level file is paired with its last write time, the list is sorted newest first, and
        /// entries are added in that order.
        /// </summary>
        private void AddlastModifiedFilesInloggers(ZipFile zip)
        {
            List<FileList> files = new List<FileList>();
            try
            {

                string[] filePaths = Directory.GetFiles(ThisAddIn.logFolderpath);
                for (int i = 0; i < filePaths.Length; i++)
                {
                    DateTime modifiedTime = File.GetLastWriteTime(filePaths[i]);
                    files.Add(new FileList { FilePath = filePaths[i], ModifiedDate = modifiedTime });
                }
                files = files.OrderByDescending(x => x.ModifiedDate).ToList();
                if (files.Count > 0)
                {
                    for (int j = 0; j < files.Count; j++)
                    {
                        zip.AddFile(files[j].FilePath, "\\");
                        // The break comes after the add at index 4, so at most five files go in:
                        // eight logs give indices 0 to 4, three logs give all three.
                        if (j == 4)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Errors are only logged, so the caller goes on to save a zip holding whatever
                // logs were added before the failure.
                CLogger.WriteLog(ELogLevel.ERROR, "About.cs - Function: GetlastModifiedFilesInloggers - Error:" + ex.StackTrace.ToString());
            }
        }
    }

}
