/*
 * Reads a JSON request that names selected attachments, a record id, a record type and whether to
 * include the mail itself. It finds the single mail selected in the active Outlook explorer and
 * saves the chosen attachments, plus the mail if requested, into a temporary folder. It then posts
 * that folder's files with the record id to an endpoint chosen by type. uploadEmailAttachments
 * drives the whole flow, and attachmentSavePath keeps each saved file inside the temporary
 * directory. It returns the server reply, or null when no usable mail is found or a step throws.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    using System;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows.Forms;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools.Outlook;
    using Microsoft.Web.WebView2.WinForms;
    using Microsoft.Win32;
    using Office = Microsoft.Office.Core;
    using System.Web.Script.Serialization;
    using Microsoft.Web.WebView2.Core;
    using OutlookAddInApp4LegalV._1._0._0.Properties;
    using Newtonsoft.Json.Linq;
    using System.Diagnostics;
    using System.Reflection;
    using System.Web;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Resources;

    public partial class DomManipulationDotnetInterop
    {
        public string uploadEmailAttachments(string messageContentReceived)
        {
            CLogger.WriteLog(ELogLevel.INFO, "START:: uploadEmailAttachments - START ");
            string message = null;
            // Parsing and the casts below sit outside any try, so malformed JSON or a missing
            // field such as includeEmail throws straight to the caller.
            dynamic jsonStructure = JObject.Parse(messageContentReceived);
            string[] emailAttachmentsItArr = jsonStructure.emailAttachmentSelectedIds.ToObject<string[]>();
            string caseId = (string)jsonStructure.caseId;
            string type = (string)jsonStructure.type;
            bool includeEmail = (bool)jsonStructure.includeEmail;
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;

            try
            {
                // A mail is looked up only while ThisAddIn.Stat is true; otherwise mailItem stays
                // null and the method returns null without uploading.
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {
                        // A multi-item selection is ignored, and Outlook's Selection collection is
                        // 1-based, hence index 1.
                        if (explorer.Selection.Count == 1)
                        {
                            object item = explorer.Selection[1];
                            // Selected items that are not mails, such as meetings, leave mailItem
                            // null.
                            if (item is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationInterop -  get emailitem - ERROR: " + exception.Message.ToString());
            }

            if (mailItem != null)
            {
                try
                {
                    // The whole temporary folder is uploaded, so files of an earlier mail are removed first.
                    A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
                    if (mailItem.Attachments.Count > 0)
                    {
                        foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in mailItem.Attachments)
                        {
                            Microsoft.Office.Interop.Outlook.PropertyAccessor att = attachment.PropertyAccessor;
                            string id = Helpers.GetAttachmentContentId(att);
                            // The page identifies attachments as "email_" plus the Outlook Index,
                            // so the second attachment matches "email_2".
                            string index = "email_" + attachment.Index;
                            int selectedIndex = Array.IndexOf(emailAttachmentsItArr, index);

                            if (selectedIndex > -1)
                            {
                                // A null path means the file name resolved to the directory itself
                                // or outside it; that attachment is skipped and the rest are still
                                // saved.
                                string attachmentPath = attachmentSavePath(attachment.FileName);
                                if (attachmentPath == null)
                                {
                                    CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationInterop -  attachment file name not usable: " + attachment.FileName);
                                    continue;
                                }

                                // The empty-id check matters because Contains("") is always true.
                                // Inline attachments are saved exactly like ordinary ones.
                                if (mailItem.HTMLBody.Contains(id) && id != "")
                                {
                                    attachment.SaveAsFile(attachmentPath);
                                }
                                else
                                {
                                    attachment.SaveAsFile(attachmentPath);
                                }
                            }
                        }
                    }

                    if (includeEmail)
                    {
                        // When requested, the mail itself is written to the upload set next to the
                        // attachments.
                        Helpers.SaveEmailAsAttachmentWeb(mailItem);
                    }

                    // The folder sent is read from the config file, separately from
                    // ThisAddIn.pathTemporaryDirectory, which the files are saved into.
                    string pathToSaveAttachment = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
                    string endPoint = string.Empty;
                    string idFieldName = string.Empty;

                    // The comparison is case-sensitive, so only exactly "contract" reaches the
                    // contract endpoint. Matter, intellectual property and any other value use the
                    // case endpoint with legal_case_id.
                    switch (type)
                    {
                        case "matter":
                            endPoint = App4Legal_API_Reference.caseAttachmentAdd;
                            idFieldName = "legal_case_id";
                            break;
                        case "intellectualProperty":
                            endPoint = App4Legal_API_Reference.caseAttachmentAdd;
                            idFieldName = "legal_case_id";
                            break;
                        case "contract":
                            endPoint = App4Legal_API_Reference.contractUploadFile;
                            idFieldName = "module_record_id";
                            break;
                        default:
                            endPoint = App4Legal_API_Reference.caseAttachmentAdd;
                            idFieldName = "legal_case_id";
                            break;
                    }

                    // The form field is built as name=value, so type "contract" with caseId 42
                    // gives "module_record_id=42". caseId is inserted without encoding.
                    message = Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + endPoint, pathToSaveAttachment, idFieldName + "=" + caseId);
                }
                catch (System.Exception exception)
                {
                    // Any failure while saving or posting is only logged, and message stays null.
                    CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationInterop -  pathToSaveAttachment - ERROR: " + exception.Message.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationInterop -  pathToSaveAttachment - ERROR: " + exception.StackTrace.ToString());
                }
            }

            return message;
        }

        /// <summary>
        /// Builds the full target path from the file name alone. GetFileName drops any directory
        /// part, so "..\x.pdf" becomes "x.pdf" inside the temporary directory.
        /// </summary>
        private static string attachmentSavePath(string fileName)
        {
            // The trailing "/" makes the base end with a separator, so StartsWith cannot accept a
            // sibling folder such as "Temp2" for base "Temp".
            string baseDir = System.IO.Path.GetFullPath(ThisAddIn.pathTemporaryDirectory + "/");
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, System.IO.Path.GetFileName(fileName ?? string.Empty)));
            // The length check rejects empty names. A null or "" name combines to baseDir itself,
            // which has the same length as baseDir, so it returns null.
            if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || target.Length <= baseDir.Length)
            {
                return null;
            }

            return target;
        }
    }
}
