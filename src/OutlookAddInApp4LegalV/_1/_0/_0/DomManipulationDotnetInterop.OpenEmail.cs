/*
 * Serializes details of Outlook mail items into JSON strings for callers of this interop class.
 * One method checks that exactly one mail item is selected in the active explorer and, if so,
 * returns an attachment list. The other reads the mail item held in openEmailItemThread and
 * returns its header, body, recipient and attachment data wrapped in a dataList array. Both act
 * only when ThisAddIn.Stat is true, log exceptions through CLogger and return null rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using A4O_MailItem_Class;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        #region Functions

        /// <summary>
        /// Returns JSON shaped as {"emailAttachments": ...}, or null when no single mail item is
        /// selected. The selected item only decides whether to return null; the list itself comes
        /// from the parameterless getEmailAttachmentList overload.
        /// </summary>
        public string getEmailAttachments()
        {
            MailItem mailItem = null;
            Explorer explorerObj = Globals.ThisAddIn.Application.ActiveExplorer();
            MAPIFolder defaultEmailFolder = explorerObj?.CurrentFolder;

            try
            {


                if (ThisAddIn.Stat)
                {
                    if (explorerObj != null && explorerObj.Selection != null && explorerObj.Selection.Count > 0)
                    {
                        // Outlook selections are 1-based, so Selection[1] is the single selected
                        // item; a multi-selection leaves mailItem null.
                        if (explorerObj.Selection.Count == 1)
                        {
                            dynamic selection = explorerObj.Selection[1];
                            // A selected item that is not a MailItem also leaves mailItem null,
                            // which gives a null result.
                            if (selection is MailItem)
                            {
                                mailItem = selection as MailItem;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  getEmailAttachments - Error: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  getEmailAttachments - Error: " + e.StackTrace.ToString());
            }


            // This check is also reached after a logged exception, so any failure above yields
            // null.
            if (mailItem == null)
            {
                return null;
            }

            dynamic attachments = new System.Dynamic.ExpandoObject();
            attachments.emailAttachments = getEmailAttachmentList();
            return JsonConvert.SerializeObject(attachments);
        }
        /// <summary>
        /// Builds {"dataList":[mail]} with one entry taken from openEmailItemThread. It returns
        /// null when Stat is false or any read fails. That includes a null field, because the first
        /// property access then throws into the catch.
        /// </summary>
        public string getOpenEmailContent()
        {

            Helpers objHelpers = new Helpers();
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: getOpenEmailContent  - START::");
                if (ThisAddIn.Stat)
                {

                    List<dynamic> dataList = new List<dynamic>();
                    string jsonString = string.Empty;
                    MailItem objMailItem = openEmailItemThread;

                    EmailSMTPRecipient objEmailFrom = new EmailSMTPRecipient();

                    objEmailFrom.displayName = objMailItem.SenderName;
                    objEmailFrom.emailAddress = objHelpers.GetSenderSMTPAddress(objMailItem);

                    // Each call returns an object whose to member holds the list for the requested
                    // recipient type, so CC is read from ccRecipients.to as well.
                    dynamic toRecipients = GetSMTPAddressForRecipients(objMailItem, OlMailRecipientType.olTo);
                    dynamic ccRecipients = GetSMTPAddressForRecipients(objMailItem, OlMailRecipientType.olCC);

                    dynamic oMail = new System.Dynamic.ExpandoObject();
                    oMail.Subject = objMailItem.Subject;
                    oMail.Body = objMailItem.Body;
                    oMail.From = objEmailFrom;
                    oMail.To = toRecipients.to;
                    oMail.CC = ccRecipients.to;
                    oMail.Id = objMailItem.EntryID;
                    oMail.HTMLBody = objMailItem.HTMLBody;
                    oMail.ReceivedByName = objMailItem.ReceivedByName;
                    // ReceivedTime and ReceivedDateTime get the same value, taken from the date's
                    // default string form and then reformatted.
                    oMail.ReceivedTime = MailItemHelper.reformatDate(objMailItem.ReceivedTime.ToString());
                    oMail.ReceivedDateTime = MailItemHelper.reformatDate(objMailItem.ReceivedTime.ToString());
                    oMail.SenderEmailAddress = objMailItem.SenderEmailAddress;
                    oMail.SenderName = objMailItem.SenderName;
                    oMail.emailAttachments = getEmailAttachmentList(objMailItem);
                    // This holds the attachment count rather than a boolean; the null-conditional
                    // gives null if Attachments is null.
                    oMail.hasAttachment = objMailItem.Attachments?.Count;
                    dataList.Add(oMail);

                    // serialize the name/value pair to a string

                    dynamic outerList = new System.Dynamic.ExpandoObject();
                    outerList.dataList = dataList;
                    jsonString = JsonConvert.SerializeObject(outerList);
                    CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: getOpenEmailContent  - END::");
                    return jsonString;
                }

            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop:  getOpenEmailContent - ERROR MESSAGE:: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop:  getOpenEmailContent - StackTrace:: " + ex.StackTrace.ToString());
                return null;
            }
            // Reached only when Stat is false.
            return null;
        }
        #endregion Functions
    }
}
