/*
 * Pushes the user's Outlook contacts to the App4Legal server and stages selected mails for the
 * add-in. The sync first reads the server's contact form data to find the "Not Categorized"
 * category id. It then turns every named contact into one form-encoded body, posts it to the
 * bulk-add endpoint, and publishes a JSON summary. Progress goes into shared static fields rather
 * than a return value: stepSyncNumber moves through 1, 2 and 3, and syncContactsRunningStateMsg
 * holds the contact count until it becomes "stop". The second method stores the current Explorer
 * selection in static fields and in temp, and returns a query-string suffix.
 */
using App4legal.Model.Classes;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using A4O_MailItem_Class;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        /// <summary>
        /// Runs as async void, so callers cannot await it; an error (e.g. an unreachable server,
        /// whose error text does not parse) is logged and ends the sync with "stop". Progress is
        /// reported only through the static stepSyncNumber, syncContactsRunningStateMsg and
        /// syncContactsUpdateResponse fields.
        /// </summary>
        private static async void syncOutlookContactsToServer()
        {
            try
            {
            syncContactsUpdateResponse = "Fetching Outlook contacts";

            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = ThisAddIn.m_Application.GetNamespace("MAPI");
            Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = outlookNamespace.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
            Microsoft.Office.Interop.Outlook.Items contactItems = contactsFolder.Items;

            // The add-contact endpoint is read with GET only for its form data, which carries the
            // category list whose ids the bulk request needs.
            string categoriesResult = await Web.sendRequestToGETtDataSync(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.addContactApi);

            // An empty or null response ends the method with "stop" set (the else at the end).
            if (categoriesResult?.Length > 0)
            {
                dynamic categoriesResponse = JsonConvert.DeserializeObject<dynamic>(categoriesResult);

                // If categories_data is missing or no category is keyed "Not Categorized", the
                // next two lines throw. The outer catch then logs the error and sets "stop"
                // without posting anything.
                List<Dictionary<string, string>> categories = ((JArray)categoriesResponse?.success?.data?.formData?.categories_data).ToObject<List<Dictionary<string, string>>>();

                Dictionary<string, string> notCategorized = categories?.Where(item => item["keyName"].Equals("Not Categorized")).First();

                string categoryId = notCategorized["id"];
                string insertQr = "";

                // An empty contacts folder skips the POST entirely and jumps straight to step 3
                // with "stop".
                if (contactItems.Count > 0)
                {
                    stepSyncNumber = 1;
                    // At step 1 the running-state field carries the total item count, for example
                    // "57", before it later becomes "stop".
                    syncContactsRunningStateMsg = contactItems.Count.ToString();

                    // ctr counts only accepted contacts, so the form indexes stay contiguous (0,
                    // 1, 2…) even when some items are skipped. failed and nonValid are reported in
                    // the final summary.
                    int ctr = 0;
                    int failed = 0;
                    int nonValid = 0;

                    // Only contact items are taken; a distribution list or other item type in the
                    // folder is passed over.
                    foreach (Microsoft.Office.Interop.Outlook.ContactItem contact in contactItems.OfType<Microsoft.Office.Interop.Outlook.ContactItem>())
                    {
                        if (!string.IsNullOrEmpty(contact.FullName))
                        {
                            try
                            {
                                // Only reached when FullName is non-empty, so this condition is
                                // always true; contacts without a name are counted below.
                                if (!(contact.FullName?.Length > 0 || contact.FirstName?.Length > 0 || contact.LastName?.Length > 0))
                                {
                                    nonValid++;
                                    break;
                                }
                            }

                            catch (System.Exception)
                            {
                                failed++;
                                break;
                            }

                            // Each contact becomes a block of form fields indexed by ctr, e.g. the
                            // third accepted contact writes contacts[2][firstName]=...; the contact's
                            // values are URL-encoded.
                            insertQr += "&contacts[" + ctr.ToString() + "][contact_category_id]=" + categoryId;
                            insertQr += "&contacts[" + ctr.ToString() + "][firstName]=" + System.Web.HttpUtility.UrlEncode(contact.FirstName);
                            insertQr += "&contacts[" + ctr.ToString() + "][lastName]=" + System.Web.HttpUtility.UrlEncode(contact.LastName);
                            insertQr += "&contacts[" + ctr.ToString() + "][email]=" + System.Web.HttpUtility.UrlEncode(contact.Email1Address);
                            insertQr += "&contacts[" + ctr.ToString() + "][mobile]=" + System.Web.HttpUtility.UrlEncode(contact.MobileTelephoneNumber);
                            // Outlook gives 4501-01-01 for a contact with no birthday; it is sent empty.
                            insertQr += "&contacts[" + ctr.ToString() + "][dateOfBirth]=" + (contact.Birthday.Year == 4501 ? "" : contact.Birthday.ToString("yyyy-MM-dd"));
                            insertQr += "&contacts[" + ctr.ToString() + "][website]=" + System.Web.HttpUtility.UrlEncode(contact.BusinessHomePage);
                            insertQr += "&contacts[" + ctr.ToString() + "][state]=" + System.Web.HttpUtility.UrlEncode(contact.BusinessAddressState);
                            insertQr += "&contacts[" + ctr.ToString() + "][city]=" + System.Web.HttpUtility.UrlEncode(contact.BusinessAddressCity);
                            insertQr += "&contacts[" + ctr.ToString() + "][address1]=" + System.Web.HttpUtility.UrlEncode(contact.BusinessAddressStreet);
                            insertQr += "&contacts[" + ctr.ToString() + "][address2]=" + System.Web.HttpUtility.UrlEncode(contact.HomeAddressStreet);
                            insertQr += "&contacts[" + ctr.ToString() + "][jobTitle]=" + System.Web.HttpUtility.UrlEncode(contact.JobTitle);
                            insertQr += "&contacts[" + ctr.ToString() + "][phone]=" + System.Web.HttpUtility.UrlEncode(contact.BusinessTelephoneNumber);
                            ctr += 1;
                        }
                        else
                        {
                            nonValid++;
                        }
                    }

                    // The POST is sent even when no contact was accepted, in which case insertQr
                    // is the empty string. Otherwise it starts with "&" from the first field.
                    stepSyncNumber = 2;
                    syncContactsUpdateResponse = "Getting";

                    string result = await Web.sendRequestToPostDataSync(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.bulkContactsAddApi, insertQr);

                    if (result?.Length > 0)
                    {
                        // The server reply is kept as a parsed object, so it nests as JSON in the
                        // summary rather than as an escaped string.
                        dynamic serverDt = JsonConvert.DeserializeObject<dynamic>(result);

                        // The summary serializes as, for example,
                        // {"failed":0,"nonValid":2,"dataFromServer":{...}}, where nonValid counts
                        // contacts with an empty FullName.
                        ExpandoObject summary = new ExpandoObject();
                        dynamic summaryData = summary;
                        summaryData.failed = failed;
                        summaryData.nonValid = nonValid;
                        summaryData.dataFromServer = serverDt;

                        string summaryJson = JsonConvert.SerializeObject(summary);

                        stepSyncNumber = 3;
                        syncContactsUpdateResponse = summaryJson;
                        syncContactsRunningStateMsg = "stop";
                    }

                    // This sets "stop" whether or not the server replied. With an empty reply,
                    // stepSyncNumber stays at 2 and no summary is written.
                    syncContactsRunningStateMsg = "stop";
                }

                else
                {
                    stepSyncNumber = 3;
                    syncContactsRunningStateMsg = "stop";
                }
            }
            else
            {
                syncContactsRunningStateMsg = "stop";
            }
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  syncOutlookContactsToServer - Error: " + e.Message.ToString());
                syncContactsRunningStateMsg = "stop";
            }
        }

        /// <summary>
        /// Returns "?email=single" or "?email=multi" so the caller can tell which selection path
        /// ran. The chosen mail or mails are kept in currentSelectedMail or currentSelectedMails
        /// for later use.
        /// </summary>
        private static string saveSelectedEmailsInTemp(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
            string retuenValue;

            // Any count other than one, zero included, takes the multi path.
            if (currentExplorer.Selection.Count == 1)
            {
                // Outlook's Selection collection is 1-based, so index 1 is the only selected item.
                object selobj = currentExplorer.Selection[1];
                if (selobj is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    // If the single selected item is not a mail, nothing is saved.
                    currentSelectedMail = selobj as Microsoft.Office.Interop.Outlook.MailItem;

                    List<Microsoft.Office.Interop.Outlook.MailItem> msgLst = new List<Microsoft.Office.Interop.Outlook.MailItem>() { currentSelectedMail };
                    SaveSelectedEmailsInTemp(msgLst);
                    // Attachments are written to temp only in this single-mail path. The multi
                    // path below saves the mails alone.
                    SaveEmailAttachmentInTemp(currentSelectedMail);
                }
                // The single result is returned even when the selected item was not a mail.
                retuenValue = "?email=single";
            }
            else
            {
                List<Microsoft.Office.Interop.Outlook.MailItem> msgLst = MailItemHelper.GetSelectedEmails();
                currentSelectedMails = msgLst;
                SaveSelectedEmailsInTemp(msgLst);
                retuenValue = "?email=multi";
            }

            return retuenValue;
        }
    }
}
