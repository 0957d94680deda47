/*
 * Builds a JSON snapshot of the Outlook mail items currently selected in the active explorer for a
 * task pane, and can hide that task pane. getEmailContent runs only when ThisAddIn.Stat is true
 * and the explorer has a non-empty selection. For each item returned by
 * MailItemHelper.GetSelectedEmails it gathers the subject, sender, To and CC SMTP addresses, a
 * cleaned HTML body, the received time and attachment data into an ExpandoObject, then serializes
 * the list with Json.NET. closeTaskPane sets the shared ManagementRibbon.myCustomTaskPane
 * invisible.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    using Microsoft.Office.Interop.Outlook;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Threading;
    using System.Windows.Forms;
    /// <summary>
    /// "Dom Manipulation" Dotnet Interop object exposed to Task Pane windows
    /// </summary>
    public partial class DomManipulationDotnetInterop
    {
        
        /// <summary>
        /// Returns null when Stat is false, when there is no explorer or selection, and on any
        /// exception, so callers must treat null separately from a JSON result whose dataList is
        /// empty.
        /// </summary>
        public string getEmailContent()
        {
            try
            {
                
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: getEmailContent  - START::");

                if (ThisAddIn.Stat)
                {
                    Helpers h = new Helpers();
                    Explorer currentExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                    MAPIFolder fldr = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;

                    // Selection.Count is checked here, but the items are read from
                    // GetSelectedEmails, so the serialized list can still be empty.
                    if (currentExplorer != null && currentExplorer.Selection != null && currentExplorer.Selection.Count > 0)
                    {
                        List<object> dataList = new List<object>();
                        string result = string.Empty;


                        List<MailItem> mailItems = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                        foreach (MailItem item in mailItems)
                        {
                            EmailSMTPRecipient sender = new EmailSMTPRecipient
                            {
                                displayName = item.SenderName,
                                emailAddress = h.GetSenderSMTPAddress(item)
                            };
                            
                            var to = GetSMTPAddressForRecipients(item, OlMailRecipientType.olTo);
                            var cc = GetSMTPAddressForRecipients(item, OlMailRecipientType.olCC);
                            
                            var htmlBody = Helpers.RemoveUnwantedTagsNew(item, true);
                            // The replacements run left to right and each one sees the output of
                            // the earlier ones; for example "a\r\n\r\n\r\nb" matches none of the
                            // first three and is collapsed by the fourth to "a\r\nb", so
                            // reordering them changes the result.
                            htmlBody = htmlBody.Replace("<br>\r\n", "<br>").Replace("\r\n<br>", "<br>").Replace("\r\n\r\n\r\n<br>", "<br>").Replace("\r\n\r\n\r\n", "\r\n").Replace("\r\n\u00A0\r\n\r\n\r\n", "\r\n").Replace("\r\n\r\n", "\r\n").Replace("\r\n \r\n\r\n\r\n", "\r\n").Replace("\r\n\r\n\r\n\r\n\r\n", "\r\n");

                            dynamic data = new ExpandoObject();
                            data.Subject = item.Subject;
                            data.Body = item.Body;
                            data.From = sender;
                            // Both To and CC read the field named to on the helper's result, each
                            // obtained for a different recipient type.
                            data.To = to.to;
                            data.CC = cc.to;
                            data.Id = item.EntryID;
                            data.HTMLBody = htmlBody;
                            data.ReceivedByName = item.ReceivedByName;
                            // ReceivedTime is turned into text with the current culture before
                            // reformatDate sees it, and the same value is stored under two keys.
                            data.ReceivedTime = A4O_MailItem_Class.MailItemHelper.reformatDate(item.ReceivedTime.ToString());
                            data.ReceivedDateTime = A4O_MailItem_Class.MailItemHelper.reformatDate(item.ReceivedTime.ToString());
                            data.SenderEmailAddress = item.SenderEmailAddress;
                            data.SenderName = item.SenderName;
                            data.emailAttachments = getEmailAttachmentList(item);
                            // Holds the attachment count, or null when Attachments is null, not a
                            // true or false flag.
                            data.hasAttachment = item.Attachments?.Count;
                            dataList.Add(data);
                        }

                        dynamic outputData = new ExpandoObject();
                        outputData.dataList = dataList;
                        // Json.NET writes the ExpandoObject members as JSON properties, giving a
                        // shape like {"dataList":[{"Subject":...,"Body":...}]}.
                        result = JsonConvert.SerializeObject(outputData);

                        CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: getEmailContent  - END::");

                        return result;
                    }
                }
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"DomManipulationDotnetInterop:  getEmailContent - ERROR MESSAGE:: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop:  getEmailContent - StackTrace:: " + e.StackTrace.ToString());
                return null;
            }

            return null;
        }
              
    
        /// <summary>
        /// Hides the pane without disposing it; any exception is logged and swallowed, so callers
        /// get no failure signal.
        /// </summary>
        public void closeTaskPane()
        {
            try
            {
                // Close the Task Pane
                ManagementRibbon.myCustomTaskPane.Visible = false;
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"DomManipulationDotnetInterop:  closeTaskPane - ERROR MESSAGE:: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR,"DomManipulationDotnetInterop:  closeTaskPane - StackTrace:: " + e.StackTrace.ToString());
            }
        }
   
    }
}
