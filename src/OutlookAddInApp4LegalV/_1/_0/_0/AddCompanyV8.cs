/*
 * Shows an add-company page inside a WebBrowser and posts the entered company to the server. On
 * load, a wait window runs a worker that fetches the form's option lists from the configured
 * server and stops early on connection or permission failures. Otherwise it flattens the lists
 * into a JSON string, writes the embedded HTML page to disk and navigates to it. The page calls
 * back through the COM-visible ScriptManager to read that JSON, translations, the URL and the API
 * key, to drag the window, and to save. Saving builds a form body into a field and starts a second
 * worker, which posts it and, depending on the reply, shows a warning, opens an account chooser,
 * opens a fresh form or shows a success message.
 */
using App4legal.Model.Classes;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json;
using Cybeno;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ComVisible(true)]  
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class AddCompanyV8 : Form
    {
        #region JsonData

        /// <summary>
        /// Each form's own lists, rebuilt on its load, so that the page of one open AddCompanyV8
        /// never reads another's.
        /// </summary>
        private string LoadJsonData = string.Empty;
        private static List<IdName> nationality = new List<IdName>();
        private static List<IdName> dataSourceShareWith1 = new List<IdName>();
        private static List<IdName> dataSourceSharecompanies = new List<IdName>();
        #endregion
        /// <summary>
        /// Companyid is optional and is only stored. When it is not null, DocumentCompleted passes
        /// it to Helpers.ShowPopUPMsg with "company". The save worker opens a new form this way,
        /// with the id of the company just created, when the user chose to save and add another.
        /// </summary>
        public AddCompanyV8(string Companyid = null)
        {
            InitializeComponent();
            CompanyID = Companyid;
        }

        private void AddCompanyV8_Load(object sender, EventArgs e)
        {
            // When ThisAddIn.newResourcesFolderExists is false, the web resource directory is
            // updated first, before the worker writes the page file under
            // ThisAddIn.WebResourcePath.
            if (!ThisAddIn.newResourcesFolderExists)
            {
                Helpers.UpdateWebResourceDirectory();
            }
            Helpers.checkLicenceRequest(true);
            // The page's window.external resolves to this object, so it must be set before the
            // worker navigates; otherwise the page's first calls to MethodScriptGetJsonData and
            // the others would find no host.
            this.webBrowser1.ObjectForScripting = new ScriptManager(this);
            // The worker fills jsondata and then LoadJsonData, and only then navigates. The page
            // therefore reads a finished JSON string unless the form was closed on an error path.
            var waitWindow = Cybeno.WaitWindow.Show(WorkerMethodGetCompanyData, "Please wait.....");
        }

        #region WorkerMethods
        /// <summary>
        /// Raw text of the add-company GET response. Only the load worker sets it, and Fill_Data
        /// reads it.
        /// </summary>
        private string jsondata = string.Empty;
        /// <summary>
        /// Set once by the constructor and only read in DocumentCompleted.
        /// </summary>
        private string CompanyID = null;

        /// <summary>
        /// Each failure path calls e.Window.Cancel and then closes the form and opens its message
        /// window inside Invoke, since forms must be touched on the UI thread. The order is: GET,
        /// connection check, permission check, Fill_Data, then page write and navigation.
        /// </summary>
        private void WorkerMethodGetCompanyData(object sender, WaitWindowEventArgs e)
        {
            try
            {
                 // The path is appended to the configured App4LegalURL with no separator, so the
                 // configured base must end with a slash. The same endpoint receives the POST in
                 // WorkerMethodSaveCompanyData.
                 jsondata = Web.sendRequestToGETtData(
                    XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) +
                    "modules/api/companies/add/");
                // Connection failures are recognised by these two messages appearing in the
                // returned text. Any other failure text goes on to the permission check and then
                // Fill_Data.
                if (jsondata.Contains("The remote name could not be resolved") || jsondata.Contains("Unable to connect to the remote server"))
                {
                    e.Window.Cancel();
                    // The form closes before the connection error form opens. Setting TopMost to
                    // true and then to false brings the new window to the front without leaving it
                    // pinned above other windows. The same pair is used for each window opened
                    // below.
                    this.Invoke(new Action(() =>
                    {
                        Close();

                        ConnErrorForm oform4legal = new ConnErrorForm();
                        oform4legal.Show();
                        oform4legal.TopMost = true;
                        oform4legal.TopMost = false;
                    }));
                    return;
                }
                string errorMsg = string.Empty;
                // userHavePermission fills errorMsg through ref, and that text is what the warning
                // window shows when the call returns false.
                if (!Helpers.userHavePermission(jsondata,ref errorMsg))
                {
                    e.Window.Cancel(); 
                    this.Invoke(new Action(() =>
                    {
                        Close();

                        OTAMessageBoxWebForm oform4legal = new OTAMessageBoxWebForm(errorMsg, MessageTypeEnum.warning);

                        oform4legal.Show();
                        oform4legal.TopMost = true;
                        oform4legal.TopMost = false;
                    }));
                    
                    return;
                }
                // Fill_Data may close the form itself when the server reports an error. The
                // IsDisposed check before navigation relies on this.
                Fill_Data();                
            }
            catch (Exception GetCompanyDatae)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodGetCompanyData - Error:" + GetCompanyDatae.Message.ToString());
                // The page is not shown with empty or partial lists: the form closes and the error
                // is shown, as on the error paths above.
                e.Window.Cancel();
                this.Invoke(new Action(() =>
                {
                    Close();
                    new OTAMessageBoxWebForm(GetCompanyDatae.Message, MessageTypeEnum.error).Show();
                }));
                return;
            }

            // The page is stored as an embedded resource and written to disk on every load,
            // overwriting any earlier copy, because the browser is navigated to a file path rather
            // than given the markup.
            string content = Properties.Resources.AddCompanyV8;
            System.IO.File.WriteAllText(ThisAddIn.WebResourcePath + "\\forms\\Companyv8.html", content);
            // The worker runs off the UI thread, so the browser is navigated through Invoke, and
            // not at all once the server error path of Fill_Data has closed the form.
            if (!IsDisposed) this.Invoke(new Action(() => webBrowser1.Navigate(ThisAddIn.WebResourcePath + "\\forms\\Companyv8.html")));
        }


        /// <summary>
        /// Runs once the page has loaded and ScriptManager is already attached. It disables save
        /// while ThisAddIn.BlockUserAction is set, wires the cancel button, shows the pop-up for a
        /// given company id, writes the translated labels and links each clear icon to its select.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (ThisAddIn.BlockUserAction)
            {
                // edit-issue-submit is the same element that initializelb labels "save". If the id
                // is missing, nothing is disabled.
                HtmlElement cmdSave = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (cmdSave != null) { cmdSave.Enabled = false; }
            }

            HtmlElement cmdcancelview = webBrowser1.Document.GetElementById("edit-issue-Cancel");
            if (cmdcancelview != null)
            {
                // A click on the page's cancel button closes this form directly; the page does not
                // go through ScriptManager for this.
                cmdcancelview.AttachEventHandler("onclick", delegate (object se, EventArgs ar)
                    {
                        Close();
                    });
            }
            // Only forms opened with an id, as after save-and-add-another, show this pop-up.
            if (CompanyID != null) Helpers.ShowPopUPMsg(webBrowser1, "company", CompanyID);
            initializelb();

            // Each call pairs a clear icon id with the select it empties. The ids follow the
            // pattern clear_X for select X.
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyLegalType", "CompanyLegalType");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_CompanyContainer", "CompanyContainer");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Nationality", "Nationality");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Country", "Country");
            Helpers.ClearAUIIconClick(webBrowser1, "Clearselect2", "clear_Currency", "Currency");
        }

        /// <summary>
        /// Builds one JSON object for the page. "result" holds the legal types, followed by
        /// optional Companies, Countries, Currencies, companyCategories and companySubCategories
        /// arrays of {id, text}. For example, legal types {1:"LLC", 2:""} and Countries
        /// {"C1":"Alpha"} give {"result":[{ "id": "1", "text": "LLC" }],"Countries":[{ "id": "C1",
        /// "text": "Alpha" }]}, with item 2 dropped for its empty name.
        /// </summary>
        private void Fill_Data()
        {
            LoadJsonData = "{\"result\":[";
            JavaScriptSerializer CompanyDataVariablesJsonSerializer = new JavaScriptSerializer();

            // The response is read twice. First it is read only for its error field, which must be
            // an empty string for the lists to be parsed; any other value goes to the else branch
            // as the message shown.
            errors ErrorsResponseInfo = CompanyDataVariablesJsonSerializer.Deserialize<errors>(jsondata);
            string err = ErrorsResponseInfo.error.ToString();
            if (err.Equals(""))
            {
                string response = Web.serializeJson(jsondata);
                CompanySuccess CompanyInfoVariablesData = CompanyDataVariablesJsonSerializer.Deserialize<CompanySuccess>(response);

                if (CompanyInfoVariablesData.data.Company_Legal_Types != null)
                {
                    foreach (var item in CompanyInfoVariablesData.data.Company_Legal_Types)
                    {
                        // Entries with a null or empty name are skipped. The name is escaped, as it
                        // is pasted between quotes, where a quote or backslash would end the string
                        // or start a JSON escape.
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                }
                // Each item ends with a comma, so the last one is trimmed before the list is
                // closed. An empty or missing list stays "[", which becomes "[]".
                LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                // Each list is followed by a comma in case another list comes next. The comma left
                // after the last one is removed at the end.
                LoadJsonData += "],";

                // Unlike "result", which is always written, a null list here adds no key at all
                // rather than an empty array.
                if (CompanyInfoVariablesData.data.Companies != null)
                {
                    LoadJsonData += "\"Companies\":[";
                    foreach (var item in CompanyInfoVariablesData.data.Companies)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                    // TrimEnd only removes commas at the very end. When every entry was skipped,
                    // the text ends in "[" and closes as an empty array.
                    LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                    LoadJsonData += "],";
                }

                if (CompanyInfoVariablesData.data.Countries != null)
                {
                    LoadJsonData += "\"Countries\":[";
                    foreach (var item in CompanyInfoVariablesData.data.Countries)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                    LoadJsonData += "],";
                }

                if (CompanyInfoVariablesData.data.Currencies != null)
                {
                    LoadJsonData += "\"Currencies\":[";
                    foreach (var item in CompanyInfoVariablesData.data.Currencies)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                    LoadJsonData += "],";
                }

                if (CompanyInfoVariablesData.data.company_categories != null)
                {
                    LoadJsonData += "\"companyCategories\":[";
                    foreach (var item in CompanyInfoVariablesData.data.company_categories)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                    LoadJsonData += "],";
                }

                if (CompanyInfoVariablesData.data.company_sub_categories != null)
                {
                    LoadJsonData += "\"companySubCategories\":[";
                    foreach (var item in CompanyInfoVariablesData.data.company_sub_categories)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                            LoadJsonData += "{ \"id\": \"" + item.Key + "\", \"text\": \"" + HttpUtility.JavaScriptStringEncode(item.Value) + "\" },";
                    }
                    LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
                    LoadJsonData += "],";
                }

                // Removes the comma after the last list written so that the closing brace follows
                // "]" directly.
                LoadJsonData = LoadJsonData.TrimEnd(new Char[] { ',' });
            }
            else
            {
                // The error is shown with ShowDialog inside Invoke. The worker thread stays
                // blocked until the user dismisses it, then resumes, still closes the JSON and
                // writes the page, but skips navigation because the form is disposed.
                this.Invoke(new Action(() =>
                {
                    Close();

                    OTAMessageBoxWebForm oform4legal = new OTAMessageBoxWebForm(err, MessageTypeEnum.error);
                    oform4legal.ShowDialog();
                }));
            }
            // Runs on both branches, so LoadJsonData always ends with a closing brace.
            LoadJsonData += "}";
        }

        /// <summary>
        /// The page script calls these public methods through window.external. Each call either
        /// forwards to the owning form, held in mForm, or reads and writes shared add-in state.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private AddCompanyV8 mForm;

            /// <summary>
            /// Stores the key in the XML file and in ThisAddIn.userKey. SaveData posts nothing
            /// while that key is empty, and MethodScriptGetApi returns it.
            /// </summary>
            public void MethodScriptSetNewApiKey(string newApiKey)
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", newApiKey);
                ThisAddIn.userKey = newApiKey;
            }

            public string MethodScriptGetTranslationByLabel(string label)
            {
                return Helpers.getTranslationByLabel(label);
            }

            /// <summary>
            /// Passes the owning form to Helpers.logOutFromCurrentUser.
            /// </summary>
            public void MethodScriptUnAutorizedUser()
            {
                Helpers.logOutFromCurrentUser(mForm);
            }

            public ScriptManager(AddCompanyV8 form)
            {
                mForm = form;
            }

            /// <summary>
            /// Lets the page translate the labels of address blocks it adds itself; see
            /// additionalAddressTranslation for the accepted names.
            /// </summary>
            public string additionalAddressTranslation(string label)
            {
                return mForm.additionalAddressTranslation(label);
            }

            public string MethodScriptGetUrl()
            {
                // Returns the same base URL the workers use, read fresh from the config file on
                // each call.
                return XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
            }

            public string MethodScriptGetClearIconSource()
            {
                return Helpers.clearIconSource();
            }


            /// <summary>
            /// Returns the key currently held in memory, which MethodScriptSetNewApiKey may have
            /// replaced.
            /// </summary>
            public string MethodScriptGetApi()
            {
                return ThisAddIn.userKey;
            }

            /// <summary>
            /// Returns what Fill_Data built for this form. Before its load it is an empty string.
            /// </summary>
            public string MethodScriptGetJsonData()
            {
                return mForm.LoadJsonData;
            }

            /// <summary>
            /// Lets a script start a window drag as if the title bar had been pressed; see
            /// MoveWindow.
            /// </summary>
            public void MethodScriptMoveWindow()
            {
                mForm.MoveWindow();
            }

            /// <summary>
            /// The page passes values by position, so their order must match SaveData exactly.
            /// CreateAnother defaults to null, which SaveData treats as not asking for another
            /// form.
            /// </summary>
            public void MethodScriptSaveData(string NameHtml, string ShortNameHtml, string selectCategory, string selectSubCategory, string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml, string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml, string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml , string CreateAnother=null)
            {
                mForm.SaveData(NameHtml, ShortNameHtml, selectCategory, selectSubCategory, CompanyLegalTypeHtml, CompanyContainerHtml, NationalityHtml, AddressHtml, CompanyLawyerHtml, CapitalHtml, CurrencyHtml, ReferenceHtml, ObjectHtml, CommercialRegReleaseHtml, CommercialRegNbHtml, cbPrivateHtml, SharedWithResultsHtml, CommentsHtml, CreateAnother);
            }
            public void AnotherMethod(string message)
            {
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Updated only when a save has a non-empty category, so an empty category on a later save
        /// keeps the earlier value. The save worker hands it to AddAccount.
        /// </summary>
        string selectCategoryGlobal = string.Empty;
        /// <summary>
        /// Overwritten on every save. The save worker opens a new AddCompanyV8 when it is not
        /// empty.
        /// </summary>
        string  CreateAnotherGlobal = string.Empty;

        /// <summary>
        /// Builds the POST body as key=value pairs joined with ampersands and stores it in
        /// dataToPost for the save worker. Most fields are checked only for null, so an empty
        /// string still sends its key with no value. Category and sub-category are skipped when
        /// empty, and comments when blank. For example, name "Acme", category "3", private "false"
        /// and all other values null give
        /// "name=Acme&amp;category=Internal&amp;status=Active&amp;company_category_id=3".
        /// </summary>
        public void SaveData(string NameHtml, string ShortNameHtml, string selectCategory, string selectSubCategory, string CompanyLegalTypeHtml, string CompanyContainerHtml, string NationalityHtml, string AddressHtml, string CompanyLawyerHtml, string CapitalHtml, string CurrencyHtml, string ReferenceHtml, string ObjectHtml, string CommercialRegReleaseHtml, string CommercialRegNbHtml, string cbPrivateHtml, string SharedWithResultsHtml, string CommentsHtml, string CreateAnother)
        {
            CreateAnotherGlobal = CreateAnother;
            #region Getting Data
           string title = String.Empty;
            if (NameHtml != null) title = "name=" + NameHtml; 
            string shortName = String.Empty;
            if (ShortNameHtml != null) shortName = "&shortName=" + ShortNameHtml;
            string category = String.Empty;
            if (!string.IsNullOrEmpty(selectCategory))  
            {
                category = "&company_category_id=" + selectCategory;
                selectCategoryGlobal = selectCategory;
            }
            // The parameter is reused to hold its own fragment. When it is null or empty it keeps
            // that value, which adds nothing when concatenated below.
            if (!string.IsNullOrEmpty(selectSubCategory)) selectSubCategory = "&company_sub_category_id=" + selectSubCategory; 
            string companyLegalType = String.Empty;
            if (CompanyLegalTypeHtml != null) companyLegalType = "&company_legal_type_id=" + CompanyLegalTypeHtml;
            string companyContainer = String.Empty;
            if (CompanyContainerHtml != null) companyContainer = "&company_id=" + CompanyContainerHtml;
            string additionalAddresses = String.Empty;
            string nationality = String.Empty;
            if (NationalityHtml != null) nationality = "&nationality_id=" + NationalityHtml;

            string capital = String.Empty;  
            if (CapitalHtml != null) capital = "&capital=" + CapitalHtml;
            string currency = String.Empty;
            if (CurrencyHtml != null) currency = "&capitalCurrency=" + CurrencyHtml;
            string reference = String.Empty;
            if (ReferenceHtml != null) reference = "&internalReference=" + ReferenceHtml;
            string object_company = String.Empty;
            if (ObjectHtml != null) object_company = "&object=" + ObjectHtml;
            string crReleasedOn = String.Empty;
            if (CommercialRegReleaseHtml != null) crReleasedOn = "&crReleasedOn=" + CommercialRegReleaseHtml;
            string registrationNb = String.Empty;
            if (CommercialRegNbHtml != null) registrationNb = "&registrationNb=" + CommercialRegNbHtml;
            string comments = String.Empty;
            if(!string.IsNullOrWhiteSpace(CommentsHtml))comments= "&comments=" + CommentsHtml;
            #endregion

            try
            {
                // With an empty user key, nothing is posted and the method returns without any
                // message.
                if (!ThisAddIn.userKey.Equals(""))
                {
                    string shareWith = string.Empty;
                    string users = string.Empty; 
                    // cbPrivateHtml must not be null; a null value throws here and is only logged
                    // by the catch below.
                    if (cbPrivateHtml.ToLower() == "true")
                    {
                        // Sharing is sent only for a private company with a non-empty list;
                        // private with no users sends neither key. For example, "5,9" gives users
                        // "&Company_Users=&Company_Users[0]=5&Company_Users[1]=9" and shareWith
                        // "&private=yes".
                        if (!string.IsNullOrEmpty(SharedWithResultsHtml))
                        {
                            shareWith = "&private=yes";
                            users = "&Company_Users=";
                            for (int i = 0; i < SharedWithResultsHtml.Split(',').Length; i++)
                            {
                                users = users + "&Company_Users[" + i + "]=" + SharedWithResultsHtml.Split(',')[i];
                            }
                        }
                    }

                    // AddressHtml is added unchanged with no key of its own, so any keys and
                    // ampersands it needs come from the page. The body must be in dataToPost
                    // before the worker starts, since the worker reads only this field.
                    dataToPost = title + shortName + "&category=Internal&status=Active" + companyContainer + reference + category + selectSubCategory + nationality
        + companyLegalType + object_company + AddressHtml + capital + currency + crReleasedOn + registrationNb + comments+ users + shareWith;

                    var waitWindow = WaitWindow.Show(WorkerMethodSaveCompanyData, "Please wait.....");
                }
            }
            catch (Exception error)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - SaveData - Error: " + error.Message.ToString());
            }
        }
        string dataToPost = string.Empty;
        /// <summary>
        /// Posts dataToPost and handles the reply on the UI thread. A non-blank error shows a
        /// warning and leaves the form open. A non-blank success closes it and opens the next
        /// window. A reply with neither key changes nothing. A reply that cannot be parsed shows
        /// the raw text as an error.
        /// </summary>
        private void WorkerMethodSaveCompanyData(object sender, WaitWindowEventArgs e)
        {
            string Json = Web.sendRequestToPostData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/companies/add/", dataToPost);
            try
            {
                // Missing keys read as null through the dynamic indexer, which is why both checks
                // below test for null first.
                dynamic jsonresult = JsonConvert.DeserializeObject<dynamic>(Json);
                var getJsonError = jsonresult["error"];
                var successOperation = jsonresult["success"];

                this.Invoke(new Action(() =>
                {
                    if (getJsonError != null)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(getJsonError)))
                        {
                            // Braces are removed and double quotes turned into spaces, so a JSON
                            // object of field messages reads as plain "field : message" text in
                            // the warning.
                            string jsonErrorStr = Convert.ToString(getJsonError).Replace("{", "").Replace("}", "").Replace('"', ' ');
                            OTAMessageBoxWebForm oform4legal = new OTAMessageBoxWebForm(jsonErrorStr, MessageTypeEnum.warning);
                            oform4legal.ShowDialog();
                            oform4legal.TopMost = true;
                            oform4legal.TopMost = false;
                            // Returning here keeps the add form open with its entries, so the user
                            // can correct them and save again.
                            return;
                        }
                    }
                    if (successOperation != null)
                    {
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(successOperation)))
                            {
                                JavaScriptSerializer CompanyDataVariablesJsonSerializer = new JavaScriptSerializer();
                                string response = Web.serializeJson(Json);
                                // The success reply is parsed a second time into
                                // CompanyResponseSuccess to reach money_accounts and company_id.
                                CompanyResponseSuccess CompanyInfoVariablesData = CompanyDataVariablesJsonSerializer.Deserialize<CompanyResponseSuccess>(response);

                                if (CompanyInfoVariablesData.data.money_accounts != null)
                                {
                                    // When accounts are returned, AddAccount takes over with the
                                    // raw reply, the last non-empty category and "company".
                                    // Neither the create-another form nor the success message is
                                    // shown on this path.
                                    if (CompanyInfoVariablesData.data.money_accounts.Count > 0)
                                    {
                                        Close();

                                        var oform4legalChoseAccount = new AddAccount(Json, selectCategoryGlobal, "company");
                                        oform4legalChoseAccount.Show();
                                        oform4legalChoseAccount.TopMost = true;
                                        oform4legalChoseAccount.TopMost = false;
                                        return;
                                    }
                                }

                                Close();
                                if (!string.IsNullOrEmpty(CreateAnotherGlobal))
                                {
                                    // The new form receives the id of the company just created and
                                    // shows it through ShowPopUPMsg once its page loads.
                                    var oform4legalCompany = new AddCompanyV8(CompanyInfoVariablesData.data.company_id);
                                    oform4legalCompany.Show();
                                    oform4legalCompany.TopMost = true;
                                    oform4legalCompany.TopMost = false;
                                }
                                else
                                {
                                    // The language is read from the config file at this point, so
                                    // the message follows the language selected at save time.
                                    Language languageOBJ = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

                                    var oform4legal = new OTAMessageBoxWebForm(
                                                    languageOBJ.@get("Alert_New_Company_added_successfully"),
                                                    MessageTypeEnum.success, FormNameEnum.company, CompanyInfoVariablesData.data.company_id, null);

                                    oform4legal.Show();
                                    oform4legal.TopMost = true;
                                    oform4legal.TopMost = false;
                                }

                            }
                        }
                        catch (Exception error)
                        {
                            // Failures after a successful save are only logged; by then the form
                            // may already be closed.
                            CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData  try catch 1 - Error: " + error.Message.ToString());
                        }
                    }
                }));
            }
            catch (Exception JsonParsingError)
            {
                // Also reached when an exception escapes the Invoke block above, because Invoke
                // rethrows on the worker thread whatever the UI-thread code throws. The raw reply
                // is shown as the message and logged with the stack trace.
                this.Invoke(new Action(() =>
                {
                    OTAMessageBoxWebForm oform4legal = new OTAMessageBoxWebForm(Json.ToString(), MessageTypeEnum.error);
                    oform4legal.ShowDialog();
                    oform4legal.TopMost = true;
                    oform4legal.TopMost = false;
                }));
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData - Error: " + JsonParsingError.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData -StackTrace: " + JsonParsingError.StackTrace.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - WorkerMethodSaveCompanyData - - Json: " + Json.ToString());
            }

        }

        /// <summary>
        /// Called on every DocumentCompleted, so each page load is relabelled in the language named
        /// in the config file. An element whose id is missing is skipped. An exception stops the
        /// remaining labels and is only logged.
        /// </summary>
        public void initializelb()
        {
            try
            {
                Language languageOBJ = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
                HtmlElement cmdWindowHeaderTitle = webBrowser1.Document.GetElementById("HeaderTitle");
                if (cmdWindowHeaderTitle != null) cmdWindowHeaderTitle.InnerText = languageOBJ.@get("add_company");
                HtmlElement cmdlblshortname = webBrowser1.Document.GetElementById("lblshortname");
                if (cmdlblshortname != null) cmdlblshortname.InnerText = languageOBJ.@get("short_name");
                HtmlElement cmdlblname = webBrowser1.Document.GetElementById("lblname");
                if (cmdlblname != null) cmdlblname.InnerText = languageOBJ.@get("name");
                HtmlElement cmdlblCompanyLegalType = webBrowser1.Document.GetElementById("lblCompanyLegalType");
                if (cmdlblCompanyLegalType != null) cmdlblCompanyLegalType.InnerText = languageOBJ.@get("company_legal_type");
                HtmlElement cmdlblCompanyContainer = webBrowser1.Document.GetElementById("lblCompanyContainer");
                if (cmdlblCompanyContainer != null) cmdlblCompanyContainer.InnerText = languageOBJ.@get("lblCompanyGroup");
                HtmlElement cmdlblmore = webBrowser1.Document.GetElementById("lblmore");
                if (cmdlblmore != null) cmdlblmore.InnerText = languageOBJ.@get("more");
                HtmlElement cmdlblNationality = webBrowser1.Document.GetElementById("lblNationality");
                if (cmdlblNationality != null) cmdlblNationality.InnerText = languageOBJ.@get("nationality");
                HtmlElement cmdlblAddress1 = webBrowser1.Document.GetElementById("lblAddress1");
                if (cmdlblAddress1 != null) cmdlblAddress1.InnerText = languageOBJ.@get("address1");
                HtmlElement cmdlblAddress2 = webBrowser1.Document.GetElementById("lblAddress2");
                if (cmdlblAddress2 != null) cmdlblAddress2.InnerText = languageOBJ.@get("address2");
                HtmlElement cmdlblAddress = webBrowser1.Document.GetElementById("lblAddress");
                if (cmdlblAddress != null) cmdlblAddress.InnerText = languageOBJ.@get("Address");
                HtmlElement cmdlblCity = webBrowser1.Document.GetElementById("lblCity");
                if (cmdlblCity != null) cmdlblCity.InnerText = languageOBJ.@get("city");
                HtmlElement cmdlblState = webBrowser1.Document.GetElementById("lblState");
                if (cmdlblState != null) cmdlblState.InnerText = languageOBJ.@get("state");
                HtmlElement cmdlblCountry = webBrowser1.Document.GetElementById("lblCountry");
                if (cmdlblCountry != null) cmdlblCountry.InnerText = languageOBJ.@get("country");
                HtmlElement cmdlblZip = webBrowser1.Document.GetElementById("lblZip");
                if (cmdlblZip != null) cmdlblZip.InnerText = languageOBJ.@get("zip");
                HtmlElement cmdlblWebsite = webBrowser1.Document.GetElementById("lblWebsite");
                if (cmdlblWebsite != null) cmdlblWebsite.InnerText = languageOBJ.@get("website");
                HtmlElement cmdlblPhone = webBrowser1.Document.GetElementById("lblPhone");
                if (cmdlblPhone != null) cmdlblPhone.InnerText = languageOBJ.@get("phone");
                HtmlElement cmdlblFax = webBrowser1.Document.GetElementById("lblFax");
                if (cmdlblFax != null) cmdlblFax.InnerText = languageOBJ.@get("fax");
                HtmlElement cmdlblCapital = webBrowser1.Document.GetElementById("lblCapital");
                if (cmdlblCapital != null) cmdlblCapital.InnerText = languageOBJ.@get("capital");
                HtmlElement cmdlblCurrency= webBrowser1.Document.GetElementById("lblCurrency");
                if (cmdlblCurrency != null) cmdlblCurrency.InnerText = languageOBJ.@get("currency");
                HtmlElement cmdlblReference = webBrowser1.Document.GetElementById("lblReference");
                if (cmdlblReference != null) cmdlblReference.InnerText = languageOBJ.@get("labelInternalReference");
                HtmlElement cmdhintReference = webBrowser1.Document.GetElementById("hintInternalReference");
                if (cmdhintReference != null) cmdhintReference.InnerText = languageOBJ.@get("hintInternalReference");

                HtmlElement cmdlblMobile = webBrowser1.Document.GetElementById("lblMobile");
                if (cmdlblMobile != null) cmdlblMobile.InnerText = languageOBJ.@get("mobile");
                HtmlElement cmdlblEmail = webBrowser1.Document.GetElementById("lblEmail");
                if (cmdlblEmail != null) cmdlblEmail.InnerText = languageOBJ.@get("email");
                HtmlElement cmdlblObject = webBrowser1.Document.GetElementById("lblObject");
                if (cmdlblObject != null) cmdlblObject.InnerText = languageOBJ.@get("labelActivity");
                HtmlElement cmdlblRegistrationDate = webBrowser1.Document.GetElementById("lblRegistrationDate");
                if (cmdlblRegistrationDate != null) cmdlblRegistrationDate.InnerText = languageOBJ.@get("labelCrReleasedOn");
                HtmlElement cmdlblRegistrationNb = webBrowser1.Document.GetElementById("lblRegistrationNb");
                if (cmdlblRegistrationNb != null) cmdlblRegistrationNb.InnerText = languageOBJ.@get("labelcrNumber");
                HtmlElement cmdlblcbPrivate = webBrowser1.Document.GetElementById("lblcbPrivate");
                if (cmdlblcbPrivate != null) cmdlblcbPrivate.InnerText = languageOBJ.@get("Private");
                HtmlElement cmdlblSharedWith = webBrowser1.Document.GetElementById("lblSharedWith");
                if (cmdlblSharedWith != null) cmdlblSharedWith.InnerText = languageOBJ.@get("shared_with");
                HtmlElement cmdlblComments = webBrowser1.Document.GetElementById("lblComments");
                if (cmdlblComments != null) cmdlblComments.InnerText = languageOBJ.@get("comments");

                HtmlElement cmdmodSave = webBrowser1.Document.GetElementById("edit-issue-submit");
                if (cmdmodSave != null) cmdmodSave.InnerText = languageOBJ.@get("save");
                HtmlElement cmdmodCancel = webBrowser1.Document.GetElementById("edit-issue-Cancel");
                if (cmdmodCancel != null) cmdmodCancel.InnerText = languageOBJ.@get("cancel");
                HtmlElement cmdlblStartTypingToSelectPossibleMatches = webBrowser1.Document.GetElementById("lblStartTypingToSelectPossibleMatches");
                if (cmdlblStartTypingToSelectPossibleMatches != null) cmdlblStartTypingToSelectPossibleMatches.InnerText = languageOBJ.@get("lblStartTypingToSelectPossibleMatches");
                HtmlElement cmdlblStartTypingToSelectFromPossibleMatchesOrUseMatterId = webBrowser1.Document.GetElementById("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");
                if (cmdlblStartTypingToSelectFromPossibleMatchesOrUseMatterId != null) cmdlblStartTypingToSelectFromPossibleMatchesOrUseMatterId.InnerText = languageOBJ.@get("lblStartTypingToSelectFromPossibleMatchesOrUseMatterId");
                HtmlElement cmdlblUserSemicolonsSeparatorToAddMultiEmails = webBrowser1.Document.GetElementById("lblUserSemicolonsSeparatorToAddMultiEmails");
                if (cmdlblUserSemicolonsSeparatorToAddMultiEmails != null) cmdlblUserSemicolonsSeparatorToAddMultiEmails.InnerText = languageOBJ.@get("lblUserSemicolonsSeparatorToAddMultiEmails");

                HtmlElement cmdbtnSaveAnother = webBrowser1.Document.GetElementById("btnSaveAnother");
                if (cmdbtnSaveAnother != null) cmdbtnSaveAnother.InnerText = languageOBJ.@get("btnSaveAnother");
                HtmlElement cmdbtnAddAnotherAddress = webBrowser1.Document.GetElementById("btnAddAnotherAddress");
                if (cmdbtnAddAnotherAddress != null) cmdbtnAddAnotherAddress.InnerText = languageOBJ.@get("btnAddAnotherAddress");
                HtmlElement cmdlblCategory = webBrowser1.Document.GetElementById("labelCategory");
                if (cmdlblCategory != null) cmdlblCategory.InnerText = languageOBJ.@get("labelCategory");
                HtmlElement cmdlblSubCategory = webBrowser1.Document.GetElementById("labelSubCategory");
                if (cmdlblSubCategory != null) cmdlblSubCategory.InnerText = languageOBJ.@get("labelSubCategory");

                try
                {
                    if (webBrowser1.Document != null)
                    {
                        // Sets the hint text of the select-statType autocomplete through a page
                        // function. It has its own try, so a script failure is logged only after
                        // all labels are set.
                        var result = webBrowser1.Document.InvokeScript("setAutoCompleteHint", new object[] { "select-statType", languageOBJ.@get("start_typing"), null });
                    }

                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Company v 8.0 - setAutoCompleteHint - Error:  " + ex.Message.ToString());
                    CLogger.WriteLog(ELogLevel.ERROR, "Add Company v 8.0 - setAutoCompleteHint - StackTrace:  " + ex.StackTrace.ToString());
                }
            }
            catch (Exception error)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "AddCompanyV8.cs - initializelb - Error: " + error.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Browser shortcuts are turned off for F5 so that the key cannot reload the page. Any
        /// other key turns them back on, since the designer starts with them off.
        /// </summary>
        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                webBrowser1.WebBrowserShortcutsEnabled = false;
            }
            else
            {
                webBrowser1.WebBrowserShortcutsEnabled = true;
            }
        }

        #region MovingForm
        /// <summary>
        /// Win32 values. Sending a non-client left-button-down at the caption hit-test makes
        /// Windows run its usual title-bar drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Mouse capture is released first so Windows can run its own drag loop; the message then
        /// starts the move. Any exception is ignored, so a failed drag does nothing.
        /// </summary>
        private void MoveWindow()
        {
            try
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Maps the fixed label names used by the page's added address blocks to translation keys.
        /// Several keys differ from the label, as City to city, remove to btnRemove and smallEmail
        /// to the multi-email hint. Any other label, such as "Notes", comes back unchanged. The
        /// language is read from the config file on each call.
        /// </summary>
        public string additionalAddressTranslation(string label)
        {
            Language languageOBJ = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            switch (label)
            {
                case "Address":
                    return languageOBJ.@get("Address");
                case "City":
                    return languageOBJ.@get("city");
                case "State":
                    return languageOBJ.@get("state");
                case "Zip":
                    return languageOBJ.@get("zip");
                case "Country":
                    return languageOBJ.@get("country");
                case "Phone":
                    return languageOBJ.@get("phone");
                case "Fax":
                    return languageOBJ.@get("fax");
                case "Mobile":
                    return languageOBJ.@get("mobile");
                case "Email":
                    return languageOBJ.@get("email");
                case "Website":
                    return languageOBJ.@get("website");
                case "remove":
                    return languageOBJ.@get("btnRemove");
                case "smallEmail":
                     return languageOBJ.@get("lblUserSemicolonsSeparatorToAddMultiEmails");
                default:
                    return label;
            }
        }
    }
}
