/*
 * Backs a set of calls that read and change the current Outlook mail and the add-in's settings.
 * The first three methods return status fields of the class as they stand at call time, so a
 * caller can poll the contact sync that AccessContacts starts. The mail methods go through the
 * active explorer or inspector to find the item to work on: they read selected text, detect an
 * inline reply, attach a base64 file, or tag items with the "OTACases" user property and icon. The
 * preference methods read and write named nodes of the config XML file. Most methods catch their
 * own errors, log them, and return a fallback value such as "", "error", null or "english".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using HtmlAgilityPack;


using A4O_MailItem_Class;


using Microsoft.Office.Core;

using Microsoft.Office.Interop.Outlook;

using Newtonsoft.Json;

using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Clipboard = System.Windows.Forms.Clipboard;
using Exception = System.Exception;
using MessageBox = System.Windows.Forms.MessageBox;
using Recipients = Microsoft.Office.Interop.Outlook.Recipients;
using Selection = Microsoft.Office.Interop.Outlook.Selection;
using View = Microsoft.Office.Interop.Outlook.View;
using Task = System.Threading.Tasks.Task;
using System.Threading;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Form = System.Windows.Forms.Form;
using System.Net.Http;
using System.Web;
namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        public string syncContactsUpdateMessage()
        {
            // The field is read without a lock, so a caller sees whatever value was last stored
            // when it polls.
            return syncContactsUpdateResponse;
        }

        public string syncContactsRunningState()
        {
            return syncContactsRunningStateMsg;
        }

        public int syncContactsStepNumber()
        {
            // Returns the stored step number as is, with no range check.
            return stepSyncNumber;
        }

        //get selected email body
        public string getSelectedTextFromEmail()
        {
            try
            {
                MailItem mailItem = null;

                Explorer currExp = Globals.ThisAddIn.Application.ActiveExplorer();
                // The current folder is fetched but does not affect the result.
                MAPIFolder currfolder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                // Check if there's a selected item

                if (currExp != null && currExp.Selection != null && currExp.Selection.Count > 0)
                {
                    // Outlook collections are 1-based, so index 1 is the first selected item. When
                    // several items are selected, only that first one is considered.
                    object selectedItem = currExp.Selection[1];

                    // Check if the selected item is a MailItem (an email)
                    if (selectedItem is MailItem)
                    {
                        mailItem = selectedItem as MailItem;
                    }
                }

                // The result is "" when nothing is selected or the first item is not a MailItem,
                // such as a meeting or contact. A caller cannot tell this apart from the error
                // path below.
                return (mailItem != null) ? Helpers.GetSelectedTextFromEmailBody(mailItem) : "";
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  getSelectedTextFromEmail - Error: " + e.Message.ToString());
                // Both the message and the stack trace are logged before the method falls back to
                // "".
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  getSelectedTextFromEmail - Error: " + e.StackTrace.ToString());
                return "";
            }
        }
        //-----------------------------------------------------------------------------------------------------------------------------------
        //Get Last Activity to show while composing a text in email editor 

        public string getActivitiesComposeEmail()
        {

            string activityOfEmail = string.Empty;
            // The empty string is replaced at once, so the method returns null rather than "" when
            // no inline response is open.
            activityOfEmail = null;
            Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            // The 'is' test already returns false for null (also with no explorer), so the inner
            // null check never changes the outcome.
            if (explorer?.ActiveInlineResponse is MailItem)
            {
                if (explorer.ActiveInlineResponse != null)
                {
                    // The activity is looked up for the explorer's first selected item, not for
                    // the inline draft in ActiveInlineResponse. This method has no catch, so a
                    // failure in the cast or the lookup reaches the caller.
                    MailItem selectedEmail = (MailItem)explorer.Selection[1];
                    activityOfEmail = getLasetActivityForDocs(selectedEmail);
                }
            }
            return activityOfEmail;
        }

        //-----------------------------------------------------------------------------------------------------------------------------------
        //Check if there is an email in draft
        public bool isReplyOrComposeEmail()
        {
            // False is kept both when no inline draft exists and when an error occurs.
            bool isInlineCompose = false;

            try
            {
                Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                // Only an inline reply in the explorer's reading pane counts. A draft open in its
                // own inspector window leaves the result false. A null explorer throws here, and
                // the catch turns that into false.
                if (explorer.ActiveInlineResponse is MailItem)
                {
                    if (explorer.ActiveInlineResponse != null)
                    {
                        isInlineCompose = true;
                    }
                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  isReplyOrComposeEmail - Error:: " + e.Message.ToString());
            }
            return isInlineCompose;
        }

        public string AddAttachmentFromFile(string fileName, string fileBase64)
        {
            try
            {
                // The file name is joined to the temp directory as given. The checks below reject
                // names that leave that directory.
                var newFilePath = ThisAddIn.pathTemporaryDirectory + "/" + fileName;
                string baseFullPath = Path.GetFullPath(ThisAddIn.pathTemporaryDirectory + "/");
                string fileFullPath = Path.GetFullPath(newFilePath);
                // GetFullPath resolves ".." segments before the prefix test. For example, with a
                // temp dir of C:\Tmp, "a.pdf" becomes C:\Tmp\a.pdf and passes, while "..\b.pdf"
                // becomes C:\b.pdf and is rejected. The length test rejects an empty name that
                // resolves to the directory itself.
                if (!fileFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase) || fileFullPath.Length <= baseFullPath.Length)
                {
                    throw new InvalidOperationException("Attachment file name is not valid: " + fileName);
                }
                // Invalid base64 throws a FormatException here, before anything is written, and
                // the catch returns "error".
                byte[] data = Convert.FromBase64String(fileBase64);
                // Any existing file with the same name in the temp directory is overwritten.
                File.WriteAllBytes(newFilePath, data);
                // An open inspector window takes precedence. The inline response in the explorer
                // is only tried when no inspector is active.
                Inspector ins = Globals.ThisAddIn.Application.ActiveInspector();
                if (ins != null)
                {
                    MailItem mailItemI = ins.CurrentItem as MailItem;
                    if (mailItemI != null)
                    {
                        Attachments attachments = mailItemI.Attachments;
                        // olByValue embeds a copy of the file's bytes in the item, so the item
                        // keeps the attachment after the temp file changes.
                        var attachment = attachments.Add(newFilePath, OlAttachmentType.olByValue);
                        // Saving writes the new attachment into the draft. The COM references are
                        // released only after this, and in reverse order of acquisition.
                        mailItemI.Save();
                        if (attachment != null)
                            if (Marshal.IsComObject(attachment)) Marshal.ReleaseComObject(attachment);
                        if (attachments != null)
                            if (Marshal.IsComObject(attachments)) Marshal.ReleaseComObject(attachments);
                        if (Marshal.IsComObject(mailItemI)) Marshal.ReleaseComObject(mailItemI);
                    }
                    // The inspector is released even when its current item was not a MailItem. In
                    // that case the file is written but attached to nothing.
                    if (Marshal.IsComObject(ins)) Marshal.ReleaseComObject(ins);
                }
                else
                {
                    Explorer newExp = Globals.ThisAddIn.Application.ActiveExplorer();
                    newExp = Globals.ThisAddIn.Application.ActiveExplorer();
                    if (newExp.ActiveInlineResponse is MailItem)
                    {
                        if (newExp.ActiveInlineResponse != null)
                        {
                            // Same attach, save and release steps as the inspector branch, applied
                            // to the inline reply. In this branch the mail item itself is not
                            // released.
                            MailItem mailItemI = (MailItem)newExp.ActiveInlineResponse;
                            Attachments attachments = mailItemI.Attachments;
                            var attachment = attachments.Add(newFilePath, OlAttachmentType.olByValue);
                            mailItemI.Save();
                            if (attachment != null)
                                if (Marshal.IsComObject(attachment)) Marshal.ReleaseComObject(attachment);

                            if (attachments != null)
                                if (Marshal.IsComObject(attachments)) Marshal.ReleaseComObject(attachments);
                        }
                    }
                }
                // "success" is returned once the file is written, even if no draft was found to
                // attach it to.
                return "success";
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  Add Attachment From File - Error:: " + e.Message.ToString());
                return "error";
            }
        }

        public void AccessContacts()
        {
            try
            {
                // The thread is a foreground thread by default, and the method returns at once
                // without waiting for the sync to finish.
                Thread thread = new Thread(new ThreadStart(syncOutlookContactsToServer));
                thread.Start();
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  AccessContacts - Error: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  AccessContacts - Error: " + e.StackTrace.ToString());
                // Only a failure to start the thread is caught here, and it marks the sync as
                // "stop". Errors inside syncOutlookContactsToServer are not seen by this method.
                syncContactsRunningStateMsg = "stop";
            }
        }

        public bool isBackEndObjHosted() {
            // Always returns true, with no check of any state.
            return true;
        }

        public void TagEmail(string propertyData, string emailType = null)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -TagEmail-  Tag Selected Email - START:: ");            
            try
            {
                // GetMailItemToBeUsed chooses the item from emailType. Only when it returns null
                // and emailType is "multi" are all selected emails tagged instead.
                MailItem mailItemToUse = GetMailItemToBeUsed(emailType);
                if (mailItemToUse != null)
                {
                    // The case data is stored first as the "OTACases" user property, and the
                    // item's icon is changed after it.
                    Helpers.AddUserProperty(mailItemToUse, "OTACases", propertyData);
                    Helpers.SetOTJMailIcon(mailItemToUse);
                }
                else if (emailType == "multi")
                {
                    List<MailItem> selectedEmails = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                    // If one item throws, the loop stops there. Items already tagged keep their
                    // tag, the rest are skipped, and the error is only logged.
                    foreach (MailItem item in selectedEmails)
                    {
                        Helpers.AddUserProperty(item, "OTACases", propertyData);
                        Helpers.SetOTJMailIcon(item);
                    }
                }  
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  Tag Selected Email - END:: ");
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  Tag Selected Email - Error:: " + e.Message);
            }
        }
        

        public void TagEmail(string propertyData, MailItem mailItem)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  TagEmail With Mail item- START:: ");
            try
            {
                // Unlike the other overload, this one tags only when ThisAddIn.Stat is true.
                // Otherwise it does nothing but still logs START and END.
                if (ThisAddIn.Stat == true)
                {
                    if (mailItem != null)
                    {
                        Helpers.AddUserProperty(mailItem, "OTACases", propertyData);
                        Helpers.SetOTJMailIcon(mailItem);
                    }
                }
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  TagEmail With Mail item - END:: ");
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  TagEmail With Mail item- Error:: " + e.Message);
            }
        }

        public void TagOpenEmailInThread(string propertyData) {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  Tag Open Email- START:: ");
            // The mail item comes from a static field of ManagementRibbon. When that field is
            // null, nothing is tagged and no END entry is logged. Otherwise the item still passes
            // through the Stat check of the overload called below.
            MailItem mailItem = ManagementRibbon.openMailItemInSingleThread;
        
            if (mailItem != null)
            {
                TagEmail(propertyData,mailItem);
            }
                   
        }

        public string getAppPreferences()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getAppPreferences - START:: ");
            try
            {
                // The node's raw text is returned unchanged. The setter below stores "no" when
                // given null or empty.
                var xmlTagValue = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp");
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getAppPreferences - END:: ");
                return xmlTagValue;
            }
            catch (Exception e)
            {

                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getAppPreferences - Error:: " + e.Message.ToString());
                return null;
            }
        }
        public string getOutlookTheme()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getOutlookTheme - START:: ");
            try
            {
                // Unlike getAppPreferences, no END entry is logged. An error still returns null.
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "outlookTheme", false);
            }
            catch (Exception e)
            {

                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getOutlookTheme - Error:: " + e.Message.ToString());
                return null;
            }
        }

        public void setAppPreferences(string value)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setAppPreferences - START:: ");
            try
            {
                // A null or empty value is written as "no", so the node is never left blank by
                // this call.
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "includeEmailHeaderAndTimeStamp", !string.IsNullOrEmpty(value) ? value : "no");
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  setAppPreferences - Error:: " + e.Message.ToString());
            }
        }

        public void setUploadEmailAttachmentInAutoMatedRulesData(string value)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setUploadEmailAttachmentInAutoMatedRulesData - START:: ");
            try
            {
                // Same null-or-empty to "no" rule as setAppPreferences, for a separate node.
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", !string.IsNullOrEmpty(value) ? value : "no");
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  setUploadEmailAttachmentInAutoMatedRulesData - Error:: " + e.Message.ToString());
            }
        }

        public string getLanguageSelected()
        {
            try
            {

                var xmlTagValue = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage");
                // The match ignores case, so a stored "Spanish" returns "spanish". A missing,
                // empty or unknown value such as "German" falls to the default and returns
                // "english".
                switch (!string.IsNullOrEmpty(xmlTagValue) ? xmlTagValue.ToLower() : "")
                {
                    case "spanish":
                        return "spanish";
                    case "french":
                        return "french";
                    case "english":
                        return "english";
                    case "arabic":
                        return "arabic";
                    default:
                        return "english";

                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getLanguageSelected - Error:: " + e.Message.ToString());
                // The error path falls back to "english", as an unknown value does.
                return "english";
            }
        }

        public void setLanguageSelected(string lang)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setLanguageSelected - START::");
            try
            {
                string selectedLanguage = string.Empty;
                // A null lang throws here. The catch logs it, and nothing is written to the config
                // file.
                switch (lang.ToLower())
                {
                    case "spanish":
                        // The capitalized form is stored. For example, "FRENCH" is saved as
                        // "French", which getLanguageSelected reads back as "french".
                        selectedLanguage = "Spanish";
                        break;
                    case "french":
                        selectedLanguage = "French";
                        break;
                    case "english":
                        selectedLanguage = "English";
                        break;
                    case "arabic":
                        selectedLanguage = "Arabic";
                        break;
                    default:
                        selectedLanguage = "English";
                        break;
                }
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "SelectedLanguage", selectedLanguage);
                // Invalidating the ribbon makes Outlook query its callbacks again. This runs after
                // the config write so those callbacks read the new language.
                ThisAddIn.ribbonInstance.Invalidate();
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setLanguageSelected - END::");
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  setLanguageSelected - Error:: " + e.Message.ToString());
            }
        }

        
        public string GetCurrentUserInfo()
        {
            // ActiveExplorer() can be null when no explorer window is open; GetAccountForFolder
            // then returns null.
            Application objApplication = Globals.ThisAddIn.Application;
            // The "as Folder" cast also yields null when the current folder is not a Folder
            // object.
            var currentFolder = objApplication.ActiveExplorer()?.CurrentFolder as Folder;
            return GetAccountForFolder(currentFolder);
        }
    }
}
