/*
 * Creates legal records from an Outlook e-mail, or adds the e-mail as a note to a record already
 * linked to its conversation. Each CreateNewMatter or CreateNewContract first calls
 * CreateNew.getActivities and deserializes the JSON it returns into MailItemApp4LegalData entries.
 * If no entry of the matching type exists, a form-encoded POST creates the record. The new id is
 * then written onto the e-mail through CreateNew.TagEmail, and the saved attachments may be
 * uploaded. Otherwise CreateNew.addComment posts the cleaned body and header fields as a note.
 * Server URL and flags are read from the config file on each call, and CLogger writes errors
 * through log4net.
 */
using Automation;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Abstract holder of the static helpers that the matter and contract classes call: the
    /// conversation lookup, tagging, note posting and date formatting.
    /// </summary>
    abstract class CreateNew
    {

        /// <summary>
        /// Writes a fixed line to the console and reads or changes no state.
        /// </summary>
        public void ShowResponseMessage() {
            System.Console.WriteLine("Demo Constructor");
        }

        /// <summary>
        /// Returns the activity JSON for the e-mail's conversation. It returns an empty string when
        /// the store has conversations turned off, when the e-mail has no conversation, or when no
        /// root item is a MailItem. Each root MailItem overwrites the result, so with several roots
        /// the last one's activities are returned. The e-mail's Parent is cast with "as", so the
        /// e-mail is expected to sit in a Folder.
        /// </summary>
        public static string getActivities(MailItem emailItem)
        {
            string resultOfActivities = string.Empty;
            Folder parentFolder = emailItem.Parent as Folder;
            Store store = parentFolder.Store;
            // GetConversation is called only when the store reports conversation support.
            if (store.IsConversationEnabled)
            {
                Conversation conversation = emailItem.GetConversation();
                if (conversation != null)
                {
                    SimpleItems simpleItems =
                        conversation.GetRootItems();
                    foreach (object conversationItem in simpleItems)
                    {
                        // Root items can be of other Outlook item types; only mail items are
                        // passed on.
                        if (conversationItem is MailItem)
                        {
                            MailItem conversationMailItem = conversationItem as MailItem;
                            Folder folder =
                                conversationMailItem.Parent as Folder;
                            string subjectInFolder = conversationMailItem.Subject +
                                " in folder " + folder.Name;
                            DomManipulationDotnetInterop domManipulationDotnetInterop = new DomManipulationDotnetInterop();
                            resultOfActivities = domManipulationDotnetInterop.getActivities(conversationMailItem);
                        }
                    }
                }
            }
            return resultOfActivities;
        }

        /// <summary>
        /// Serializes the record to JSON and passes it with the e-mail to
        /// DomManipulationDotnetInterop.TagEmail. The create methods call this only once a new
        /// record id is known.
        /// </summary>
        public static void TagEmail(MailItem mailItem, MailItemApp4LegalData mailItemApp4LegalData)
        {
            string jsonDataActivites = JsonConvert.SerializeObject(mailItemApp4LegalData);
            DomManipulationDotnetInterop domManipulationDotnetInterop = new DomManipulationDotnetInterop();
            domManipulationDotnetInterop.TagEmail(jsonDataActivites, mailItem);
        }

        /// <summary>
        /// Posts the e-mail as a note on an existing record. The body is cleaned and flattened, the
        /// header fields are URL-encoded into a form string with the comment first, and moduleType
        /// picks the id field and the endpoint. Only legal_matter, litigation and contract send a
        /// request; any other type builds the string and returns without posting.
        /// </summary>
        public static void addComment(MailItem mailItem, ModuleType moduleType, string moduleId)
        {
            DomManipulationDotnetInterop domManipulationDotnetInterop = new DomManipulationDotnetInterop();
            // Runs before the saves below, so files left from an earlier e-mail are cleared first.
            A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();


          // Both values are read as plain text. Attachments are saved only when the flag is
          // exactly "yes", with case counting.
          string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn .pathConfigFile, "includeEmailAttachmentInAutomatedRules", false); 
            string AttachmentsTemporaryDirectoryPath = XMLParser.ReadTextNode(ThisAddIn .pathConfigFile, "AttachmentsTemporaryDirectoryPath", false); 
            // The e-mail itself is saved on every call, whatever the attachment flag says.
            Helpers.SaveEmailAsAttachmentWeb(mailItem);
            if (includeEmailAttachmentInAutomatedRules == "yes") { 
           DomManipulationDotnetInterop.SaveEmailAttachmentInTemp(mailItem);
            }
            
            string apiUrl = string.Empty;
            string stringToSaveAsComment = string.Empty;
            string emailBodyWithGoodLines = string.Empty;

            // The cleaned body gets a trailing "<br>" before the line-break replacements below run
            // on it.
            var objCleanEmail = Helpers.RemoveUnwantedTagsNew(mailItem, true);
            var resultString = objCleanEmail + "<br>";
            if (resultString != null)
            {
                emailBodyWithGoodLines = resultString;
                Regex re = new Regex(@"<(br|BR)>");
                emailBodyWithGoodLines = HttpUtility.HtmlDecode(emailBodyWithGoodLines);
                // Replacements run left to right, so a triple CRLF is collapsed before a double
                // one. For example, "a\r\n\r\n\r\nb" becomes "a\nb", and "x<br>\r\ny" becomes
                // "x<br>y". Later patterns only match what the earlier steps left behind.
                emailBodyWithGoodLines = emailBodyWithGoodLines.Replace("\r\n\r\n\r\n", "\n").Replace("\r\n\u00A0\r\n\r\n\r\n", "\n").Replace("\r\n\r\n", "\n").Replace("\r\n \r\n\r\n\r\n", "\r\n").Replace("<br>\r\n", "<br>").Replace("\r\n<br>", "<br>").Replace("\r\n\r\n\r\n<br>", "<br>");
                // A literal "&" or "=" is spelled out as words and "?" is dropped. This runs
                // after HtmlDecode, so entities such as "&amp;" are also turned into " and ".
                emailBodyWithGoodLines = emailBodyWithGoodLines.Replace("&", " and ").Replace("=", " equal ").Replace("?", "");


            }
            emailBodyWithGoodLines = HttpUtility.HtmlDecode(emailBodyWithGoodLines);

            string responseContent = string.Empty;
            var recepientList = domManipulationDotnetInterop.GetSMTPAddressForRecipients(mailItem, OlMailRecipientType.olTo);
            // Entries are dynamic, and a null entry gives a null element. string.Join writes that
            // as an empty slot, so [a, null, b] gives "a,,b".
            var toList = new List<dynamic>(recepientList.to).Select(item => item?.emailAddress.ToString()).ToList();
            String toListString = string.Join(",", toList);

            // UrlEncode returns null or empty for null or empty input, so a blank To line is sent
            // as "Unknown"; otherwise the encoded To display string is sent.
            if (string.IsNullOrEmpty(HttpUtility.UrlEncode(mailItem.To)))
            {
                stringToSaveAsComment += "&email_to=Unknown";
            }
            else { stringToSaveAsComment += "&email_to=" + HttpUtility.UrlEncode(mailItem.To); }
            stringToSaveAsComment += "&email_from=" + HttpUtility.UrlEncode(new Helpers().GetSenderSMTPAddress(mailItem));
            stringToSaveAsComment += "&email_from_name=" + HttpUtility.UrlEncode(mailItem.SenderName);
            // reformatDate turns the culture-formatted received time into "yyyy-MM-dd HH:mm:ss".
            // The value is not URL-encoded, so its space stays literal.
            stringToSaveAsComment += "&email_date=" + reformatDate(mailItem.ReceivedTime.ToString());
            stringToSaveAsComment += "&isVisibleToCP=no";

            stringToSaveAsComment += "&email_subject=" + HttpUtility.UrlEncode(Helpers .getValidSubjectName(mailItem));
            // The comment is prepended. The final field order is comment, email_to, email_from,
            // email_from_name, email_date, isVisibleToCP, email_subject, and then the id added in
            // the switch. The body is wrapped in newlines and followed by a fixed footer line
            // before encoding.
            stringToSaveAsComment = "&comment=" + HttpUtility.UrlEncode(Environment.NewLine + emailBodyWithGoodLines + Environment.NewLine + Environment.NewLine + "Added By App4Legal for Outlook.") + stringToSaveAsComment;
            switch (moduleType)
            {
                // Both matter types share the matter-note endpoint and send the record id as
                // case_id.
                case ModuleType.legal_matter:
                case ModuleType.litigation:
                    stringToSaveAsComment = stringToSaveAsComment + "&case_id=" + moduleId;
                    // The form string is posted together with the files in the configured
                    // attachments directory.
                    responseContent = Web.sendRequestToPostFormDataAddEmailAsNote(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.NewAddNoteApi, AttachmentsTemporaryDirectoryPath, stringToSaveAsComment); 
                    break;
                case ModuleType.contract:
                    // Contracts use their own note endpoint and send the record id as contract_id.
                    stringToSaveAsComment = stringToSaveAsComment + "&contract_id=" + moduleId;
                    responseContent = Web.sendRequestToPostFormDataAddEmailAsNote(XMLParser.ReadTextNode(ThisAddIn .pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.addEmailContractNoteApi,AttachmentsTemporaryDirectoryPath, stringToSaveAsComment);

                    break;
                default: break;
            }

        }
        /// <summary>
        /// Replaces self-closing and closing br forms with CRLF, so "a&lt;br/&gt;b" becomes
        /// "a\r\nb". A plain "&lt;br&gt;" does not match.
        /// </summary>
        private static string ReplaceBRwithNewline(string txtVal)
        {
            Regex re = new Regex(@"(<br />|<br/>|</ br>|</br>)");
            return re.Replace(txtVal, "\r\n");
        }


        /// <summary>
        /// Parses with the current culture, the same one ReceivedTime.ToString used, and reformats
        /// the value; a time of 2:05 PM gives "14:05:00" as its time part. On a parse failure the
        /// input and the error message are logged, and the input is returned unchanged.
        /// </summary>
        private static string reformatDate(string dateAsString)
        {
            string recivedDate = string.Empty;
            try
            {
                recivedDate = Convert.ToDateTime(dateAsString).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Date as string : " + dateAsString);
                CLogger.WriteLog(ELogLevel.ERROR, "AddNoteToCaseWebForm.cs - String - reformatDate - Error: " + e.Message.ToString());
                return dateAsString;
            }
            return recivedDate;

        }
    }
    /// <summary>
    /// Base for matter creators. Each subclass constructor sets matterType, matterClass and
    /// mailItem, and CreateNewMatter reads all three. mailItem defaults to null in the
    /// constructors, but CreateNewMatter needs a real e-mail, because getActivities reads its
    /// parent folder.
    /// </summary>
    abstract class Matter
    {
        /// <summary>
        /// Stored on the tag through ToString, so ModuleType.litigation becomes "litigation", the
        /// same string the lookup filters on.
        /// </summary>
        public ModuleType matterType { get; set; }

        public MailItem mailItem { get; set; }
        public MatterClass matterClass { get; set; }


        public abstract void CreateNewMatter();
    }

    class CorporateMatter : Matter
    {

        public CorporateMatter(MatterClass matterObj, MailItem mailItem = null)
        {
            matterType = ModuleType.corporate;
            matterClass = matterObj;
            this.mailItem = mailItem;
          

        }
        /// <summary>
        /// With no corporate matter linked in the conversation (none linked, or only records of
        /// other types), a new corporate matter is created and the e-mail is tagged with its id.
        /// Otherwise the e-mail is added as a note to the first stored activity whose type is
        /// "corporate".
        /// </summary>
        public override void CreateNewMatter()
        {
            // An empty result means there are no linked records, so deserialization is skipped and
            // the list starts empty.
            string getActivitiesReult = CreateNew.getActivities(mailItem);
            List<MailItemApp4LegalData> mailItemApp4LegalDataList = string.IsNullOrEmpty(getActivitiesReult) ? new List<MailItemApp4LegalData>() : JsonConvert.DeserializeObject<List<MailItemApp4LegalData>>(getActivitiesReult);
            MailItemApp4LegalData linkedRecord = mailItemApp4LegalDataList.Where(item => item.type == "corporate").FirstOrDefault();
            if (linkedRecord == null) {
                // Only description and subject are URL-encoded. The ids, assignee, arrival date
                // and externalize flag are sent as they are, and priority is fixed to medium.
                string postData = "&case_type_id=" + matterClass.case_type_id + "&description="
                             + HttpUtility.UrlEncode(matterClass.description) + "&priority=medium&assignedTo="
                             + matterClass.assignedTo + "&caseArrivalDate="
                             + matterClass.caseArrivalDate + "&externalizeLawyers="
                             + matterClass.externalizeLawyers + "&subject="
                             + HttpUtility.UrlEncode(matterClass.subject) + "&provider_group_id="
                             + matterClass.provider_group_id;
                // The request goes to the legal-matter endpoint, but the tag below records the
                // type as "corporate" through matterType.
                string apiResult = Web.sendRequestToPostData (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/add_legal_matter", postData);
                // JObject.Parse needs the response body to be a JSON object. Any other body throws
                // here, before anything is shown or tagged.
                var json = JObject.Parse(apiResult);
                JToken error = json["error"];
                // The API reports "error" either as a string, where an empty value means success
                // and the success message is shown, or as an object of field errors, which is
                // shown as raw JSON. The tagging below runs only when a case_id came back.
                if (error.Type == JTokenType.String)
                {
                    if (!string.IsNullOrEmpty((string)json["error"]) && !string.IsNullOrWhiteSpace((string)json["error"]))
                        MessageBox.Show((string)json["error"]);
                    else
                        MessageBox.Show((string)json["success"]?["msg"]);

                }
                else if (error.Type == JTokenType.Object)
                {
                    MessageBox.Show(error.ToString());
                }


                // Each tag gets a new GUID, and both date and modifiedOn take the current local
                // time.
                string guidAsString = Guid.NewGuid().ToString();
                MailItemApp4LegalData mailItemApp4LegalData = new MailItemApp4LegalData()
                {
                    guid = guidAsString,
                    date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    id = (string)json["success"]?["data"]?["case_id"],
                    type = matterType.ToString(),
                    subject = matterClass.subject,
                    priority = "medium",
                    modifiedOn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    description = matterClass.description
                };
                // Stops after the message when the response has no success.data.case_id, so a
                // failed create leaves the e-mail untagged and uploads nothing.
                if (mailItemApp4LegalData.id == null) return;

                CreateNew.TagEmail(mailItem, mailItemApp4LegalData);

                string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false); 
              

                if (includeEmailAttachmentInAutomatedRules == "yes")
                {
                    A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
                    DomManipulationDotnetInterop.SaveEmailAttachmentInTemp(mailItem);
                    // The directory is emptied before the attachments are saved, so the file list
                    // holds this e-mail's files only.
                    string[] files = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                    string AttachmentsTemporaryDirectoryPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
                    // Files from the configured attachments directory are posted with the new id
                    // sent as legal_case_id.
                    Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.caseAttachmentAdd, AttachmentsTemporaryDirectoryPath, "legal_case_id=" + mailItemApp4LegalData.id);
                }

            }
            else {
                // addComment posts matter notes for ModuleType.legal_matter; the tag keeps the
                // type "corporate" looked up above.
                CreateNew.addComment(mailItem, ModuleType.legal_matter, linkedRecord.id);
            }




        }
    }
    class LitigationMatter : Matter
    {
        

        public LitigationMatter (MatterClass matterObj,MailItem mailItem=null)
        {

            matterType = ModuleType.litigation;

           matterClass = matterObj;
            this.mailItem = mailItem;
           

        }
        /// <summary>
        /// Follows the same flow as the corporate version with litigation throughout. The lookup
        /// filters on "litigation", the create goes to the litigation endpoint, and an existing
        /// link gets a note through addComment with ModuleType.litigation.
        /// </summary>
        public override void CreateNewMatter()
        {
            string getActivitiesReult = CreateNew.getActivities(mailItem);
            List<MailItemApp4LegalData> mailItemApp4LegalDataList = string.IsNullOrEmpty(getActivitiesReult) ? new List<MailItemApp4LegalData>() : JsonConvert.DeserializeObject<List<MailItemApp4LegalData>>(getActivitiesReult);
            MailItemApp4LegalData linkedRecord = mailItemApp4LegalDataList.Where(item => item.type == "litigation").FirstOrDefault();
            if (linkedRecord == null)
            {
                string postData = "case_type_id=" + matterClass.case_type_id + "&description="
                             + HttpUtility.UrlEncode(matterClass.description) + "&priority=medium&assignedTo="
                             + matterClass.assignedTo + "&caseArrivalDate="
                             + matterClass.caseArrivalDate + "&externalizeLawyers="
                             + matterClass.externalizeLawyers + "&subject="
                             + HttpUtility.UrlEncode(matterClass.subject) + "&provider_group_id="
                             + matterClass.provider_group_id;
                // The response uses the same error and success shape as the other create calls,
                // and it is handled the same way below.
                var apiResult = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/add_litigation", postData);
                var json = JObject.Parse(apiResult);
                JToken error = json["error"];
                if (error.Type == JTokenType.String)
                {
                    if (!string.IsNullOrEmpty((string)json["error"]) && !string.IsNullOrWhiteSpace((string)json["error"]))
                        MessageBox.Show((string)json["error"]);
                    else
                        MessageBox.Show((string)json["success"]?["msg"]);

                }
                else if (error.Type == JTokenType.Object)
                {
                    MessageBox.Show(error.ToString());
                }
                string guidAsString = Guid.NewGuid().ToString();
                MailItemApp4LegalData mailItemApp4LegalData = new MailItemApp4LegalData()
                {
                    guid = guidAsString,
                    date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    id = (string)json["success"]?["data"]?["case_id"],
                    type = matterType.ToString(),
                    subject = matterClass.subject,
                    priority = "medium",
                    modifiedOn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    description = matterClass.description
                };
                // Without a case_id in the response, the e-mail is not tagged and no attachments
                // are sent.
                if (mailItemApp4LegalData.id == null) return;

                CreateNew.TagEmail(mailItem, mailItemApp4LegalData);
                string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
                if (includeEmailAttachmentInAutomatedRules == "yes")
                {
                    A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
                    DomManipulationDotnetInterop.SaveEmailAttachmentInTemp(mailItem);
             string[] files = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                    string AttachmentsTemporaryDirectoryPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
                    // Same upload call as for corporate matters, keyed by legal_case_id.
                    Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + App4Legal_API_Reference.caseAttachmentAdd, AttachmentsTemporaryDirectoryPath, "legal_case_id=" + mailItemApp4LegalData.id);
                }

            }
            else {
                CreateNew.addComment(mailItem, ModuleType.litigation, linkedRecord.id);

            }
        }

    }
    /// <summary>
    /// Base for contract creators. The subclass constructor fills newContract and mailItem, which
    /// CreateNewContract reads. mailItem must be set before the call, because getActivities needs
    /// its parent folder.
    /// </summary>
    abstract class Contract {

        public ContractClass newContract { get; set; }

        public MailItem mailItem { get; set; }


        public abstract void CreateNewContract();

    }

    class NewContract : Contract
    {


        public NewContract(ContractClass contractObj,MailItem mailItem =null)
        {


            this.newContract = contractObj;
            this.mailItem = mailItem;
        }

       
     

           
        /// <summary>
        /// Creates a contract when the conversation has no linked contract, tags the e-mail, and
        /// can upload the saved attachments against the new contract id. If a contract is already
        /// linked, it adds the e-mail as a note to the first stored "contract" activity.
        /// </summary>
        public  override void CreateNewContract()
        {
            string getActivitiesReult = CreateNew.getActivities(mailItem);
            List<MailItemApp4LegalData> mailItemApp4LegalDataList = string.IsNullOrEmpty(getActivitiesReult) ? new List<MailItemApp4LegalData>() : JsonConvert.DeserializeObject<List<MailItemApp4LegalData>>(getActivitiesReult);
            MailItemApp4LegalData linkedRecord = mailItemApp4LegalDataList.Where(item => item.type == "contract" ).FirstOrDefault();
            if (linkedRecord == null)
            {
                // requester is a JSON object. When it is null, requester_id is sent empty;
                // otherwise its "id" value is read as a string.
                String requester_id = newContract.requester == null ? "" : (string)newContract.requester["id"];
                // Every new contract gets workflow_id 1, status_id 1, status Active and priority
                // medium. Only name and description are URL-encoded; type, team and assignee ids
                // are sent as they are.
                String postDataAddNewContract = "name=" + HttpUtility.UrlEncode(newContract.name) + "&description=" +
                    HttpUtility.UrlEncode(newContract.description) + "&priority=medium&type_id=" + newContract.type_id +
                    "&requester_id=" + requester_id + "&workflow_id=1" +
                    "&status_id=1&status=Active&assigned_team_id=" + newContract.assigned_team_id +
                    "&assignee_id=" + newContract.assignee_id;
                String apiResult = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contracts/add", postDataAddNewContract);
                var json = JObject.Parse(apiResult);
                JToken error = json["error"];
                if (error.Type == JTokenType.String)
                {
                    if (!string.IsNullOrEmpty((string)json["error"]) && !string.IsNullOrWhiteSpace((string)json["error"]))
                        MessageBox.Show((string)json["error"]);
                    else
                        MessageBox.Show((string)json["success"]?["msg"]);

                }
                else if (error.Type == JTokenType.Object)
                {
                    MessageBox.Show(error.ToString());
                }

                // The ?. chain yields null when success, data or contract_id is missing. In that
                // case nothing is tagged or uploaded.
                string contractId = (string)json?["success"]?["data"]?["contract_id"];
                if (contractId == null) return;
                string guidAsString = Guid.NewGuid().ToString();
                // The type is the literal "contract", the same string the lookup above filters on,
                // so a second run on this conversation adds a note instead.
                MailItemApp4LegalData mailItemApp4LegalData = new MailItemApp4LegalData()
                {
                    guid = guidAsString,
                    date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    id = contractId,
                    type = "contract",
                    subject = newContract.name,
                    priority = "medium",
                    modifiedOn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    description = newContract.description
                };

                CreateNew.TagEmail(mailItem, mailItemApp4LegalData);


                string includeEmailAttachmentInAutomatedRules = XMLParser.ReadTextNode(ThisAddIn .pathConfigFile, "includeEmailAttachmentInAutomatedRules", false);
                if (includeEmailAttachmentInAutomatedRules == "yes")
                {
                    A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
                 DomManipulationDotnetInterop.SaveEmailAttachmentInTemp(mailItem);
             string[] files = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory);
                    string AttachmentsTemporaryDirectoryPath = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "AttachmentsTemporaryDirectoryPath", false);
                    // The upload is tied to the new contract only through module_record_id.
                    string postDataAttachmentUplaodForNewC= "module_record_id=" + contractId ;
                  string responceOfPostCall= Web.sentRequestToPostFormDataANDMultipleFiles(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/documents/contract_upload_file", AttachmentsTemporaryDirectoryPath, postDataAttachmentUplaodForNewC);
                }

            }
            else
            {
                // The note is posted through addComment with ModuleType.contract, so the id goes
                // out as contract_id on the contract-note endpoint.
                CreateNew.addComment(mailItem, ModuleType.contract, linkedRecord.id);
            }
        }


    }
    /// <summary>
    /// Static wrapper over one log4net logger that is shared by every caller.
    /// </summary>
    class CLogger
    {
        private static readonly log4net.ILog logger;

        /// <summary>
        /// Runs once, before the first WriteLog. It turns the assembly CodeBase URI into a local
        /// path and looks for log.config beside it. If no such file exists, no configuration is
        /// applied here.
        /// </summary>
        static CLogger()
        {
            logger = log4net.LogManager.GetLogger(typeof(CLogger));

            string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(new Uri(codeBase).LocalPath);


            System.IO.FileInfo[] fiArr = fileInfo.Directory.GetFiles("log.config");
            if (fiArr.Length > 0)
            {
                log4net.Config.XmlConfigurator.Configure(fiArr[0]);
            }
        }


        /// <summary>
        /// Maps each of the five checked levels to the log4net method of the same name. Any other
        /// level writes nothing.
        /// </summary>
        public static void WriteLog(ELogLevel logLevel, String log)
        {
            if (logLevel.Equals(ELogLevel.DEBUG))
            {
                logger.Debug(log);

            }
            else if (logLevel.Equals(ELogLevel.ERROR))
            {
                logger.Error(log);
            }
            else if (logLevel.Equals(ELogLevel.FATAL))
            {
                logger.Fatal(log);
            }
            else if (logLevel.Equals(ELogLevel.INFO))
            {
                logger.Info(log);
            }
            else if (logLevel.Equals(ELogLevel.WARN))
            {
                logger.Warn(log);
            }


        }
    }

}
