/*
 * Links Outlook's current selection to a hosted web form and to an HTTP call that posts each
 * chosen email as a case note. GetSelectedEmails collects the mail items. drawMailItemInScreen
 * renders one checked checkbox per item into the page, using the item's EntryID as the element id.
 * The other methods read those checkboxes back to decide which items to save to temporary
 * directories, post, retag or mark with a user property. The EntryID is the only link between an
 * Outlook item and its checkbox, so drawing must happen before any method reads checkbox state.
 * Most failures are logged and swallowed rather than thrown.
 */
using App4legal.Model.Classes;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Web.Script.Serialization;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace A4O_MailItem_Class
{
    /// <summary>
    /// Holds no state of its own; every method receives the selection list and, where needed, the
    /// WebBrowser hosting the form, and reads shared paths from the config file or ThisAddIn.
    /// </summary>
    public class MailItemHelper
    {
        /// <summary>
        /// Returns a new list on every call and never returns null; a selection with no mail items
        /// yields an empty list.
        /// </summary>
        public static List<MailItem> GetSelectedEmails()
        {
            List<MailItem> MailItemsSelected = new List<MailItem>();           
            //----------------- Get selected emails
            Type outlookType;
            // The type is resolved from a fixed CLSID and instantiated through Activator, and the
            // resulting COM object is cast to the Outlook interop Application.
            outlookType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
            Application outlookApp = (Application)Activator.CreateInstance(outlookType);
            Explorer e = outlookApp.ActiveExplorer();
            Selection s = e.Selection;

            //----------------- Get only Mail items -----------------------
            foreach (object Item in s)
            {
                // The as-cast yields null for any selected object that is not a MailItem, so such
                // items are dropped without an exception.
                MailItem mailItem = Item as MailItem;
                if (mailItem != null)
                {
                    MailItemsSelected.Add(mailItem);
                }
            }
            return MailItemsSelected;
        }

        //------------- Save/Choose selected MailItems For Upload and AddAsNote
        public static void SaveSelectedMailItems(WebBrowser webbrowser,List<MailItem> MailItemsSelected)
        {
            // Handles an item only if its checkbox exists and is checked: the email is saved as an
            // attachment, and its attachments and inline images are added to the temp directory
            // only when the page's include-attachments checkbox is also checked. A null list does
            // nothing. Any exception ends the loop at the catch, so items after the failing one
            // are not saved.
            try
            {
                if (MailItemsSelected != null)
                {
                    foreach (MailItem mailItem in MailItemsSelected)
                    {
                        string currentMailItemCheckboxID = mailItem.EntryID;
                        if (webbrowser.Document.GetElementById(currentMailItemCheckboxID) != null)
                        {
                            // The attribute value is lower-cased and compared with "true", so that
                            // exact text is the only value treated as checked.
                            var checkboxAttribute = webbrowser.Document.GetElementById(currentMailItemCheckboxID).GetAttribute("checked").ToString().ToLower();
                            if (checkboxAttribute == "true")
                            {
                                Helpers.SaveEmailAsAttachmentWeb(mailItem);
                                if (webbrowser.Document.GetElementById("include-emails-attachment-chkbox").GetAttribute("checked").ToString().ToLower() == "true")
                                {
                                    Helpers.AddEmailAttachToTempDir(mailItem);
                                    Helpers.AddInlineImageToTempDir(mailItem);

                                }
                                
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  SaveSelectedMailItems - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  SaveSelectedMailItems - Error: " + ex.StackTrace.ToString());
            }
        }

        //------------- Save/Choose selected MailItem For Upload and AddAsNote
        /// <param name="emailName">the name string contains subject</param>
        public static void SaveSelectedMailItem(WebBrowser webbrowser, List<MailItem> MailItemsSelected, string emailName)
        {
            // Does the same work as SaveSelectedMailItems, limited to checked items whose
            // getValidFileName result equals emailName. Two selected items with the same file
            // name, such as two mails with the same subject, are therefore both saved by one call.
            try
            {
                foreach (MailItem mailItem in MailItemsSelected)
                {
                    string currentMailItemCheckboxID = mailItem.EntryID;
                    if (webbrowser.Document.GetElementById(currentMailItemCheckboxID) != null)
                    {
                        var checkboxAttribute = webbrowser.Document.GetElementById(currentMailItemCheckboxID).GetAttribute("checked").ToString().ToLower();
                        if (checkboxAttribute == "true")
                        {
                            string mailItemName = Helpers.getValidFileName(mailItem);

                            // The match is by computed file name, not by EntryID. It only finds
                            // the intended item because the caller builds emailName with the same
                            // getValidFileName call.
                            if (mailItemName == emailName)
                            {
                                Helpers.SaveEmailAsAttachmentWeb(mailItem);
                                if (webbrowser.Document.GetElementById("include-emails-attachment-chkbox").GetAttribute("checked").ToString().ToLower() == "true")
                                {
                                    Helpers.AddEmailAttachToTempDir(mailItem);
                                    Helpers.AddInlineImageToTempDir(mailItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  SaveSelectedMailItems - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  SaveSelectedMailItems - Error: " + ex.StackTrace.ToString());
            }
        }

        //------------- Delete files in the attachments temporary directory
        public static void DeleteFilesInTempDirectory()
        {
            try
            {
                // The directory comes from the AttachmentsTemporaryDirectoryPath node of the
                // config file. Directory.GetFiles without a search option lists only top-level
                // files, so subdirectories and their contents are left alone. A missing directory
                // or a failed delete lands in the catch and stops the remaining deletions.
                string[] filePaths = Directory.GetFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false));
                if (filePaths.Length != 0)
                {
                    for (int i = 0; i < filePaths.Length; i++)
                    {
                        File.Delete(filePaths[i]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  DeleteFilesInTempDirectory - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  DeleteFilesInTempDirectory - Error: " + ex.StackTrace.ToString());
            }
        }

        //------------- Delete files in the selected emails temporary directory
        public static void DeleteSelectedEmailInTempDirectory()
        {
            try
            {
                // Works like DeleteFilesInTempDirectory, but on the directory held in
                // ThisAddIn.selectedEmailsTempPath instead of the config path.
                string[] filePaths = Directory.GetFiles(ThisAddIn.selectedEmailsTempPath);
                if (filePaths.Length != 0)
                {
                    for (int i = 0; i < filePaths.Length; i++)
                    {
                        File.Delete(filePaths[i]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  DeleteFilesInTempDirectory - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Mail Item Helper Class -  DeleteFilesInTempDirectory - Error: " + ex.StackTrace.ToString());
            }
        }

        //--------------------- draw MailItem In Screen
        public static void drawMailItemInScreen(List<MailItem> MailItemsSelected, WebBrowser webbrowser)
        {
            // Does nothing for a null list. Otherwise it shows the include-attachments container
            // and appends one checkbox row per item to "selected-emails". Rows are only appended,
            // never cleared, so calling it twice creates duplicate ids, and GetElementById then
            // finds only the first.
            if (MailItemsSelected != null)
            {
                // show div container
                HtmlElement currentElementDiv = webbrowser.Document.GetElementById("include-emails-attachments-container");
                if (currentElementDiv != null)
                    currentElementDiv.Style = "display:block;";

                //---------
                var selectedEmailsContainer = webbrowser.Document.GetElementById("selected-emails");
                if (selectedEmailsContainer != null)
                {                    
                    for (int i = 0; i < MailItemsSelected.Count; i++)
                    {
                        string currentMailItemId = MailItemsSelected[i].EntryID;

                        string currentMailItemName = Helpers.getValidFileName(MailItemsSelected[i]);
                        // The EntryID is attribute-encoded and the display name HTML-encoded
                        // before being spliced into markup, so quotes or angle brackets in them
                        // come out as entities rather than as tags or attribute boundaries.
                        string encodedMailItemId = HttpUtility.HtmlAttributeEncode(currentMailItemId);
                        // Each checkbox starts checked, so every drawn item counts as selected
                        // until the user unticks it. The label's for attribute points at the same
                        // EntryID, so clicking the name toggles the box.
                        string innerHTMLContent = "<input type=\"checkbox\" checked class=\"custom-control-input\" id=\"" + encodedMailItemId + "\">" + "<label class=\"custom-control-label\" for=\"" + encodedMailItemId + "\">" + HttpUtility.HtmlEncode(currentMailItemName) + "</label>";

                        var childElement = webbrowser.Document.CreateElement("div");
                        childElement.SetAttribute("className", "custom-control custom-checkbox");
                        childElement.InnerHtml = innerHTMLContent;

                        selectedEmailsContainer.AppendChild(childElement);
                    }
                    
                }
                
            }
        }

        //-------------------- Add Selected MailItem
        public static Tuple<bool, List<requestResponseObj>> addMailItemSelected(List<MailItem> MailItemsSelected, string CustomerPortal, string note, string CaseSubject, List<VA> externalAttachment, WebBrowser webbrowser)
        {
            // Handles each selected item in turn and collects one result per checked item;
            // unchecked items add no entry. noteAdded in the returned tuple becomes true once any
            // single post succeeds, even if others fail.
            List<requestResponseObj> requestResponse = new List<requestResponseObj>();

            bool noteAdded = false;
            string response = string.Empty;

            string emailName = string.Empty;
            bool externalAttachmentSent = false;
            try
            {                
                Language _Language = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                if (MailItemsSelected != null)
                {
                    for (int i = 0; i < MailItemsSelected.Count; i++)
                    {
                        emailName = string.Empty;
                        // emailName is the raw Subject and serves only to label result entries.
                        // Saving and matching use getValidFileName instead.
                        emailName = MailItemsSelected[i].Subject;

                        Helpers _helper = new Helpers();
                        string emailInformation = string.Empty;
                        string BodyContent = getEmailBodyContent(MailItemsSelected[i]);

                        // A null or empty To line URL-encodes to nothing, so the server receives
                        // email_to=Unknown in that case.
                        emailInformation += string.IsNullOrEmpty(HttpUtility.UrlEncode(MailItemsSelected[i].To)) ? ("&email_to=Unknown") : ("&email_to=" + HttpUtility.UrlEncode(MailItemsSelected[i].To));
                        emailInformation += "&email_from=" + HttpUtility.UrlEncode(_helper.GetSenderSMTPAddress(MailItemsSelected[i]));
                        emailInformation += "&email_from_name=" + HttpUtility.UrlEncode(MailItemsSelected[i].SenderName);
                        // ReceivedTime is turned into text with the current culture and re-parsed
                        // by reformatDate into "yyyy-MM-dd HH:mm:ss", with the hour on a 24-hour
                        // clock; for example, 2 PM becomes 14.
                        emailInformation += "&email_date=" + reformatDate(MailItemsSelected[i].ReceivedTime.ToString());
                        emailInformation += "&email_subject=" + HttpUtility.UrlEncode(Helpers.getValidSubjectName(MailItemsSelected[i]));


                        // The comment is the note, the flattened body and a fixed closing line,
                        // separated by newlines and URL-encoded together. CustomerPortal is
                        // inserted unencoded between comment and case_id, so the caller passes it
                        // already encoded and starting with its own &.
                        string AddNoteparameters = ("&comment=" + HttpUtility.UrlEncode(Environment.NewLine + note + Environment.NewLine + BodyContent + Environment.NewLine + "Added By JalreTec for Outlook.") + CustomerPortal + "&case_id=" + HttpUtility.UrlEncode(CaseSubject) + emailInformation);
                        // This directory's contents are what the post below uploads, so it must
                        // hold exactly this item's files when the request is sent.
                        string pathSaveAttachemnt = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);

                       
                        //-----------
                        bool isCurentMailItemCheckboxChecked = false;
                        // Control.Invoke runs the DOM and file work on the browser's thread and
                        // blocks until it finishes, so isCurentMailItemCheckboxChecked is final
                        // before the post decision. Emptying the temp directory first keeps the
                        // previous item's files out of this upload. With items A unchecked, B
                        // checked and C checked, A and B both save the external attachments, but
                        // only B is posted; C's directory then holds C's files alone.
                        webbrowser.Invoke(new System.Action(() =>
                        {
                            // delete files in temp directory
                            DeleteFilesInTempDirectory();

                            // save external attachment in temp directory, until a checked mail sends it
                            if(!externalAttachmentSent)
                            {
                                Helpers.SaveExternalAttachmentsWeb(externalAttachment);

                            }


                            //---------- Save/Choose MailItems
                            string mailItemName = Helpers.getValidFileName(MailItemsSelected[i]);
                            // The whole list is passed with this item's file name, so any other
                            // item sharing that name is written into the same upload.
                            SaveSelectedMailItem(webbrowser, MailItemsSelected, mailItemName);

                            //--------- check selected emails or not
                            string currentMailItemCheckboxID = MailItemsSelected[i].EntryID;
                            if (webbrowser.Document.GetElementById(currentMailItemCheckboxID) != null)
                            {
                                var checkboxAttribute = webbrowser.Document.GetElementById(currentMailItemCheckboxID).GetAttribute("checked").ToString().ToLower();
                                if (checkboxAttribute == "true")
                                {
                                    // The flag is set from the checkbox state alone, before the
                                    // post is attempted, so later items skip the external
                                    // attachments whatever this post's outcome.
                                    isCurentMailItemCheckboxChecked = true;
                                    externalAttachmentSent = true;
                                }
                            }
                        }));

                         
                        //--------- add
                        try
                        {
                            if (isCurentMailItemCheckboxChecked)
                            {
                                // The endpoint is the base URL from the config node App4LegalURL
                                // joined with NewAddNoteApi. The files in pathSaveAttachemnt go
                                // with the form parameters built above.
                                response = Web.sendRequestToPostFormDataAddEmailAsNote(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.NewAddNoteApi, pathSaveAttachemnt, AddNoteparameters);

                                JavaScriptSerializer serializer = new JavaScriptSerializer();

                                ///////// check error
                                errorSave errorsave = serializer.Deserialize<errorSave>(response);
                                if (errorsave.error.ToString().Length == 0)
                                {
                                    noteAdded = true;
                                    requestResponse.Add(new requestResponseObj
                                    {
                                        status = true,
                                        message = _Language.get("Alert_Case_Note_added_successfully"),
                                        emailName = emailName
                                    });
                                }
                                else
                                {
                                    string errorMessage = null;
                                    // access denied
                                    // this if statement to check if user does not have access to add note
                                    try
                                    {
                                        // An "access denied" error is recorded with the server's
                                        // own text, and continue moves to the next item, skipping
                                        // field parsing. If this check throws, the empty catch
                                        // lets control fall through to field parsing.
                                        if (errorsave.error.ToString().ToLower().Contains("access denied"))
                                        {
                                            requestResponse.Add(new requestResponseObj
                                            {
                                                status = false,
                                                message = errorsave.error.ToString(),
                                                emailName = emailName
                                            });
                                            continue;
                                        }
                                    }
                                    catch (System.Exception) { }

                                    //----------- Add Note to Case

                                    try
                                    {
                                        // Each property of the error object is wrapped in braces
                                        // to form a one-property JSON object and deserialized into
                                        // a dictionary. An array value adds one indented line per
                                        // element, and any other value adds a single line. For
                                        // example, {"title":["required","too long"]} appends a
                                        // "-required" line and a "-too long" line. errorMessage
                                        // keeps growing across fields, so each log line repeats
                                        // the earlier messages.
                                        dynamic JsonData = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(response);
                                        // If error is not a JSON object, for example a plain
                                        // string, this cast throws. The catch below logs it and
                                        // errorMessage stays null, so the failure entry has a null
                                        // message.
                                        JObject jsonError = (JObject)JsonData["error"];

                                        int j = 0;
                                        foreach (JToken x in jsonError.Children())
                                        {
                                            string errorJson = "{" + x.ToString() + "}";

                                            Dictionary<string, dynamic> errorFields = serializer.Deserialize<Dictionary<string, dynamic>>(errorJson);

                                            foreach (var item in errorFields)
                                            {
                                                j = j + 1;
                                                if (item.Value is ArrayList)
                                                {
                                                    for (int k = 0; k < item.Value.Count; k++)
                                                    {
                                                        errorMessage += Environment.NewLine + "            -" + item.Value[k];
                                                    }
                                                }
                                                else
                                                {
                                                    errorMessage += Environment.NewLine + "            -" + item.Value;
                                                }

                                                CLogger.WriteLog(ELogLevel.ERROR, "Add Note to Matter - Error: " + item.Key.ToString() + " : " + errorMessage);
                                            }

                                        }
                                        CLogger.WriteLog(ELogLevel.INFO, "data.status doesn't have a value - Upload To JalreTec (AddNoteToCase Form) ");
                                    }
                                    catch (System.Exception ex)
                                    {
                                        CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - Parsing reponse error Object");
                                        CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - Parsing reponse error Object- Error:" + ex.Message.ToString());
                                        CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - Parsing reponse error Object- StackTrace:" + ex.StackTrace.ToString());
                                    }

                                    // Every non-access-denied failure adds exactly one entry,
                                    // holding whatever text was gathered above.
                                    requestResponse.Add(new requestResponseObj
                                    {
                                        status = false,
                                        message = errorMessage,
                                        emailName = emailName
                                    });
                                }
                            }
                            else
                            {
                                //currentMailItemCheckboxID : checkbox is not checked
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Anything thrown while posting or checking the response for this item
                            // ends up here. The loop then moves on, and the message is whatever
                            // text response currently holds.
                            requestResponse.Add(new requestResponseObj
                            {
                                status = false,
                                message = response.ToString(),
                                emailName = emailName
                            });

                            CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - api Exception -Error: " + ex.Message.ToString());
                            CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - api Exception - StackTrace: " + ex.StackTrace.ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception outside the per-item try, such as during Language setup or the
                // Invoke call, ends processing of all remaining items and adds one entry labelled
                // with the last emailName set.
                requestResponse.Add(new requestResponseObj
                {
                    status = false,
                    message = ex.Message.ToString(),
                    emailName = emailName
                });
                CLogger.WriteLog(ELogLevel.ERROR, "addMailItemSelected - Error: " + ex.Message.ToString());
            }



            return Tuple.Create(noteAdded, requestResponse);

        }

        //--------------------- change Date format
        public static string reformatDate(string dateAsString)
        {
            try
            {
                // Convert.ToDateTime parses with the current culture. Unparseable input is logged
                // and returned unchanged, so callers may receive text in its original format.
                return Convert.ToDateTime(dateAsString).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Date as string : " + dateAsString);
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Error: " + e.Message.ToString());
                return dateAsString;
            }
        }
        //--------------------- change Date format to reactJS
        public static string reformatDateReact(string dateAsString)
        {
            string reactDateFormat, d;
            DateTime now = DateTime.Now;
            reactDateFormat = now.ToString("yyyy-MM-ddTHH:mm:ssK");

            now = DateTime.Now;
            now = now.ToUniversalTime();
            d = now.ToString("yyyy-MM-ddTHH:mm:ssK");

            string date = string.Empty;

            try
            {
                // Convert.ToDateTime gives an Unspecified kind for text without an offset, and the
                // K specifier then writes no offset. Text carrying an offset is converted to local
                // time, and K writes the local offset.
                DateTime dateExtracted = Convert.ToDateTime(dateAsString);
                reactDateFormat = dateExtracted.ToString("yyyy-MM-ddTHH:mm:ssK");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Date as string : " + dateAsString);
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Error: " + e.Message.ToString());
                // Unparseable input is logged and returned unchanged, as in reformatDate.
                return dateAsString;
            }
            return reactDateFormat;
        }

        //--------------------- tag emails
        public static void tagSelectedMailItems(List<MailItem> MailItemsSelected, WebBrowser webbrowser)
        {
            // Changes only checked items, and only when the "selected-emails" container exists, so
            // nothing is tagged if the list was never drawn. An exception stops the loop and
            // leaves the remaining items unchanged.
            try
            {
                if (MailItemsSelected != null)
                {
                    var selectedEmailsContainer = webbrowser.Document.GetElementById("selected-emails");
                    if (selectedEmailsContainer != null)
                    {
                        for (int i = 0; i < MailItemsSelected.Count; i++)
                        {
                            string currentMailItemCheckboxID = MailItemsSelected[i].EntryID;
                            if (webbrowser.Document.GetElementById(currentMailItemCheckboxID) != null)
                            {
                                var checkboxAttribute = webbrowser.Document.GetElementById(currentMailItemCheckboxID).GetAttribute("checked").ToString().ToLower();
                                if (checkboxAttribute == "true")
                                {
                                    MailItem mailItem = MailItemsSelected[i];
                                    // Setting MessageClass only changes the in-memory item; Save
                                    // writes the new class to the Outlook store.
                                    mailItem.MessageClass = "IPM.Note.OTA";
                                    mailItem.Save();
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "tagSelectedMailItems - StackTrace -  ERROR: " + ex.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "tagSelectedMailItems - Message - ERROR: " + ex.Message.ToString());

            }
        }

        //--------------------- tag emails
        public static void AddUserPropertyForSelectedEmails(List<MailItem> MailItemsSelected, string url, WebBrowser webbrowser)
        {
            // Uses the same gating as tagSelectedMailItems: non-null list, existing container and
            // a checked checkbox. For each such item it passes the property name "OTACases" and
            // the given url to Helpers.AddUserProperty.
            try
            {
                if (MailItemsSelected != null)
                {
                    var selectedEmailsContainer = webbrowser.Document.GetElementById("selected-emails");
                    if (selectedEmailsContainer != null)
                    {
                        for (int i = 0; i < MailItemsSelected.Count; i++)
                        {
                            string currentMailItemCheckboxID = MailItemsSelected[i].EntryID;
                            if (webbrowser.Document.GetElementById(currentMailItemCheckboxID) != null)
                            {
                                var checkboxAttribute = webbrowser.Document.GetElementById(currentMailItemCheckboxID).GetAttribute("checked").ToString().ToLower();
                                if (checkboxAttribute == "true")
                                {
                                    // The message is added to the OTACases property
                                    Helpers.AddUserProperty(MailItemsSelected[i], "OTACases", url);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddUserPropertyForSelectedEmails - StackTrace -  ERROR: " + ex.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "AddUserPropertyForSelectedEmails - Message - ERROR: " + ex.Message.ToString());

            }
        }


        //--------------------- Get email BodyContent
        public static string getEmailBodyContent(MailItem mailItem)
        {
            // Returns an empty string when the item's plain Body is null or whitespace, or when
            // the first stage throws before stringBody is assigned. Otherwise it returns a
            // single-line, decoded text built from HTML-labelled header fields and the cleaned
            // body.
            CLogger.WriteLog(ELogLevel.INFO, "getEmailBodyContent - Start"); //---- debug line
            string stringBody = string.Empty;
            string BodyContent = string.Empty;
            try
            {
                Helpers _helper = new Helpers();

                //------ from and to
                string stringFrom = string.Empty;

                //------ date
                string stringReceivedTime = string.Empty;

                //------ subject
                string stringSubject = string.Empty;

                // Only the plain Body is tested here, though the text itself comes from
                // RemoveUnwantedTags, so a mail whose plain body is blank adds no content to the
                // note.
                if (mailItem.Body != null && !mailItem.Body.Trim().Equals(""))
                {
                    // ---------------------- Get email body info as HTML ------------------------- // 
                    stringFrom = "<strong>From:</strong>  " + _helper.GetSenderSMTPAddress(mailItem) + "<br>" + "<strong>To:</strong>  " + mailItem.To + "<br>"; // From, To

                    // CC
                    if (mailItem.CC != null)
                    {
                        // CC is added only when the property is non-null, so its row is left out
                        // when there is none.
                        stringFrom = stringFrom + "<strong>CC</strong>: " + mailItem.CC + "<br>";
                    }

                    stringReceivedTime = "<strong>Received on:</strong> " + mailItem.ReceivedTime.ToString() + "<br>";   // Date

                    stringSubject = "<strong>E-mail Subject:</strong> " + mailItem.Subject + "<br>"; // Subject
                    
                    var mailBody = Helpers.RemoveUnwantedTags(mailItem, true) + "<br>"; // email body

                    // The parts are joined in this order: sender and recipients, subject, body,
                    // then the received time last.
                    stringBody = stringFrom + stringSubject + mailBody + stringReceivedTime;
                }
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "getEmailBodyContent - Read email body content - Error: " + ex.Message.ToString());
            }

            try
            {
                if (!string.IsNullOrEmpty(stringBody))
                {
                    BodyContent = stringBody;

                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("<(br|BR)>");

                    // Entities are decoded before the character replacements, so an encoded
                    // ampersand also ends up as " and ".
                    BodyContent = System.Web.HttpUtility.HtmlDecode(BodyContent);

                    // CR is removed and LF becomes a space, which turns the text into one line;
                    // CRLF pairs become a single space.
                    BodyContent = BodyContent.Replace("\r", "").Replace("\n", " ");

                    // Outlook may tread url as base64 string, we need to purify it from some char which may cause problem while sending form
                    BodyContent = BodyContent.Replace("&", " and ").Replace("=", " equal ").Replace("?", "");
                }

            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "getEmailBodyContent - Decode mail body content - Error: " + ex.Message.ToString());
            }

            // Any failure in the flattening step is only logged; the body assigned before it is
            // still returned.
            return BodyContent;
        }
    }
}
