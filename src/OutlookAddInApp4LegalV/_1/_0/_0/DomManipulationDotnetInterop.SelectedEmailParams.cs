/*
 * Prepares the email the user picked in Outlook for a web page. It clears the temporary folders,
 * writes the chosen emails and their attachments there, and returns a query fragment telling the
 * page whether none, one, several or an opened email was captured. GetParams and
 * GetParamsOpenEmailThread choose by page name whether to do this and whether the fragment starts
 * with '?' or '&'. They call checkEmailItemSelected or checkEmailItemOpened, which pass mail lists
 * to SaveSelectedEmailsInTemp, which saves each email and then its attachments through
 * SaveEmailAttachmentInTemp and GetAttachmentTempPath. The selection check records its result in
 * the static fields at the top, which persist between calls.
 */
using App4legal.Model.Classes;
using A4O_MailItem_Class;
using HtmlAgilityPack;
using log4net;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Web;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Threading.Tasks;
using System.Dynamic;
using Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        public static string RecentEmailActivities=string.Empty;
        /// <summary>
        /// Set by checkEmailItemSelected only when exactly one item is selected, and reset to null
        /// at the start of every such check, so it never carries a mail over from an earlier call.
        /// </summary>
        public static Microsoft.Office.Interop.Outlook.MailItem currentSelectedMail=null;
        public static bool CheckingSelectedEmails=false;
        /// <summary>
        /// Holds whatever currentSelectedMail was before the latest checkEmailItemSelected call
        /// cleared it, which may be null.
        /// </summary>
        public static Microsoft.Office.Interop.Outlook.MailItem previousSelectedMail=null;
        /// <summary>
        /// Filled only when two to ten items are selected; it is null after a single selection or a
        /// warning.
        /// </summary>
        public static List<Microsoft.Office.Interop.Outlook.MailItem> currentSelectedMails=null;
        public static Microsoft.Office.Interop.Outlook.MailItem openEmailItemThread = null;
        public static string syncContactsUpdateResponse= "";
        public static string syncContactsRunningStateMsg= "";
        public static int stepSyncNumber=0;



        /// <summary>
        /// Finds the first Outlook account whose delivery store has the same StoreID as the
        /// folder's store and returns its display name, SMTP address and type as JSON. It returns
        /// null if no account matches, or if any call throws, in which case the error is logged.
        /// </summary>
        public string GetAccountForFolder(Folder folder)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  GetAccountForFolder - START:: ");
            try
            {
                UserEmailInfo accountInfo = new UserEmailInfo();
                Microsoft.Office.Interop.Outlook.Application objApp = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.Store store = folder.Store;
                StringBuilder sb = new StringBuilder();
                // Accounts are walked in session order and the loop returns at the first match, so
                // a second account sharing the store is never reported.
                foreach (Microsoft.Office.Interop.Outlook.Account account in objApp.Session.Accounts)
                {
                    if (account.DeliveryStore.StoreID == store.StoreID)
                    {

                        sb.AppendFormat("DisplayName: {0}\n", account.DisplayName);
                        accountInfo.displayName = account.DisplayName;

                        sb.AppendFormat("UserName: {0}\n", account.UserName);
                        sb.AppendFormat("SmtpAddress: {0}\n", account.SmtpAddress);
                        accountInfo.emailAddress = account.SmtpAddress;
                        sb.Append("AccountType: ");
                        // The enum name is stored, e.g. OlAccountType.olImap gives "olImap", not
                        // the short label appended to the builder below.
                        accountInfo.accountType = account.AccountType.ToString();
                        switch (account.AccountType)
                        {
                            case OlAccountType.olExchange:
                                sb.AppendLine("Exchange");
                                break;
                            case OlAccountType.olHttp:
                                sb.AppendLine("Http");
                                break;
                            case OlAccountType.olImap:
                                sb.AppendLine("Imap");
                                break;
                            case OlAccountType.olOtherAccount:
                                sb.AppendLine("Other");
                                break;
                            case OlAccountType.olPop3:
                                sb.AppendLine("Pop3");
                                break;
                        }
                        sb.AppendLine();
                        return JsonConvert.SerializeObject(accountInfo);
                    }
                }
                return null;
            }
            catch (System.Exception e)
            {
                
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  GetAccountForFolder - Error:: " + e.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Captures the active explorer's selection. It returns "?email=single" for one item,
        /// "?email=multi" for two to ten, null after showing a warning for none or more than ten,
        /// and "?email=no" if anything throws. The temp folders are cleared on every call, even
        /// when a warning follows.
        /// </summary>
        public static string checkEmailItemSelected()
        {
            // The old value is kept before the reset, so the earlier selection is still reachable
            // after this call.
            previousSelectedMail = currentSelectedMail;
            currentSelectedMails = null;
            currentSelectedMail = null;
            // The temp folders are emptied before anything is saved, so the cleanup cannot remove
            // the new files.
            A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
            A4O_MailItem_Class.MailItemHelper.DeleteSelectedEmailInTempDirectory();
            string emailParam = "?email=no";

            try
            {
                // Warning texts come from the language named in the config file; if reading it
                // throws, the catch returns "?email=no" and no warning is shown.
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                CLogger.WriteLog(ELogLevel.INFO, "checkEmailItems Selected - Begin");
                // With no explorer, the folder stays null and the null test below shows the warning.
                Outlook.Explorer currentExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                Outlook.MAPIFolder currentFolder = Globals.ThisAddIn.Application.ActiveExplorer()?.CurrentFolder;
                if (currentExplorer != null)
                {
                    if (currentExplorer.Selection != null)
                    {
                        if (currentExplorer.Selection.Count > 0)
                        {
                            // Up to ten items are saved; eleven or more show the warning and save
                            // nothing.
                            if(currentExplorer.Selection.Count <= 10)
                            {
                                // The save work runs on the calling thread, which Outlook's
                                // objects need, so this method returns only after the files are
                                // written. Exceptions from it reach the catch below.
                                if (currentExplorer.Selection.Count == 1)
                                {
                                    // Outlook collections are 1-based, so index 1 is the only
                                    // selected item here.
                                    var selectItem = currentExplorer.Selection[1];
                                    if (selectItem is Outlook.MailItem)
                                    {
                                        currentSelectedMail = selectItem as Outlook.MailItem;
                                    }
                                    List<Outlook.MailItem> mailItems = new List<Outlook.MailItem>();
                                    mailItems.Add(currentSelectedMail);
                                    SaveSelectedEmailsInTemp(mailItems);
                                    SaveEmailAttachmentInTemp(currentSelectedMail);
                                    emailParam = "?email=single";
                                }
                                else
                                {
                                    // For several items the list comes from
                                    // MailItemHelper.GetSelectedEmails and is kept in
                                    // currentSelectedMails, while currentSelectedMail stays null.
                                    List<Outlook.MailItem> Items = MailItemHelper.GetSelectedEmails();
                                    currentSelectedMails = Items;

                                    SaveSelectedEmailsInTemp(Items);
                                    emailParam = "?email=multi";
                                }
                                return emailParam;
                            }
                            else
                            {
                                OTAMessageBoxWebForm warningForm = new OTAMessageBoxWebForm(language.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning, null, null);
                                warningForm.Show();
                                return null;
                            }
                                
                            

                        }
                        else
                        {
                            OTAMessageBoxWebForm warningForm = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"), MessageTypeEnum.warning, null, null);
                            warningForm.Show();
                            return null;
                        }
                    }
                    else
                    {
                        // Act when no file is selected
                        OTAMessageBoxWebForm warningForm = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"), MessageTypeEnum.warning, null, null);
                        warningForm.Show();
                        return null;
                    }

                }
                else
                {
                    // Act when no file is selected
                    OTAMessageBoxWebForm warningForm = new OTAMessageBoxWebForm(language.get("PleaseSelectAnEmail"), MessageTypeEnum.warning, null, null);
                    warningForm.Show();
                    return null;
                }

            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  checkEmailItemSelected - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  checkEmailItemSelected - Error: " + ex.StackTrace.ToString());
                // An error anywhere above, including during saving, ends here with "?email=no",
                // the value set before the try.
                return emailParam;
            }

        }


        /// <summary>
        /// Captures a single mail item passed in, such as an opened email. It clears the temp
        /// folders, saves the mail and its attachments, and returns "?email=open", or "?email=no"
        /// if any step throws. Unlike the selection check, it changes none of the static selection
        /// fields.
        /// </summary>
        public static string checkEmailItemOpened(Outlook.MailItem openMailItem)
        {
            A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
            A4O_MailItem_Class.MailItemHelper.DeleteSelectedEmailInTempDirectory();
            string emailParam = "?email=no";

            try
            {
                Language language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage"));
                CLogger.WriteLog(ELogLevel.INFO, "checkEmailItemOpened Selected - Begin");

                List<Outlook.MailItem> mailItems = new List<Outlook.MailItem>();
                mailItems.Add(openMailItem);
                SaveSelectedEmailsInTemp(mailItems);
                SaveEmailAttachmentInTemp(openMailItem);
                emailParam = "?email=open";


            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  checkEmailItemOpened - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  checkEmailItemOpened - Error: " + ex.StackTrace.ToString());

            }
            return emailParam;
        }

     
        /// <summary>
        /// Writes each attachment of the mail into the temporary folder under its own file name; a
        /// null mail or a mail without attachments writes nothing. Because the try wraps the whole
        /// loop, the first attachment that throws stops the ones after it, and the error is only
        /// logged.
        /// </summary>
        public static void SaveEmailAttachmentInTemp(Outlook.MailItem _item)
        {
            try
            {
                if (_item != null)
                {
                    if (_item.Attachments.Count > 0)
                    {
                        foreach (Outlook.Attachment attachment in _item.Attachments)
                        {

                            Outlook.PropertyAccessor accessor = attachment.PropertyAccessor;
                            // The MAPI property 0x3712001E is read as a string; an attachment with
                            // no content id gives "".
                            string cid = Helpers.GetAttachmentContentId(accessor);

                            string cid_ = "email_" + attachment.Index.ToString();
                            // A name that cannot be placed inside the temp folder gives null; that
                            // attachment is skipped with a log entry and the loop goes on.
                            string attachmentPath = GetAttachmentTempPath(attachment.FileName);
                            if (attachmentPath == null)
                            {
                                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SaveEmailAttachmentInTemp - Skipped attachment with invalid file name: " + attachment.FileName);
                                continue;
                            }
                            if (_item.HTMLBody.Contains(cid) && cid != "")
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
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SaveEmailAttachmentInTemp - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  SaveEmailAttachmentInTemp - Error: " + ex.StackTrace.ToString());

            }
        }
        /// <summary>
        /// Turns an attachment file name into a path inside the temporary folder, or null if that
        /// is not possible. Only the last path part is kept, e.g. "sub\report.pdf" gives
        /// "report.pdf", and the result is the temp folder plus "/report.pdf". Empty names, "." and
        /// ".." are rejected.
        /// </summary>
        private static string GetAttachmentTempPath(string fileName)
        {
            string name = System.IO.Path.GetFileName(fileName ?? string.Empty);
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                return null;
            }
            // The trailing "/" makes the full base path end in a separator, so a sibling folder
            // whose name merely starts with the temp folder's name fails the prefix test.
            string basePath = System.IO.Path.GetFullPath(ThisAddIn.pathTemporaryDirectory + "/");
            string targetPath = ThisAddIn.pathTemporaryDirectory + "/" + name;
            string fullTarget = System.IO.Path.GetFullPath(targetPath);
            // The length test rejects a name that resolves to the temp folder itself. The check
            // uses the normalised path, but the unnormalised targetPath is what gets returned.
            if (!fullTarget.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullTarget.Length <= basePath.Length)
            {
                return null;
            }
            return targetPath;
        }

        /// <summary>
        /// Saves each mail through Helpers.SaveEmailAsAttachmentReact and then its attachments, in
        /// list order. A null list does nothing, and an exception on one mail skips the rest of the
        /// list and is logged.
        /// </summary>
        public static void SaveSelectedEmailsInTemp(List<Outlook.MailItem> _items)
        {
            try
            {
                if (_items != null)
                {
                    foreach (Outlook.MailItem _item in _items)
                    {

                        Helpers.SaveEmailAsAttachmentReact(_item);

                        SaveEmailAttachmentInTemp(_item);

                    }

                }

            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SaveSelectedMailItems - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  SaveSelectedMailItems - Error: " + ex.StackTrace.ToString());

            }
        }





        /// <summary>
        /// Maps a page name to the email fragment that page needs. A page outside the thirteen
        /// listed names returns an empty string without touching the selection, the static fields
        /// or the temp folders.
        /// </summary>
        public static string GetParams(string page)
        {


            string emailParams = string.Empty;
            try
            {
                switch (page)
                {
                    case "matter?matterType=corporateMatter&email=single":
                    case "matter?matterType=litigationCase":
                    case "matter?matterType=corporateMatter":
                    case "matter":
                    case "activities":
                    case "meeting":
                    case "contract":
                    case "intellectualProperty":
                    case "task":
                    case "expense":
                    case "logTime":
                    case "hearing":
                    case "note":

                        // These five pages get the fragment with '?' turned into '&' so it can
                        // join an existing query, e.g. "?email=multi" becomes "&email=multi"; the
                        // other listed pages get it unchanged. A null result from a warning stays
                        // null through the ?. operator.
                        if (page == "matter?matterType=corporateMatter&email=single" || page == "matter?matterType=corporateMatter" || page == "matter?matterType=litigationCase" || page == "matter" || page == "expense")
                        {

                            string selectedParams = checkEmailItemSelected();
                            emailParams = selectedParams?.Replace('?', '&');
                        }

                        else emailParams = checkEmailItemSelected();
                        break;
                }

            }
            catch (System.Exception ex)
            {
               
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  GetParams - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  GetParams - Error: " + ex.StackTrace.ToString());
            }
            return emailParams;
        }

        /// <summary>
        /// Uses the same page mapping as GetParams, but captures the given mail through
        /// checkEmailItemOpened. A listed page therefore yields "?email=open" or "&amp;email=open",
        /// or the "no" form after an error, and an unlisted page yields an empty string.
        /// </summary>
        public static string GetParamsOpenEmailThread(string page, Outlook.MailItem openMailItem)
        {


            string emailParams = string.Empty;
            try
            {
                switch (page)
                {
                    case "matter?matterType=corporateMatter&email=single":
                    case "matter?matterType=litigationCase":
                    case "matter?matterType=corporateMatter":
                    case "matter":
                    case "activities":
                    case "meeting":
                    case "contract":
                    case "intellectualProperty":
                    case "task":
                    case "expense":
                    case "logTime":
                    case "hearing":
                    case "note":

                        if (page == "matter?matterType=corporateMatter&email=single" || page == "matter?matterType=corporateMatter" || page == "matter?matterType=litigationCase" || page == "matter" || page == "expense")
                        {

                            string openedParams = checkEmailItemOpened(openMailItem);
                            emailParams = openedParams?.Replace('?', '&');
                        }

                        else emailParams = checkEmailItemOpened(openMailItem);
                        break;
                }

            }
            catch (System.Exception ex)
            {

                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  GetParams - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  GetParams - Error: " + ex.StackTrace.ToString());
            }
            return emailParams;
        }




        /// <summary>
        /// Runs GetParams only for its side effects: the temp files and the static selection fields
        /// are updated, and the returned fragment is dropped.
        /// </summary>
        public void getParamsFromReactJs(string page)
        {
            GetParams(page);
        }


   

    }



}
