/*
 * Supplies the Outlook ribbon and context-menu callbacks. Office gets the ribbon XML from
 * GetCustomUI, then calls the public methods here for images, labels, tooltips, enabled state and
 * clicks. Click handlers check ThisAddIn.Stat and ThisAddIn.isReactSupported, then either open a
 * page in one shared task pane through navigateToTaskPane or open a separate form, falling back to
 * the setup form or login page when signed out. Email actions read the explorer selection, capped
 * at ten items in several handlers, or the mail in an open inspector. Static fields hold the base
 * URL, the current task pane and the last chosen mail, and Ribbon_Load must run before getClicked
 * or Logout_click touch the stored ribbon.
 */
using App4legal.Model.Classes;
using A4O_MailItem_Class;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.CodeDom;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Inspector = Microsoft.Office.Interop.Outlook.Inspector;
namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Office reaches IRibbonExtensibility and the callbacks named in the ribbon XML through COM,
    /// so the class has to be visible to COM for GetCustomUI and every callback below to be found
    /// at run time.
    /// </summary>
    [ComVisible(true)]
    public class ManagementRibbon : IRibbonExtensibility
    {
        /// <summary>
        /// Holds the handle that Office passes to Ribbon_Load and is null until then. getClicked
        /// and Logout_click call Invalidate on it, so they rely on Office having loaded the ribbon
        /// first; an earlier call ends in their catch blocks and is only logged.
        /// </summary>
        public IRibbonUI ribbon;
        /// <summary>
        /// Instance helper used only by updatesClick to read the remote version; every other
        /// Helpers call in this class goes through static members.
        /// </summary>
        private readonly Helpers helpers;
        /// <summary>
        /// Base web address shared by every instance and every static method here. The constructor
        /// fills it once, and each browser-link handler reads it again from the config file just
        /// before use, so an address changed in the setup form takes effect on the next click
        /// without reloading the ribbon.
        /// </summary>
        private static string pathApp4Legal = string.Empty;

        public ManagementRibbon()
        {
            // Created once per ribbon object; updatesClick is its only user.
            helpers = new Helpers();
            // The value is read from ThisAddIn.pathConfigFile, so that path must already be set
            // when Office builds this ribbon object.
            pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
        }

        /// <summary>
        /// Handles context-menu clicks and branches on control.Tag, not control.Id as GetAction
        /// does. Signed in, it opens the React task pane with an "email=text" query, or the older
        /// form with IsContextMenu set to true. Signed out, the first three tags always open the
        /// setup form, while the others open the pane's "login" page when React is supported. Tags
        /// not listed fall through to default and do nothing.
        /// </summary>
        public void GetContextMenuAction(IRibbonControl control)
        {
            switch (control.Tag)
            {
                // Logs the selected email as a note: the "note" page when React is supported, else
                // AddCaseNoteWebver with the context-menu flag.
                case "upload":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            // The page string, query included, is handed unchanged to
                            // navigateToTaskPane, which appends whatever
                            // DomManipulationDotnetInterop.GetParams returns for it.
                            navigateToTaskPane("note?email=text");
                        }
                        else
                        {
                            // The true argument reaches the note form as IsContextMenu, so it can
                            // tell a right-click apart from a ribbon click.
                            AddCaseNoteWebver(true);
                        }

                    }
                    else
                    {
                        // Signed out on this tag, the setup form opens even when React is
                        // supported, unlike the later tags that offer the pane's login page.
                        SetupWebForm setupWebForm = new SetupWebForm();
                        setupWebForm.Show();
                    }
                    break;
                // Opens a litigation-case matter for the selected mail; matterType in the query
                // picks the matter kind on the React page.
                case "RC_LitigationCaseID":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("matter?matterType=litigationCase&email=text");
                        }
                        else
                        {
                            // Legacy path: LitigationCase_Rightclick applies the ten-email limit
                            // and the single or multiple selection split.
                            LitigationCase_Rightclick(true);
                        }
                    }
                    else
                    {
                        SetupWebForm setupWebForm = new SetupWebForm();
                        setupWebForm.Show();
                    }
                    break;
                // Logs the selected email as a task through the "task" page or
                // logEmailAsTask_click.
                case "log_email_as_task":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("task?email=text");
                        }
                        else
                        {
                            logEmailAsTask_click(true);
                        }
                        
                    }
                    else
                    {
                        SetupWebForm setupWebForm = new SetupWebForm();
                        setupWebForm.Show();
                    }
                    break;
                // Time entry has only a React page; signed in without React support this case
                // opens nothing.
                case "time_entry_tag":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("logTime?email=text");
                        }

                    }
                    else
                    {
                        // Signed out, the React login page takes priority and the setup form is
                        // the fallback for older builds.
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm setupWebForm = new SetupWebForm();
                            setupWebForm.Show();
                        }
                    }
                    break;
                // Legal matter uses matterType=corporateMatter on the same "matter" page that
                // serves litigation cases.
                case "RC_LegalMatterID":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("matter?matterType=corporateMatter&email=text");
                        }
                        else
                        {
                            // This tag goes to LegalMatter_Rightclick, which uses only the first
                            // selected item and has no ten-email limit.
                            LegalMatter_Rightclick(true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm setupWebForm = new SetupWebForm();
                            setupWebForm.Show();
                        }
                    }
                    break;
                // Contract from the selected email; the legacy path goes to
                // ContractForm_RightClick with the context-menu flag set.
                case "RC_ContractID":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("contract?email=text");
                        }
                        else
                        {
                            ContractForm_RightClick(true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm setupWebForm = new SetupWebForm();
                            setupWebForm.Show();
                        }
                    }
                    break;
                // Intellectual property from the selected email; the legacy path is IP_ID_click,
                // which picks the v2 form when ThisAddIn.IsNewWebApp is set.
                case "RC_IP_ID":
                    if (ThisAddIn.Stat)
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("intellectualProperty?email=text");
                        }
                        else
                        {
                            IP_ID_click(true);
                        }
                    }
                    else
                    {
                        if (ThisAddIn.isReactSupported)
                        {
                            navigateToTaskPane("login");
                        }
                        else
                        {
                            SetupWebForm setupWebForm = new SetupWebForm();
                            setupWebForm.Show();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Office calls this once per window type with a ribbon ID and uses the returned XML to
        /// build that window's ribbon. The explorer, mail-read and mail-compose IDs map to three
        /// embedded XML files. Any other ID returns an empty string, so that window type gets no
        /// custom ribbon from this add-in.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {

            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    // GetResourceText matches manifest names case-insensitively. Moving or
                    // renaming the XML file changes its manifest name, and GetResourceText then
                    // returns null for it.
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.MainRibbon.xml");

                case "Microsoft.Outlook.Mail.Read":
                    // The read-mail ribbon's callbacks work on the open inspector item, through
                    // getOpenEmailItemInSingleWindow, rather than on the explorer selection.
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.RibbonReadMail.xml");
                case "Microsoft.Outlook.Mail.Compose":
                    return GetResourceText("OutlookAddInApp4LegalV._1._0._0.RibbonMailCompose.xml");

            }
            // Reached only for ribbon IDs not listed above.
            return string.Empty;
        }

        /// <summary>
        /// Called once by Office when the ribbon XML is loaded. The handle is also copied into
        /// ThisAddIn.ribbonInstance so code outside this class can invalidate the ribbon.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            // Begin and End entries bracket the assignment so a failed load can be spotted in the
            // log.
            CLogger.WriteLog(ELogLevel.INFO, "Ribbon_Load - Begin");
            try
            {
                ribbon = ribbonUI;
                // Publishes the same handle for code outside this class; nothing here reads the
                // copy except the second Invalidate in getClicked.
                ThisAddIn.ribbonInstance = ribbon;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Ribbon_Load - Exception:" + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Ribbon_Load - End");
        }


        /// <summary>
        /// Returns the same favicon resource for every control, whatever its Tag. Null is returned
        /// if reading the resource throws, and Office then shows no image.
        /// </summary>
        public Bitmap GetCustomImage(IRibbonControl control)
        {
            CLogger.WriteLog(ELogLevel.INFO, "GetCustomImage (ManagementRibbon class) - begin");
            try
            {
                // The resource object is returned directly, unlike GetImage, which wraps each
                // resource in a new Bitmap.
                return Properties.Resources.favicon;
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "(ManagementRibbon class) - Exception:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Gives the sign-in toggle its caption from ThisAddIn.Stat alone: "Sign Out" while signed
        /// in, "Sign In" otherwise. Office calls it again after an Invalidate, which is why
        /// getClicked and Logout_click invalidate the ribbon after changing the sign-in state.
        /// </summary>
        public string getLabel(IRibbonControl control)
        {
            CLogger.WriteLog(ELogLevel.INFO, "getLabel (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)

                {
                    return "Sign Out";
                }
                else
                {
                    return "Sign In";
                }
            }


            catch (Exception exception)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "getLabel (ManagementRibbon class) - Exception:" + exception.Message);

                // On failure, the exception text becomes the button caption, so an error is
                // visible on the ribbon as well as in the log.
                return exception.Message;
            }
        }

        /// <summary>
        /// Toggle handler for the sign-in button; the state argument is not read. Signed in, it
        /// signs out through Logout_click. Signed out, it opens the login form. Either way the
        /// ribbon is then invalidated so getLabel and the enabled callbacks run again.
        /// </summary>
        public void getClicked(IRibbonControl control, bool state)
        {
            CLogger.WriteLog(ELogLevel.INFO, "getClicked (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    // The message passed here is shown only if Logout_click finds a stored key and
                    // the XML file exists.
                    Logout_click("Sign Out Successfully");
                }
                else
                {
                    // Opening the form does not change ThisAddIn.Stat by itself, so the caption
                    // refreshed just below still reads "Sign In" until the ribbon is invalidated
                    // again after login.
                    Login_Click();
                }

                // InvalidateControl asks Office to re-query only the named control, and Invalidate
                // then re-queries every control, which also covers the toggle.
                ribbon.InvalidateControl("LoginORLogoutID");
                ribbon.Invalidate();
                // ThisAddIn.ribbonInstance is set to the same ribbon in Ribbon_Load, so this repeats the line
                // above.
                ThisAddIn.ribbonInstance.Invalidate();
            }

            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "getClicked (ManagementRibbon class) - Exception:" + e.Message);

            }

            CLogger.WriteLog(ELogLevel.INFO, "getClicked (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Checks an FTP location for a newer add-in build. It warns when the FTPState node is
        /// "false" or empty. Otherwise it reads the host, user and password nodes, fetches the
        /// remote version, and prompts to update when Helpers.IsNewerVersion reports true for the
        /// local and remote versions. The progress form runs only on a Yes answer.
        /// </summary>
        public void updatesClick()
        {
            // The language object is built from the SelectedLanguage node, and every alert text in
            // this method comes from it.
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            string FTPState = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPState", false);
            // Only those two values stop the check; any other value, including "true" or an
            // unexpected spelling, goes on to the FTP read.
            if (FTPState == "false" || FTPState == "")
            {
                OTAMessageBoxWebForm OTAmessageBoxWebForm = new OTAMessageBoxWebForm(lang.get("Alert_Please_goto_Advanced_Configuration_toFill_FTPSettings"), MessageTypeEnum.warning);
                OTAmessageBoxWebForm.Show();
            }
            else
            {
                string FTP = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTP", false);
                string FTPU = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPU", false);
                string FTPP = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTPP", false);
                // Name of the manifest file handed to readRemoteVersion together with the host and
                // credentials.
                string sourceFilename = "OutlookAddInApp4LegalV.1.0.0.vsto";
                // The FTP node is read a second time and "NEW.zip" is appended without a
                // separator, so the host value has to end where the file name should begin.
                string destinationFilename = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "FTP", false) + "NEW.zip";
                string remoteVersion = helpers.readRemoteVersion(FTP, sourceFilename, FTPU, FTPP);

                // Argument order matters: the local version goes first and the remote version
                // second.
                if (Helpers.IsNewerVersion(ThisAddIn.version, remoteVersion))

                {
                    {
                        DialogResult dResult = MessageBox.Show(lang.get("Alert_new_version_detected_you_wishto_update"), "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
                        // DialogResult.Yes converts to the string "Yes"; No and Cancel both leave
                        // without doing anything.
                        if (dResult.ToString() == "Yes")
                        {
                            FRMProgress frmProgress = new FRMProgress(FTPU, FTPP, destinationFilename);
                            // ShowDialog blocks the ribbon callback until the progress form
                            // closes.
                            frmProgress.ShowDialog();
                        }
                    }
                    
                }
                else
                {
                    OTAMessageBoxWebForm OTAmessageBoxWebForm = new OTAMessageBoxWebForm(lang.get("Alert_No_updates_found"), MessageTypeEnum.warning);
                    OTAmessageBoxWebForm.Show();
                }
            }

        }
        /// <summary>
        /// Wraps the Note resource in a new Bitmap on each call, and returns null if that throws.
        /// </summary>
        public Bitmap GetImage1()
        {
            CLogger.WriteLog(ELogLevel.INFO, "GetImage1 (ManagementRibbon class) - Begin");
            try
            {
                return new Bitmap(Properties.Resources.Note);
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "GetImage1 (ManagementRibbon class) - Exception:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Maps control.Tag to an image resource for getImage. Several tags share one image, for
        /// example "IPID", "intellectualProperty", "RC_IP_ID" and "IPCaseID" all give IPCase, while
        /// "IP_ID" gives ipCase32. An unlisted tag returns null, so that control shows no picture.
        /// Each call builds a new Bitmap from the resource.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            Bitmap image = null;
            try
            {
                switch (control.Tag)
                {
                    case "IPID":
                        // IP tags here use IPCase; only "IP_ID" further down uses the 32-pixel
                        // ipCase32 image.
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "intellectualProperty":
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "RC_IP_ID":
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "litigationCase":
                        // Litigation tags use the Litigation image, except "LitigationCase_mailID"
                        // further down, which uses litigation32.
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "RC_log_email_as_task":
                        image = new Bitmap(Properties.Resources.task32);
                        break;
                    case "ContractForm":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    case "LitigationCaseLinkID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "log_email_as_task":
                        image = new Bitmap(Properties.Resources.task32);
                        break;
                    case "CompanyForm":
                        image = new Bitmap(Properties.Resources.company32);
                        break;
                    case "ContactForm":
                        image = new Bitmap(Properties.Resources.contact32);
                        break;
                    case "upload_mail":
                        image = new Bitmap(Properties.Resources.note32);
                        break;
                    case "LegalMatterLinkID":
                        // Legal-matter tags share the Legal image, except "LegalMatter_mailID",
                        // which uses legalMatter32.
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "btnSettings":
                        image = new Bitmap(Properties.Resources.setup32);
                        break;
                    case "SetupID":
                        image = new Bitmap(Properties.Resources.setup32);
                        break;
                    case "contactMenu":
                        image = new Bitmap(Properties.Resources.A4O_Outlook32);
                        break;
                    case "MainMenuID":
                        image = new Bitmap(Properties.Resources.A4O_Outlook32);
                        break;
                    case "addonName":
                        image = new Bitmap(Properties.Resources.A4O_Outlook32);
                        break;
                    case "app4legal":
                        image = new Bitmap(Properties.Resources.A4O_Outlook32);
                        break;
                    case "logEmailAsNote":
                        // "logEmailAsNote", "upload", "LogAsCaseNote" and
                        // "UploadToApp4LegalTabMailID" all share the Note image; "upload_mail"
                        // uses note32.
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "upload":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "LogAsCaseNote":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "contract":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    case "RC_ContractID":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    case "LogAsContract":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    case "time_entry_tag":
                        image = new Bitmap(Properties.Resources.logtime32);
                        break;

                    case "LegalMatterID":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "LogAsLegalMatter":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "RC_LegalMatterID":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;
                    case "corporateMatter":
                        image = new Bitmap(Properties.Resources.Legal);
                        break;

                    case "UploadToApp4LegalTabMailID":
                        image = new Bitmap(Properties.Resources.Note);
                        break;
                    case "RC_LitigationCaseID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "LogAsLitigationCase":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "Outlook_App4Legal_HelpID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                    case "MenuHelpID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                    case "task":
                        image = new Bitmap(Properties.Resources.task32);
                        break;
                    case "Outlook_App4Legal_AboutID":
                        image = new Bitmap(Properties.Resources.About);
                        break;
                    case "menu":
                        // The two tags "menu" and "attachDocs" share the 64-pixel image.
                        image = new Bitmap(Properties.Resources.app4legal64);
                        break;
                    case "attachDocs":
                        image = new Bitmap(Properties.Resources.app4legal64);
                        break;
                    case "Related":
                        image = new Bitmap(Properties.Resources.activities32);
                        break;
                    case "updates":
                        image = new Bitmap(Properties.Resources.update);
                        break;
                    case "App4LegalHomePageID":
                        image = new Bitmap(Properties.Resources.Home);
                        break;
                    case "AllTasks":
                        image = new Bitmap(Properties.Resources.Alltasks);
                        break;
                    case "MyTasks":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "Tasks":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "CompanyID":
                        image = new Bitmap(Properties.Resources.Companies);
                        break;
                    case "MeetingID":
                        image = new Bitmap(Properties.Resources.meeting32);
                        break;
                    case "HearingID":
                        image = new Bitmap(Properties.Resources.hearing32);
                        break;
                    case "IPCaseID":
                        image = new Bitmap(Properties.Resources.IPCase);
                        break;
                    case "IP_ID":
                        image = new Bitmap(Properties.Resources.ipCase32);
                        break;
                    case "ReminderID":
                        image = new Bitmap(Properties.Resources.Reminder);
                        break;
                    case "ContactID":
                        image = new Bitmap(Properties.Resources.Contact);
                        break;
                    case "LitigationCaseID":
                        image = new Bitmap(Properties.Resources.Litigation);
                        break;
                    case "openCase":
                        // "openCase" uses OTAViewCase here; GetImageByType gives the same tag
                        // activity48.
                        image = new Bitmap(Properties.Resources.OTAViewCase);
                        break;
                    case "ContractForm_mailID":
                        image = new Bitmap(Properties.Resources.contract32);
                        break;
                    case "LitigationCase_mailID":
                        image = new Bitmap(Properties.Resources.litigation32);
                        break;
                    case "LegalMatter_mailID":
                        image = new Bitmap(Properties.Resources.legalMatter32);
                        break;
                    case "TaskID":
                        image = new Bitmap(Properties.Resources.Task);
                        break;
                    case "MenuID":
                        image = new Bitmap(Properties.Resources.addNew32);
                        break;
                    case "LoginORLogoutID":
                        // Lock image for the sign-in toggle; its caption comes from getLabel.
                        image = new Bitmap(Properties.Resources.lock_blue);
                        break;
                    case "logAsExpenseItem":
                        image = new Bitmap(Properties.Resources.expense32);
                        break;

                }
            }
            catch (SystemException exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "GetImage (ManagementRibbon class) - Exception:" + exc.Message);
            }
            return image;
        }

        /// <summary>
        /// Every control that uses this callback is always visible, whatever the control.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            return true;
        }
        /// <summary>
        /// Gives supertips for six tags, with the text taken from the language file read on each
        /// call. "menu" and "MainMenuID" share one text. Any other tag gets a fixed fallback string
        /// instead of an empty tip.
        /// </summary>
        public string GetSuperTip(IRibbonControl control)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            switch (control.Tag)
            {
                case "MenuID":
                    return lang.get("txtTipMenuAddNew");
                case "menu":
                    return lang.get("txtTipLogEmailAs");
                case "MainMenuID":
                    return lang.get("txtTipLogEmailAs");
                case "Related":
                    return lang.get("txtTipRelated");
                case "addonName":
                    return lang.get("addonNameTip");
                case "contactMenu":
                    return lang.get("contactMenuToolTip");
                default:
                    return "A4O";
            }
        }
        /// <summary>
        /// Returns the caption for a control by Tag, read from the language file on each call. An
        /// unlisted tag returns an empty string. A few tags fall back to built-in English text:
        /// time entry, expense, browse files and sync contacts do so when the translation is null
        /// or empty, while the "add" tags do so only when it is null, so an empty "add" entry gives
        /// an empty caption.
        /// </summary>
        public string labels(IRibbonControl control)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            switch (control.Tag)
            {
                case "MenuID":
                    return lang.get("Add_New");
                case "HearingID":
                    return (lang.get("hearing"));
                case "TaskID":
                    return lang.get("task");
                case "MeetingID":
                    return (lang.get("meeting"));
                case "CompanyID":
                    return (lang.get("companies"));
                case "IP_ID":
                    return (lang.get("New_IP"));
                case "ContactID":
                    return (lang.get("contacts"));
                case "IPCaseID":
                    return (lang.get("IP"));
                case "Tasks":
                    return (lang.get("task_in_menu"));
                case "AllTasks":
                    return (lang.get("all_tasks"));
                case "ReminderID":
                    return (lang.get("my_reminders"));
                case "LitigationCaseLinkID":
                    return (lang.get("litigation_case_in_menu"));
                case "LegalMatterLinkID":
                    return (lang.get("legal_matter_in_menu"));
                case "TasksReportedbyme":
                    return (lang.get("tasks_reported_by_me"));
                case "MyTasks":
                    return (lang.get("my_tasks"));
                case "LitigationCaseID":
                    return (lang.get("litigation_case"));
                case "LegalMatterID":
                    return (lang.get("legal_matter"));
                case "App4LegalHomePageID":
                    return (lang.get("dashboard"));
                case "Mlinks":
                    return (lang.get("quick_links"));
                case "time_entry_tag":
                    // The lookup runs twice, once to test and once to return; both calls read the
                    // same key.
                    if (!string.IsNullOrEmpty(lang.get("time_entry")))
                    {
                        return (lang.get("time_entry"));
                    }
                    return ("Time Entry");
                case "logAsExpenseItem":
                    if (!string.IsNullOrEmpty(lang.get("expense")))
                    {
                        return (lang.get("expense"));
                    }
                    return ("Expense");
                case "SetupID":
                    // The setup button's caption depends on ThisAddIn.Stat: "setup" while signed
                    // in, "login" otherwise. It only changes after an Invalidate makes Office ask
                    // again.
                    if (ThisAddIn.Stat)
                        return (lang.get("setup"));
                    return (lang.get("login"));

                case "Related":
                    return (lang.get("label_activity"));
                case "app4legal":
                    // Only a null translation triggers the fallback; an empty string passes
                    // through as the caption.
                    if ((null == lang.get("add"))) { return "Add"; }
                    return (lang.get("add"));
                case "upload_mail":
                    return (lang.get("note"));

                case "logEmailAsNote":
                    return (lang.get("note"));
                case "LogAsCaseNote":
                    return (lang.get("note"));

                case "RC_log_email_as_task":
                    return (lang.get("task"));
                case "log_email_as_task":
                    return (lang.get("task"));
                case "task":
                    return (lang.get("task"));


                case "attachDocs":
                    // Here both null and empty translations fall back to the built-in text.
                    if (string.IsNullOrEmpty(lang.get("browseFiles"))) { return "Browse files"; }
                    return (lang.get("browseFiles"));

                case "LegalMatter_mailID":
                    return lang.get("New_legal_matter");
                case "LitigationCase_mailID":
                    return (lang.get("add_New_litigation_case"));
                case "ContactForm":
                    return (lang.get("contact"));
                case "CompanyForm":
                    return (lang.get("company"));

                case "MainMenuID":
                    if ((null == lang.get("add"))) { return "Add"; }
                    return (lang.get("add"));




                case "ContractForm":
                    return (lang.get("contract"));

                case "contract":
                    return (lang.get("contract"));

                case "RC_ContractID":
                    return (lang.get("contract"));

                case "LogAsLegalMatter":
                    return (lang.get("New_legal_matter"));
                case "LogAsLitigationCase":
                    return (lang.get("litigation_case"));
                case "LogAsContract":
                    return (lang.get("contract"));

                case "btnSettings":
                    return (lang.get("settings"));

                case "ContractForm_mailID":
                    return (lang.get("contract"));

                case "contactMenu":
                    if (string.IsNullOrEmpty(lang.get("labelSyncContact"))) { return "Sync Contacts"; }
                    return (lang.get("labelSyncContact"));

                case "litigationCase":
                    return (lang.get("add_New_litigation_case"));

                case "corporateMatter":
                    return (lang.get("New_legal_matter"));

                case "RC_LegalMatterID":
                    return (lang.get("New_legal_matter"));


                case "RC_LitigationCaseID":
                    return (lang.get("add_New_litigation_case"));

                case "RC_IP_ID":
                    return (lang.get("New_IP"));

                case "intellectualProperty":
                    return (lang.get("New_IP"));

                case "IPID":
                    return (lang.get("IP"));

                case "Outlook_App4Legal_AboutID":
                    return (lang.get("about_OTA"));

                case "updates":
                    return (lang.get("Check_for_Updates"));
                case "upload":
                    return (lang.get("note"));
                case "ftp":
                    return (lang.get("FTP_Connection"));
                case "menu":
                    if ((null == lang.get("add"))) { return "Add"; }
                    return (lang.get("add"));
            }
            // Reached by every tag with no case above, so Office shows such a control with an
            // empty caption.
            return String.Empty;
        }
        /// <summary>
        /// The mail item most recently picked from a context menu or an open inspector window.
        /// getOpenEmailItemInSingleWindow resets it to null at the start of each call, so it never
        /// keeps a mail from an earlier window.
        /// </summary>
        public static MailItem openMailItemInSingleThread = null;
        /// <summary>
        /// The one task pane this class keeps. navigateToTaskPane removes it before adding a new
        /// one, so the pane is replaced rather than stacked.
        /// </summary>
        public static Microsoft.Office.Tools.CustomTaskPane myCustomTaskPane = null;
        /// <summary>
        /// Shows a page in the custom task pane. It builds a parameter suffix for the page, from
        /// the given mail item when there is one, and stops if the suffix is null. Otherwise it
        /// records page history, removes the previous pane, adds a new pane hosting MyUserControl
        /// with page plus suffix, sets its width and shows it.
        /// </summary>
        public static void navigateToTaskPane(string page, MailItem openEmailItemThread = null)
        {
            string parametersString = string.Empty;
            // With a mail item, the item is also stored on DomManipulationDotnetInterop so the
            // pane can work with that exact mail rather than the explorer selection.
            if (openEmailItemThread != null)
            {
                DomManipulationDotnetInterop.openEmailItemThread = openEmailItemThread;
                parametersString = DomManipulationDotnetInterop.GetParamsOpenEmailThread(page, openEmailItemThread);
            }
            else
            {
                parametersString = DomManipulationDotnetInterop.GetParams(page);
            }
            // A null suffix leaves everything unchanged: the page history is not updated, and the
            // old pane stays open.
            if (parametersString == null)
            {
                return;
            }
            // History shifts by one on each call. Example: showing "task" and then "note" leaves
            // previousPageVisited at "task" and lastPageVisited at "note".
            ThisAddIn.previousPageVisited = ThisAddIn.lastPageVisited;
            ThisAddIn.lastPageVisited = page;
            // Removing the old pane first keeps at most one pane from this method registered in
            // CustomTaskPanes.
            if (myCustomTaskPane != null)
            {
                Globals.ThisAddIn.CustomTaskPanes.Remove(myCustomTaskPane);
            }
            // The control receives the page and suffix as one string, so a query already in page,
            // such as "matter?matterType=litigationCase", arrives with the suffix appended
            // straight after it.
            MyUserControl newMyUserControl = new OutlookAddInApp4LegalV._1._0._0.Forms.MyUserControl(page + parametersString);
            myCustomTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(newMyUserControl, "App4Legal Connect for Outlook");
            // Width is set on every call because each call creates a new pane.
            myCustomTaskPane.Width = 400;
            // Lets pending window messages run before the pane is given focus and shown.
            System.Windows.Forms.Application.DoEvents();
            if (myCustomTaskPane != null)
            {
                myCustomTaskPane.Control.Focus();
                myCustomTaskPane.Visible = true;
            }
        }


        /// <summary>
        /// Main ribbon click handler, keyed on control.Id, while the context menu uses Tag. Nothing
        /// runs unless the OTAStatus node reads exactly "1"; any other value only shows a warning.
        /// Otherwise each ID opens a React pane page or the older form, or the setup or login page
        /// when signed out. Unlike the context menu, React pages get no "email=text" query and
        /// older forms get IsContextMenu false. Exceptions are logged, and the End log line is
        /// written only on the loaded path.
        /// </summary>
        public void GetAction(IRibbonControl control)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            // The status is read from the config file on every click, so a change written there is
            // seen on the next click.
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus", false) != "1")
            {
                OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("Alert_OTA_is_not_loaded_yet"), MessageTypeEnum.warning);
                OTAmessageBoxWebform.Show();
            }
            else
            {
                CLogger.WriteLog(ELogLevel.INFO, "GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Begin");

                try
                {
                    switch (control.Id)
                    {
                        // The dashboard opens in the browser only; there is no React branch, and
                        // signed out it always opens the setup form.
                        case "App4LegalHomePageID":
                            if (ThisAddIn.Stat)
                            {
                                App4LegalHomePage_click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // Blank contract. The older path goes through ContractForm_click, which
                        // opens a form only when the API version check passes.
                        case "ContractForm":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contract");
                                }
                                else
                                {
                                    ContractForm_click();
                                }
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // The three IDs share one branch. In the React path the "contract" page is
                        // opened without a mail item or email query.
                        case "ContractForm_mailID":
                        case "RC_ContractID":
                        case "LogAsContract":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contract");
                                }
                                else
                                {
                                    ContractForm_RightClick(false);
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Company form: the older path picks the company form version from the API
                        // version in CompanyForm_click.
                        case "CompanyForm":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("company");
                                }
                                else
                                {
                                    CompanyForm_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        case "ContactForm":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contact");
                                }
                                else
                                {
                                    ContactForm_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // The suffix from checkEmailItemSelected is appended straight to "note",
                        // so the page carries the current selection when one exists.
                        case "upload_mail":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    string selectedMail = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("note" + selectedMail);
                                    CLogger.WriteLog(ELogLevel.INFO, "GetAction (Office.IRibbonControl control) (ManagementRibbon class) - upload_mail - navigateToTaskPane- Note -  END");
                                }
                                else
                                {
                                    AddCaseNoteWebver(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Contact sync: the older path opens the syncContacts form through
                        // openSyncContactForm.
                        case "contactMenu":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("syncContacts");

                                }
                                else
                                {
                                    openSyncContactForm();
                                }

                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // Settings opens the "settings" pane page or the Settings form.
                        case "btnSettings":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("settings");

                                }
                                else
                                {
                                    Settings setting = new Settings();
                                    setting.Show();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Same behaviour as "upload_mail", with extra log lines around the
                        // navigation.
                        case "upload":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    CLogger.WriteLog(ELogLevel.INFO, "GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Upload - navigateToTaskPane- Note -  Start 2");
                                    string selectedMail = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("note" + selectedMail);
                                    CLogger.WriteLog(ELogLevel.INFO, "GetAction (Office.IRibbonControl control) (ManagementRibbon class) - Upload - navigateToTaskPane- Note -  END");

                                }
                                else
                                {
                                    AddCaseNoteWebver(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Blank litigation case with no email attached: the React page without an
                        // email query, or LitigationCase_click.
                        case "LitigationCaseID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase");

                                }
                                else
                                {
                                    LitigationCase_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Ribbon and mail-window IDs that work on the selected email, so the older
                        // path applies the selection rules in LitigationCase_Rightclick.
                        case "RC_LitigationCaseID":
                        case "LitigationCase_mailID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase");

                                }
                                else
                                {
                                    LitigationCase_Rightclick(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // This ID always uses the older form, whatever ThisAddIn.isReactSupported
                        // says, and signed out it opens the setup form.
                        case "LogAsLitigationCase":
                            if (ThisAddIn.Stat)
                            {
                                LitigationCase_Rightclick(false);
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // Blank legal matter: the React page or LegalMatterWeb_click.
                        case "LegalMatterID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=corporateMatter");

                                }
                                else
                                {
                                    LegalMatterWeb_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // These IDs go to LegalMatterWeb_Rightclick, which applies the ten-email
                        // limit and supports several emails.
                        case "RC_LegalMatterID":
                        case "LegalMatter_mailID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=corporateMatter");

                                }
                                else
                                {
                                    LegalMatterWeb_Rightclick(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // This ID goes to LegalMatter_Rightclick, which uses only the first
                        // selected item, and it ignores React support.
                        case "LogAsLegalMatter":
                            if (ThisAddIn.Stat)
                            {
                                LegalMatter_Rightclick(false);
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // Ribbon and right-click task IDs share this branch.
                        case "log_email_as_task":
                        case "RC_log_email_as_task":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("task");

                                }
                                else
                                {
                                    logEmailAsTask_click(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Time entry has only a React page; signed in without React support
                        // nothing opens.
                        case "time_entry_tag":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("logTime");

                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Attaching documents is available only as a React page; without it a
                        // signed-in click does nothing.
                        case "attachDocs":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("attachDocs");

                                }

                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // This ID opens the what's-new form without any sign-in check.
                        case "test":
                            OTAWhatsNewWebForm whatsNewWebForm = new OTAWhatsNewWebForm();
                            whatsNewWebForm.Show();
                            break;
                        // Companies: the React "company" page, or the browser list page through
                        // Company_click.
                        case "CompanyID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("company");

                                }
                                else
                                {
                                    Company_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Contacts: the React "contact" page, or the browser list page through
                        // Contact_click.
                        case "ContactID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("contact");

                                }
                                else
                                {
                                    Contact_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Blank task with no mail attached: the React "task" page or TaskID_click.
                        case "TaskID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("task");

                                }
                                else
                                {
                                    TaskID_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Meeting: MeetingID_click picks the form version from
                        // ThisAddIn.IsApiVersionAbove2.
                        case "MeetingID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("meeting");

                                }
                                else
                                {
                                    MeetingID_click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Hearing: HearingID_click picks one of three forms from version checks.
                        case "HearingID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("hearing");

                                }
                                else
                                {
                                    HearingID_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // The isNew=yes query sets this ID apart from "RC_IP_ID" and "IP_ID",
                        // which open the same page without it.
                        case "IPID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty?isNew=yes");

                                }
                                else
                                {
                                    IPID_click();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // "RC_IP_ID" and "IP_ID" below behave the same: the plain page, or
                        // IP_ID_click without the context-menu flag.
                        case "RC_IP_ID":

                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty");

                                }
                                else
                                {
                                    IP_ID_click(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        case "IP_ID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("intellectualProperty");

                                }
                                else
                                {
                                    IP_ID_click(false);
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Expense appends the selection suffix like the note pages; older builds
                        // get a plain message box saying the feature is not supported.
                        case "logAsExpenseItem":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    string selectedMail = DomManipulationDotnetInterop.checkEmailItemSelected();
                                    navigateToTaskPane("expense" + selectedMail);

                                }
                                else
                                {
                                    MessageBox.Show("Add Expense is not supported in old version");
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        // Reminders open only in the browser, through ReminderID_click.
                        case "ReminderID":
                            if (ThisAddIn.Stat)
                            {
                                ReminderID_click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;

                        // React opens a new litigation case page with isNew=yes; older builds open
                        // the litigation list in the browser.
                        case "LitigationCaseLinkID":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("matter?matterType=litigationCase&isNew=yes");

                                }
                                else
                                {
                                    LitigationCaseLinkID_Click();
                                }
                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;

                        // These IDs down to "MyTasks" open browser pages only, with no React
                        // branch.
                        case "LegalMatterLinkID":
                            if (ThisAddIn.Stat)
                            {
                                LegalMatterLinkID_Click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }

                            break;

                        case "IPCaseID":
                            if (ThisAddIn.Stat)
                            {
                                IPCaseID_Click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;

                        case "AllTasks":
                            if (ThisAddIn.Stat)
                            {
                                AllTasks_Click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }

                            break;
                        case "MyTasks":
                            if (ThisAddIn.Stat)
                            {
                                MyTasks_Click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        // "Related" and "openCase" further down behave the same: the "activities"
                        // page, or GoToCase for the selected mail.
                        case "Related":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)

                                {
                                    navigateToTaskPane("activities");
                                }
                                else
                                {
                                    GoToCase();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");
                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }

                            }
                            break;
                        // Sign-out runs without checking ThisAddIn.Stat; Logout_click itself skips
                        // the clearing when no key is stored.
                        case "LogoutID":
                            Logout_click("Sign Out Successfully");
                            break;
                        // This ID runs the HTTP update check in openAC, not the FTP check in
                        // updatesClick.
                        case "updates":
                            openAC();


                            break;
                        // Setup, FTP, help and about open whatever the sign-in state.
                        case "SetupID":
                            Setup_click();
                            break;
                        case "ftp":
                            FTP_click();
                            break;
                        case "Outlook_App4Legal_HelpID":
                            Outlook_App4Legal_Help_click();
                            break;
                        case "Outlook_App4Legal_AboutID":
                            Outlook_App4Legal_About_click();
                            break;
                        // Tasks reported by the current user, shown in the browser.
                        case "TasksReportedbyme":
                            if (ThisAddIn.Stat)
                            {
                                tasksreportedbyme_Click();
                            }
                            else
                            {
                                SetupWebForm setupWebForm = new SetupWebForm();
                                setupWebForm.Show();
                            }
                            break;
                        case "openCase":
                            if (ThisAddIn.Stat)
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("activities");

                                }
                                else
                                {
                                    GoToCase();
                                }

                            }
                            else
                            {
                                if (ThisAddIn.isReactSupported)
                                {
                                    navigateToTaskPane("login");

                                }
                                else
                                {
                                    SetupWebForm setupWebForm = new SetupWebForm();
                                    setupWebForm.Show();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exc)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "GetAction (ManagementRibbon class) - Exception:" + exc.Message);
                }
                CLogger.WriteLog(ELogLevel.INFO, "GetAction (ManagementRibbon class) - End");
            }
        }


        /// <summary>
        /// Opens the intellectual property form from the explorer selection. Nothing selected shows
        /// a select-an-email warning. More than ten shows a limit warning and opens nothing.
        /// Exactly one must be a MailItem and opens the v2 form or the older form depending on
        /// ThisAddIn.IsNewWebApp. Two to ten are collected by GetSelectedEmails and always open the
        /// v2 form. Signed out, the setup form opens.
        /// </summary>
        public static void IP_ID_click(bool IsContextMenu = false)
        {
            // The language is read before the try block, so a config read failure here reaches the
            // caller instead of the log.
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "IP_ID_click (ManagementRibbon class) - Begin");
            // ActiveExplorer gives the main Outlook window whose Selection is read below.
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    try
                    {
                        if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                        {
                            if (ThisAddIn.Stat)
                            {
                                // Example: eleven selected items show the limit warning; ten are
                                // still accepted and go to the multiple-item branch.
                                if (explorer.Selection.Count > 10)
                                {
                                    OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                                    OTAmessageBoxWebform1.Show();
                                }

                                else if (explorer.Selection.Count == 1)
                                //single mailitem
                                {
                                    // Outlook collections are 1-based, so index 1 is the first
                                    // selected item.
                                    object item = explorer.Selection[1];

                                    if (item is Microsoft.Office.Interop.Outlook.MailItem)
                                    {
                                        Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                                        // Only the single-mail branch chooses between the two form
                                        // versions.
                                        if (ThisAddIn.IsNewWebApp)
                                        {
                                            AddIntellectualPropertyCaseWebFormv2 AddIpCaseWebForm = new AddIntellectualPropertyCaseWebFormv2(mailItem, IsContextMenu);
                                            Helpers.OpenForm(AddIpCaseWebForm);
                                        }
                                        else
                                        {
                                            AddIntellectualPropertyCaseWebForm AddIpCaseWebForm = new AddIntellectualPropertyCaseWebForm(mailItem, IsContextMenu);
                                            Helpers.OpenForm(AddIpCaseWebForm);
                                        }
                                    }
                                    else
                                    //selected item is not a mail item
                                    {
                                        OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                        OTAmessageBoxWebform1.Show();
                                    }
                                }

                                else
                                //multiple mailitem
                                {
                                    // Two to ten items reach this branch; the list comes from
                                    // GetSelectedEmails, not from the type check used for a single
                                    // item.
                                    List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                                    AddIntellectualPropertyCaseWebFormv2 AddIpCaseWebForm = new AddIntellectualPropertyCaseWebFormv2(items, IsContextMenu);
                                    Helpers.OpenForm(AddIpCaseWebForm);

                                }
                            }
                        }

                        else
                        {
                            // An empty or missing selection gives the same warning as a non-mail
                            // item.
                            OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);

                    }
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();

                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "IP_ID_click(ManagementRibbon class) Exception" + e.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "IP_ID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the note form for the first selected item when it is a MailItem, and warns
        /// otherwise. It has no sign-in check and no item limit; with several items selected, only
        /// the first is used.
        /// </summary>
        public static void UploadToApp4LegalTabMailID_click(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4Legal_click (ManagementRibbon class) - Begin");
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                {
                    // Only index 1 is read, so the rest of a multiple selection is ignored.
                    object item = explorer.Selection[1];
                    if (item is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                        AddNoteToCaseWebForm AddNoteToCaseWebForm = new AddNoteToCaseWebForm(mailItem, IsContextMenu);
                        Helpers.OpenForm(AddNoteToCaseWebForm);
                    }
                    else
                    {

                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }
                }
                else
                {

                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "UploadToApp4Legal_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4Legal_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens an empty litigation case form without reading the selection; signed out, the setup
        /// form opens.
        /// </summary>
        public static void LitigationCase_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    try
                    {
                        AddLitigationCaseWebForm addLitigationCaseWebForm = new AddLitigationCaseWebForm();
                        Helpers.OpenForm(addLitigationCaseWebForm);
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);
                    }
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LitigationCase_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Logs the selection as a task with the same rules as IP_ID_click: warning for none or
        /// more than ten, type check for one item, list form for two to ten, setup form when signed
        /// out.
        /// </summary>
        public static void logEmailAsTask_click(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "logEmailAsTask_click (ManagementRibbon class) - Begin");
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    try
                    {
                        if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                        {
                            if (ThisAddIn.Stat)
                            {

                                // The limit warning comes before any item is read, so eleven or
                                // more selected items never open a form.
                                if (explorer.Selection.Count > 10)
                                {
                                    OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                                    OTAmessageBoxWebform1.Show();
                                }

                                else if (explorer.Selection.Count == 1)
                                //single mailitem
                                {
                                    object item = explorer.Selection[1];

                                    if (item is Microsoft.Office.Interop.Outlook.MailItem)
                                    {
                                        Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                                        // The form gets the mail and the context-menu flag passed
                                        // in by the caller.
                                        AddNewTaskWebForm AddNewTaskWebForm = new AddNewTaskWebForm(mailItem, IsContextMenu);
                                        Helpers.OpenForm(AddNewTaskWebForm);
                                    }
                                    else
                                    //selected item is not a mail item
                                    {
                                        OTAMessageBoxWebForm OTAmessageBoxWebform2 = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                        OTAmessageBoxWebform2.Show();
                                    }
                                }

                                else
                                //multiple mailitem
                                {
                                    // Multiple items use the list constructor of the same task
                                    // form.
                                    List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                                    AddNewTaskWebForm AddNewTaskWebForm = new AddNewTaskWebForm(items, IsContextMenu);
                                    Helpers.OpenForm(AddNewTaskWebForm);

                                }
                            }


                        }

                        else
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);

                    }
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();

                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "logEmailAsTask_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "logEmailAsTask_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Logs the selection as a litigation case with the same rules as logEmailAsTask_click,
        /// using AddLitigationCaseWebForm for one mail or for a list of two to ten.
        /// </summary>
        public static void LitigationCase_Rightclick(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - Begin");
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    try
                    {
                        if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                        {
                            if (ThisAddIn.Stat)
                            {

                                if (explorer.Selection.Count > 10)
                                {
                                    OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                                    OTAmessageBoxWebform1.Show();
                                }
                                else if (explorer.Selection.Count == 1)
                                //single mailitem
                                {
                                    object item = explorer.Selection[1];

                                    if (item is Microsoft.Office.Interop.Outlook.MailItem)
                                    {
                                        Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                                        AddLitigationCaseWebForm AddLitigationCaseWebForm = new AddLitigationCaseWebForm(mailItem, IsContextMenu);
                                        Helpers.OpenForm(AddLitigationCaseWebForm);
                                    }
                                    else
                                    //selected item is not a mail item
                                    {
                                        OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                        OTAmessageBoxWebform1.Show();
                                    }
                                }

                                else
                                //multiple mailitem
                                {
                                    List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                                    // The list constructor of the litigation form takes up to ten
                                    // mails at once.
                                    AddLitigationCaseWebForm AddLitigationCaseWebForm = new AddLitigationCaseWebForm(items, IsContextMenu);
                                    Helpers.OpenForm(AddLitigationCaseWebForm);

                                }
                            }


                        }

                        else
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.ERROR, ex.Message);

                    }
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();

                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LitigationCase_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCase_click (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Context-menu handler for the React pages. The explorer comes from the control's context
        /// parent; without one it returns at once. Each selected MailItem is stored and a page is
        /// opened for it by Tag. Since navigateToTaskPane replaces the pane on each call, three
        /// selected mails end with the pane showing the third, and openMailItemInSingleThread holds
        /// that same mail.
        /// </summary>
        public void ContextMenuFromEmailItem(IRibbonControl btn)
        {
            Microsoft.Office.Interop.Outlook.Explorer explorer = btn?.Context?.Parent as Microsoft.Office.Interop.Outlook.Explorer;
            if (explorer == null)
                return;

            foreach (var selection in explorer.Selection)
            {
                // Items that are not mail, such as meetings or contacts, fail the cast and are
                // skipped.
                var item = selection as Microsoft.Office.Interop.Outlook.MailItem;
                if (item != null)
                {
                    // The item is stored before the Tag switch, so even a tag with no case below
                    // updates this field.
                    openMailItemInSingleThread = item;
                    switch (btn.Tag)
                    {
                        case "task":
                            // Passing the mail makes navigateToTaskPane build the parameter suffix
                            // from this item instead of from the current selection.
                            navigateToTaskPane("task", item);
                            break;
                        case "contract":
                            navigateToTaskPane("contract", item);
                            break;
                        case "openCase":
                            navigateToTaskPane("activities",item);
                            break;
                        case "corporateMatter":
                            navigateToTaskPane("matter?matterType=corporateMatter",item);
                            break;
                        case "litigationCase":
                            navigateToTaskPane("matter?matterType=litigationCase", item);
                            break;
                        case "logEmailAsNote":
                            navigateToTaskPane("note", item);
                            break;
                        case "intellectualProperty":
                            navigateToTaskPane("intellectualProperty", item);
                            break;
                    }
                }
            }
        }



        /// <summary>
        /// Opens an empty legal matter form when signed in, and the setup form otherwise.
        /// LegalMatterWeb_click below does the same.
        /// </summary>
        public static void LegalMatter_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb();
                    Helpers.OpenForm(AddLegalMatterWeb);
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatter_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same steps as LegalMatter_click; GetAction calls this one for the "LegalMatterID"
        /// button.
        /// </summary>
        public static void LegalMatterWeb_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb();
                    Helpers.OpenForm(AddLegalMatterWeb);
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatter_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Opens the legal matter form for the first selected item when it is a MailItem. There is
        /// no ten-item limit and no multiple-item branch: with four mails selected, only the first
        /// reaches the form. An empty selection or a non-mail item shows the select-an-email
        /// warning.
        /// </summary>
        public static void LegalMatter_Rightclick(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - Begin");

            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {
                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)
                        {
                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb(mailItem, IsContextMenu);
                            Helpers.OpenForm(AddLegalMatterWeb);
                        }
                        else
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatter_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatter_click (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Legal matter from the selection with the usual rules: none or more than ten gives a
        /// warning, one mail gives the single form, two to ten give the list form.
        /// </summary>
        public static void LegalMatterWeb_Rightclick(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {

                        if (explorer.Selection.Count > 10)
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform1.Show();
                        }

                        else if (explorer.Selection.Count == 1)
                        //single mailitem
                        {
                            object item = explorer.Selection[1];

                            if (item is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                                AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb(mailItem, IsContextMenu);
                                Helpers.OpenForm(AddLegalMatterWeb);
                            }
                            else
                            {
                                OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                OTAmessageBoxWebform.Show();
                            }

                        }
                        else
                        //multiple mailitem
                        {
                            List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                            // The list constructor is used for two to ten items.
                            AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb(items, IsContextMenu);
                            Helpers.OpenForm(AddLegalMatterWeb);

                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Requires the first selected item to be a MailItem, but the hearing form is then created
        /// without arguments, so the mail only decides whether the form opens.
        /// </summary>
        public static void AddNewHearingWeb_Click(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {
                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)
                        {
                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            AddNewHearingWebForm AddNewHearingWebForm = new AddNewHearingWebForm();
                            Helpers.OpenForm(AddNewHearingWebForm);
                        }
                        else
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform.Show();
                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Logs the selection as a note with the usual rules: warning for none or more than ten,
        /// type check for one item, list form for two to ten.
        /// </summary>
        public static void AddCaseNoteWebver(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Begin");

            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {
                        if (explorer.Selection.Count > 10)
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform1.Show();
                        }
                        else if (explorer.Selection.Count == 1)
                        //single mailitem
                        {
                            object item = explorer.Selection[1];

                            if (item is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                                AddNoteToCaseWebForm AddNoteToCaseWebForm = new AddNoteToCaseWebForm(mailItem, IsContextMenu);
                                Helpers.OpenForm(AddNoteToCaseWebForm);
                            }
                            else
                            {
                                OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                OTAmessageBoxWebform.Show();
                            }

                        }
                        else
                        //multiple mailitem
                        {
                            List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                            AddNoteToCaseWebForm AddNoteToCaseWebForm = new AddNoteToCaseWebForm(items, IsContextMenu);
                            Helpers.OpenForm(AddNoteToCaseWebForm);

                        }


                    }
                    else
                    {
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatterWeb_Rightclick (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterWeb_Rightclick (ManagementRibbon class) - End");
        }

            /// <summary>
            /// Opens the contact sync form when signed in, and the setup form otherwise.
            /// </summary>
            public static void openSyncContactForm()
        {
            try
            {
                if (ThisAddIn.Stat)
                {

                    syncContacts syncContacts = new syncContacts();
                    Helpers.OpenForm(syncContacts);

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "openSyncContactForm (ManagementRibbon class) - Exception:" + e.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "openSyncContactForm (ManagementRibbon class) - End");
        }

        public static void Company_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Company_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    // Concatenation adds no slash, so a base address without a trailing slash runs
                    // straight into "companies/".
                    System.Diagnostics.Process.Start(pathApp4Legal + "companies/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Company_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Company_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern as Company_click, opening the contacts page.
        /// </summary>
        public static void Contact_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Contact_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "contacts/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Contact_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Contact_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens an empty task form when signed in, with no selection involved.
        /// </summary>
        public static void TaskID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    AddNewTaskWebForm AddNewTaskWebForm = new AddNewTaskWebForm();
                    Helpers.OpenForm(AddNewTaskWebForm);
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskID_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Signed in, picks the V2 meeting form when ThisAddIn.IsApiVersionAbove2 is set, and the
        /// older one otherwise.
        /// </summary>
        public static void MeetingID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MeetingID_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (ThisAddIn.IsApiVersionAbove2)
                    {
                        AddMeetingWebFormV2 AddMeetingWebForm = new AddMeetingWebFormV2();
                        Helpers.OpenForm(AddMeetingWebForm);
                    }
                    else
                    {
                        AddMeetingWebForm AddMeetingWebForm = new AddMeetingWebForm();
                        Helpers.OpenForm(AddMeetingWebForm);
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MeetingID_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "MeetingID_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Opens an empty intellectual property form, v2 when ThisAddIn.IsNewWebApp is set.
        /// </summary>
        public static void IPID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IPID_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (ThisAddIn.IsNewWebApp)
                    {
                        AddIntellectualPropertyCaseWebFormv2 AddIPCaseWebForm = new AddIntellectualPropertyCaseWebFormv2();
                        Helpers.OpenForm(AddIPCaseWebForm);
                    }
                    else
                    {
                        AddIntellectualPropertyCaseWebForm AddIPCaseWebForm = new AddIntellectualPropertyCaseWebForm();
                        Helpers.OpenForm(AddIPCaseWebForm);
                    }
                    
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskID_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "TaskID_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Picks the hearing form from the server version in the ThisAddIn.Versions file. The
        /// IsNewerVersion check against "7.8.1" is tested first, so when it and IsApiVersionAbove3
        /// both hold, the V710 form wins. When neither holds, the first hearing form is used.
        /// </summary>
        public static void HearingID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "HearingID_click (ManagementRibbon class) - Begin");
            try
            {
                if (ThisAddIn.Stat)
                {
                    // The version is read from the ThisAddIn.Versions file, not from the config
                    // file used elsewhere.
                    string apiVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);
                    if (Helpers.IsNewerVersion("7.8.1", apiVersion))
                    {
                        AddNewHearingV710 AddNewHearingWebFormV2 = new AddNewHearingV710();
                        Helpers.OpenForm(AddNewHearingWebFormV2);
                    }
                    else if (ThisAddIn.IsApiVersionAbove3)
                    {
                        AddNewHearingWebFormV2 AddNewHearingWebFormV2 = new AddNewHearingWebFormV2();
                        Helpers.OpenForm(AddNewHearingWebFormV2);
                    }
                    else
                    {
                        AddNewHearingWebForm AddNewHearingWebForm = new AddNewHearingWebForm();
                        Helpers.OpenForm(AddNewHearingWebForm);
                    }
                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "HearingID_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "HearingID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern as Company_click, opening the current user's reminders page.
        /// </summary>
        public static void ReminderID_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ReminderID_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "reminders/show_my_reminders");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ReminderID_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ReminderID_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, opening the dashboard; the path has no trailing slash.
        /// </summary>
        public static void App4LegalHomePage_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "App4LegalHomePage_click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "dashboard");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "App4LegalHomePage_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "App4LegalHomePage_click (ManagementRibbon class) - End");
        }



        /// <summary>
        /// Same pattern, opening the litigation case list.
        /// </summary>
        public static void LitigationCaseLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCaseLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "cases/litigation_case/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LitigationCaseLinkID_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LitigationCaseLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, opening the legal matter list.
        /// </summary>
        public static void LegalMatterLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "cases/legal_matter/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "LegalMatterLinkID_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "LegalMatterLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, but the path depends on ThisAddIn.IsNewWebApp: "intellectual_properties/"
        /// when set, "cases/intellectual_property/" otherwise.
        /// </summary>
        public static void IPCaseID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IPCaseID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    if (ThisAddIn.IsNewWebApp)
                        System.Diagnostics.Process.Start(pathApp4Legal + "intellectual_properties/");
                    else
                        System.Diagnostics.Process.Start(pathApp4Legal + "cases/intellectual_property/");
                   
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "IPCaseID_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "IPCaseID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the same "tasks/my_tasks/" page as MyTasks_Click.
        /// </summary>
        public static void TaskLinkID_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "TaskLinkID_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "tasks/my_tasks/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "TaskLinkID_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "TaskLinkID_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, opening the all-tasks page; its log lines use the MyTasks_Click name.
        /// </summary>
        public static void AllTasks_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "tasks/all_tasks/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyTasks_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, opening the current user's task page.
        /// </summary>
        public static void MyTasks_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "tasks/my_tasks/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "MyTasks_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "MyTasks_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Same pattern, opening tasks reported by the current user.
        /// </summary>
        public static void tasksreportedbyme_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "tasksreportedbyme_Click (ManagementRibbon class) - Begin");
            try
            {
                pathApp4Legal = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                if (pathApp4Legal == "http://")

                {
                    OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(
                        "Please Provide the App4Legal URL in Setup Form First !"
                        , MessageTypeEnum.warning);
                    OTAmessageBoxWebform.Show();
                }
                else
                {
                    System.Diagnostics.Process.Start(pathApp4Legal + "tasks/tasks_reported_by_me/");
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "tasksreportedbyme_Click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "tasksreportedbyme_Click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the setup form through Helpers.OpenForm, while Login_Click calls Show on the same
        /// form type directly.
        /// </summary>
        public static void Setup_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - Begin");
            try
            {
                SetupWebForm SetupWebForm = new SetupWebForm();
                Helpers.OpenForm(SetupWebForm);
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Setup_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Shows the cases linked to the one selected mail. The link list is kept as the mail's
        /// "OTACases" user property. A non-empty value is passed through Helpers.serializeJson,
        /// read into Cases, and shown when it holds at least one entry. An empty value opens the
        /// list form with null. A multiple selection or a non-mail item opens nothing.
        /// </summary>
        public static void GoToCase()

        {
            try
            {
                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                {
                    if (explorer.Selection.Count == 1)

                    //single mailitem
                    {
                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)
                        {
                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            // Calling Equals on the result below needs GetUserProperty to return a
                            // string, with an empty string meaning no link.
                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");

                            if (!OTA_CasesInfo.Equals(""))
                            {

                                string CasesInfo = Helpers.serializeJson(OTA_CasesInfo);

                                // JavaScriptSerializer maps the JSON onto the Cases model, whose
                                // data list holds the linked entries.
                                var Cases = new JavaScriptSerializer()
                                .Deserialize<App4legal.Model.Classes.Cases>(CasesInfo);

                                // A list that parses to zero entries opens nothing; only an empty
                                // property opens the form with null.
                                if (Cases.data.Count > 0)
                                {
                                    LinkedCasesListWeb LinkedCasesForm = new LinkedCasesListWeb(Cases);
                                    Helpers.OpenForm(LinkedCasesForm);
                                }
                            }
                            else
                            {
                                // Null tells LinkedCasesListWeb that the mail has no links.
                                LinkedCasesListWeb LinkedCasesForm = new LinkedCasesListWeb(null);
                                Helpers.OpenForm(LinkedCasesForm);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "ManagementRibbin.cs GoToCase  Error:: " + ex.Message);
            }

        }

        /// <summary>
        /// Chooses the company form from the apiVersion node: AddCompanyV8 when
        /// IsNewerVersion("6.0", apiVersion) is true, the multi-address form otherwise. It does no
        /// sign-in check of its own; GetAction checks before calling it.
        /// </summary>
        public static void CompanyForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - Begin");
            try
            {
                string app4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);

                string apiVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "apiVersion", false);

                if (Helpers.IsNewerVersion("6.0", apiVersion))
                {

                    AddCompanyV8 AddCompanyForm = new AddCompanyV8();
                    Helpers.OpenForm(AddCompanyForm);
                }
                else
                {
                    AddCompanySupportMultiAddress AddCompanyForm = new AddCompanySupportMultiAddress();
                    Helpers.OpenForm(AddCompanyForm);
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ContactForm_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Chooses the contact form by comparing "7.20.2" with the server version: AddContactV8
        /// when the check is true, AddContact otherwise.
        /// </summary>
        public static void ContactForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - Begin");
            try
            {
                string app4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);

                if (Helpers.IsNewerVersion("7.20.2", app4legalVersion))
                {

                    AddContactV8 AddContactForm = new AddContactV8();
                    Helpers.OpenForm(AddContactForm);
                }
                else
                {
                    AddContact AddContactForm = new AddContact();
                    Helpers.OpenForm(AddContactForm);
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ContactForm_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Opens the contract form only when IsNewerVersion("6.0", apiVersion) is true; otherwise
        /// the click opens nothing and shows no message.
        /// </summary>
        public static void ContractForm_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_click (ManagementRibbon class) - Begin");
            try
            {
                string app4legalVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "App4legalVersion", false);

                string apiVersion = XMLParser.ReadTextNode(ThisAddIn.Versions, "apiVersion", false);

                if (Helpers.IsNewerVersion("6.0", apiVersion))
                {
                    AddContract AddContractForm = new AddContract();
                    Helpers.OpenForm(AddContractForm);
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ContactForm_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ContactForm_click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Contract from the selection with the usual rules: none or more than ten gives a warning,
        /// one mail gives the single form, two to ten give the list form, and signed out the setup
        /// form opens.
        /// </summary>
        public static void ContractForm_RightClick(bool IsContextMenu = false)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_RightClick (ManagementRibbon class) - Begin");

            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (ThisAddIn.Stat)
                {
                    if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                    {


                        if (explorer.Selection.Count > 10)
                        {
                            OTAMessageBoxWebForm OTAmessageBoxWebform1 = new OTAMessageBoxWebForm(lang.get("msg_CantUploadMoreThanTenEmails"), MessageTypeEnum.warning);
                            OTAmessageBoxWebform1.Show();
                        }

                        else if (explorer.Selection.Count == 1)
                        //single mailitem
                        {
                            object item = explorer.Selection[1];

                            if (item is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                                AddContract AddContractForm = new AddContract(mailItem, IsContextMenu);
                                Helpers.OpenForm(AddContractForm);
                            }

                            else
                            {
                                OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                                OTAmessageBoxWebform.Show();
                            }
                        }
                        else
                        //multiple mailitem
                        {
                            List<Microsoft.Office.Interop.Outlook.MailItem> items = A4O_MailItem_Class.MailItemHelper.GetSelectedEmails();
                            // The list constructor handles two to ten mails.
                            AddContract AddContractForm = new AddContract(items, IsContextMenu);
                            Helpers.OpenForm(AddContractForm);

                        }
                    }
                    else
                    {
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("PleaseSelectAnEmail"), MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                    }

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ContractForm_RightClick (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "ContractForm_RightClick (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the FTP settings form modally; ShowDialog returns only after the form closes.
        /// </summary>
        public void FTP_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "FTP_click (ManagementRibbon class) - Begin");
            try
            {
                FTP FTPForm = new FTP();
                FTPForm.ShowDialog();
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Setup_click (ManagementRibbon class) - Exception:" + e.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Setup_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the setup form for signing in; getClicked calls it when ThisAddIn.Stat is false.
        /// </summary>
        public static void Login_Click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Login_Click (ManagementRibbon class) - Begin");
            try
            {
                SetupWebForm LoginForm = new SetupWebForm();
                LoginForm.Show();
            }
            catch (Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Login_Click (ManagementRibbon class) - Exception:" + e.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Login_Click (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Opens the fixed documentation address in the default browser through the shell; a
        /// failure, such as no registered browser, is only logged.
        /// </summary>
        public static void Outlook_App4Legal_Help_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Outlook_App4Legal_Help_click (ManagementRibbon class) - Begin");
            try
            {
                System.Diagnostics.Process.Start("https://documentation.lanneria.com/display/app4legal/Welcome+to+App4Legal+Outlook+Add-in+Documentation+Center");
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "linkUserGuide_LinkClicked (HelpForm Form) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Outlook_App4Legal_Help_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Opens the About form.
        /// </summary>
        public static void Outlook_App4Legal_About_click()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Outlook_App4Legal_About_click (ManagementRibbon class) - Begin");
            try
            {
                AboutWebForm AboutWebform = new AboutWebForm();
                Helpers.OpenForm(AboutWebform);
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Outlook_App4Legal_About_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Outlook_App4Legal_About_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Read-window button that logs the open mail as a note. The mail comes from
        /// getOpenEmailItemInSingleWindow, which handles the signed-out case. A null result ends
        /// the call, and otherwise the mail goes to the "note" page or straight to the note form
        /// with IsContextMenu false.
        /// </summary>
        public void UploadToApp4LegalMailReadID_click(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4LegalMailReadID_click (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("note", openEmailItemThread);
                    }
                    else
                    {
                        AddNoteToCaseWebForm AddNoteToCaseWebForm = new AddNoteToCaseWebForm(openEmailItemThread, false);
                        Helpers.OpenForm(AddNoteToCaseWebForm);
                    }

                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "UploadToApp4LegalMailReadID_click (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Returns the MailItem shown in the inspector window the control belongs to, or null. The
        /// shared openMailItemInSingleThread field is cleared first and set to the same mail when
        /// one is found. Signed out, it opens the login page or setup form and returns null, so the
        /// calling handlers do nothing more.
        /// </summary>
        private MailItem getOpenEmailItemInSingleWindow(IRibbonControl control, bool pressed)
        {
            MailItem mailItem = null;
            openMailItemInSingleThread = null;
            CLogger.WriteLog(ELogLevel.INFO, "getOpenEmailItemInSingleWindow (ManagementRibbon class) - Begin");
            if (ThisAddIn.Stat)
            {

                // In a mail-read or compose window the control's context is that window's
                // Inspector.
                Inspector inspector = (Inspector)control.Context;
                try
                {
                    if (inspector != null)
                    {

                        // CurrentItem can be any Outlook item type; only a MailItem is returned,
                        // and any other type leaves the result null.
                        object mailItemObject = inspector.CurrentItem;
                        if (mailItemObject != null)
                        {
                            if (mailItemObject is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                Microsoft.Office.Interop.Outlook.MailItem openEmailItemThread = mailItemObject as Microsoft.Office.Interop.Outlook.MailItem;
                                mailItem = openEmailItemThread;
                                openMailItemInSingleThread = openEmailItemThread;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error reading the item is logged and the method still returns null.
                    CLogger.WriteLog(ELogLevel.ERROR, "getOpenEmailItemInSingleWindow (ManagementRibbon class) - Error: " + ex.Message);
                }
            }
            else
            {
                if (ThisAddIn.isReactSupported)
                {
                    navigateToTaskPane("login");

                }
                else
                {
                    SetupWebForm setupWebForm = new SetupWebForm();
                    setupWebForm.Show();
                }
            }
            return mailItem;
        }



        /// <summary>
        /// Read-window button: logs the open mail as a litigation case, on the React page or with
        /// the older form.
        /// </summary>
        public void LogMailAsLitigation(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsLitigation_click (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("matter?matterType=litigationCase", openEmailItemThread);
                    }
                    else
                    {
                        AddLitigationCaseWebForm AddLitigationCaseWebForm = new AddLitigationCaseWebForm(openEmailItemThread, false);
                        Helpers.OpenForm(AddLitigationCaseWebForm);
                    }
                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsLitigation_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Read-window button: logs the open mail as a task.
        /// </summary>
        public void LogMainAsTask(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LogMainAsTask (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("task", openEmailItemThread);
                    }
                    else
                    {
                        AddNewTaskWebForm AddNewTaskWebForm = new AddNewTaskWebForm(openEmailItemThread, false);
                        Helpers.OpenForm(AddNewTaskWebForm);
                    }

                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "LogMainAsTask (ManagementRibbon class) - End");
        }


        /// <summary>
        /// Read-window button for a legal matter. The React branch sets openMailItemInSingleThread
        /// again, to the same mail the helper already stored.
        /// </summary>
        public void LogMailAsLegalMatter(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsLegalMatter (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        openMailItemInSingleThread = openEmailItemThread;
                        navigateToTaskPane("matter?matterType=corporateMatter", openEmailItemThread);
                    }
                    else
                    {

                        AddLegalMatterWeb AddLegalMatterWeb = new AddLegalMatterWeb(openEmailItemThread, false);
                        Helpers.OpenForm(AddLegalMatterWeb);
                    }
                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsLegalMatter (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Read-window button: logs the open mail as a contract.
        /// </summary>
        public void LogMailAsContract(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsContract (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("contract", openEmailItemThread);
                    }
                    else
                    {
                        AddContract AddContractForm = new AddContract(openEmailItemThread, false);
                        Helpers.OpenForm(AddContractForm);
                    }

                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsContract (ManagementRibbon class) - End");
        }

        /// <summary>
        /// Read-window button for intellectual property. The older path always opens the first IP
        /// form, without the IsNewWebApp check used by IP_ID_click.
        /// </summary>
        public void LogMailAsIP(IRibbonControl control, bool pressed)
        {
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsIP (ManagementRibbon class) - Begin");
            MailItem openEmailItemThread = getOpenEmailItemInSingleWindow(control, pressed);
            if (openEmailItemThread != null)
            {
                if (openEmailItemThread != null)
                {
                    if (ThisAddIn.isReactSupported)
                    {
                        navigateToTaskPane("intellectualProperty", openEmailItemThread);
                    }
                    else
                    {
                        AddIntellectualPropertyCaseWebForm AddIPCaseWebForm = new AddIntellectualPropertyCaseWebForm(openEmailItemThread, false);
                        Helpers.OpenForm(AddIPCaseWebForm);
                    }
                }
            }
            CLogger.WriteLog(ELogLevel.INFO, "LogMailAsIP (ManagementRibbon class) - End");
        }
        /// <summary>
        /// Enabled only when the user is signed in and licensed, and ThisAddIn.IsNewApiVersion
        /// overrides that to false. Example: signed in, licensed and IsNewApiVersion false gives
        /// true; the same with IsNewApiVersion true gives false. The control argument is not read.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            bool isEnabled = false;
            if (ThisAddIn.Stat && ThisAddIn.isLicenced)
            {
                isEnabled = true;
            }
            else
            {
                isEnabled = false;
            }
            if (ThisAddIn.IsNewApiVersion)
            {
                isEnabled = false;
            }
            return isEnabled;
        }

        /// <summary>
        /// Returns the same result as GetEnabled for every control: each switch case sets true, so
        /// only ThisAddIn.Stat, ThisAddIn.isLicenced and ThisAddIn.IsNewApiVersion decide.
        /// </summary>
        public bool GetEnabledLogEmailMenu(IRibbonControl control)
        {
            bool isEnabled = true;
            if (ThisAddIn.Stat && ThisAddIn.isLicenced)
            {
                try
                {
                    switch (control.Id)
                    {

                        case "menu":
                            isEnabled = true;
                            break;
                        default:
                            isEnabled = true;
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                isEnabled = false;
            }
            if (ThisAddIn.IsNewApiVersion)
            {
                isEnabled = false;
            }
            return isEnabled;
        }

        /// <summary>
        /// Counts the selection only and does not check item types: any selected item gives true,
        /// and an empty or missing selection gives false. On an exception it returns true, so the
        /// caller is not blocked by a failed lookup.
        /// </summary>
        public static bool IsMailItemSelected()
        {
            CLogger.WriteLog(ELogLevel.INFO, "IsMailItemSelected (ManagementRibbon class) - Begin");
            bool isMailItemSelected = true;
            Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;
            try
            {
                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                {
                    isMailItemSelected = true;
                }
                else
                {
                    isMailItemSelected = false;
                }
            }
            catch (Exception exc)
            {
                isMailItemSelected = true;
                CLogger.WriteLog(ELogLevel.ERROR, "IsMailItemSelected (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "IsMailItemSelected (ManagementRibbon class) - End");
            return isMailItemSelected;
        }

        /// <summary>
        /// Data shape with two string properties, status and msg.
        /// </summary>
        public class LogoutMSG
        {
            public string status { get; set; }
            public string msg { get; set; }
        }


        /// <summary>
        /// Signs the user out. The clearing runs only when a key is stored and the XML file exists:
        /// the user ID and key are blanked both in the file and in memory, the given message is
        /// shown, and ThisAddIn.Stat becomes false. The ribbon is invalidated in every case, so
        /// captions and enabled states are asked for again.
        /// </summary>
        public void Logout_click(string MessageToShow)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Logout_click (ManagementRibbon class) - Begin");
            try
            {
                string responseJSON = string.Empty;
                if (!ThisAddIn.userKey.Equals(""))
                {
                    // A missing XML file skips everything, including setting ThisAddIn.Stat to
                    // false, so the user stays signed in.
                    if (File.Exists(ThisAddIn.pathXMLFile))
                    {

                        // The stored ID and key are cleared in the file first, then in memory, so
                        // a restart does not sign the user back in.
                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", string.Empty, false);
                        ThisAddIn.userId = string.Empty;

                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", string.Empty, false);
                        ThisAddIn.userKey = string.Empty;
                        OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(MessageToShow, MessageTypeEnum.warning);
                        OTAmessageBoxWebform.Show();
                        // Set after the message is shown, so getLabel reads "Sign In" on the next
                        // refresh.
                        ThisAddIn.Stat = false;
                    }

                }
                // Needs Ribbon_Load to have run; if ribbon is still null the exception is only
                // logged.
                ribbon.Invalidate();
            }
            catch (Exception exc)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Logout_click (ManagementRibbon class) - Exception:" + exc.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "Logout_click (ManagementRibbon class) - End");
        }

        /// <summary>
        /// True only when exactly one item is selected, it is a MailItem, and its "OTACases" user
        /// property is non-empty. Every other case, including an error, gives false.
        /// </summary>
        public bool IsLinkedTiCase(IRibbonControl control)
        {
            try
            {
                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;

                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)
                {
                    if (explorer.Selection.Count == 1)

                    //single mailitem
                    {

                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)

                        {

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");
                            if (OTA_CasesInfo.Equals(""))
                            {

                                return false;

                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + ex.Message);

                return false;

            }

        }
        public static void Updates_click()
        {
        }
        /// <summary>
        /// Runs the HTTP update check with the address from the OTAUpdateUrl node and false as the
        /// second argument to CheckForUpdates.
        /// </summary>
        public static void openAC()
        {
            HttpUpdate hUpdate = new HttpUpdate();

            string URI = "";


            URI = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", false);

            hUpdate.CheckForUpdates(URI, false);

        }
        private static void WorkerMethodLoadingCheckForUpdate(object sender, Cybeno.WaitWindowEventArgs e)
        {

        }

        /// <summary>
        /// Caption callback that only knows "openCase", which gets the "label_activity" text; every
        /// other tag gets an empty caption.
        /// </summary>
        public string Customlabel(IRibbonControl control)
        {
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));

            switch (control.Tag)
            {
                case "openCase":
                    return lang.get("label_activity");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Starts whatever the control's Tag holds, for example a web address set in the ribbon
        /// XML. A failure is logged.
        /// </summary>
        public void OnAction(IRibbonControl control)
        {
            // Like GetAction, nothing is started unless the OTAStatus node reads exactly "1".
            Language lang = new Language(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "SelectedLanguage", false));
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus", false) != "1")
            {

                OTAMessageBoxWebForm OTAmessageBoxWebform = new OTAMessageBoxWebForm(lang.get("Alert_OTA_is_not_loaded_yet"), MessageTypeEnum.warning);
                OTAmessageBoxWebform.Show();
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start(control.Tag);
                }

                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "OnAction (ManagementRibbon class) - Error: " + ex.Message);
                }
            }

        }
        /// <summary>
        /// Returns the text before the first hyphen, or an empty string. Examples: "abc-def" gives
        /// "abc", "abc" gives "" because IndexOf returns -1, and "-x" gives "" because the hyphen
        /// at index 0 fails the index &gt; 0 test. The argument must not be null.
        /// </summary>
        public static string sep(string s)
        {

            int index = s.IndexOf("-");

            if (index > 0)

            {

                return s.Substring(0, index);

            }
            else
                return "";

        }



        /// <summary>
        /// Returns the type of the single linked case on the one selected mail. It returns an empty
        /// string when there are several links, no link, more than one selected item, a non-mail
        /// item, or an error.
        /// </summary>
        private string GetCaseType()

        {

            string type = string.Empty;

            try

            {

                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();

                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;



                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)

                {

                    if (explorer.Selection.Count == 1)

                    //single mailitem

                    {

                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)

                        {

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");

                            if (!OTA_CasesInfo.Equals(""))
                            {

                                string CasesInfo = Helpers.serializeJson(OTA_CasesInfo);

                                var Cases = new JavaScriptSerializer()

                                .Deserialize<App4legal.Model.Classes.Cases>(CasesInfo);

                                // Two or more links give no single type, so the empty string is
                                // returned.
                                if (Cases.data.Count > 1)

                                {

                                    type = "";

                                }

                                else

                                {



                                    // With one entry, its type is the result.
                                    App4legal.Model.Classes.UrlName urlName = Cases.data[0];

                                    type = urlName.type;

                                }

                            }

                            else

                            {

                                type = "";

                            }

                        }

                    }
                }

            }

            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + ex.Message);

                type = "";

            }

            return type;

        }

        /// <summary>
        /// Picks an image by Tag for callbacks that show a case kind. Both the empty tag and any
        /// unknown tag give OTAViewCase, and "openCase" gives activity48, a different image from
        /// the one GetImage returns for the same tag.
        /// </summary>
        public Bitmap GetImageByType(IRibbonControl control)
        {
            Bitmap image = null;
            switch (control.Tag)
            {
                case "CaseNote":
                    image = new Bitmap(Properties.Resources.Note);
                    break;
                case "IP":
                    image = new Bitmap(Properties.Resources.IPCase);
                    break;
                case "LegalMatter":
                    image = new Bitmap(Properties.Resources.Legal);
                    break;
                case "Litigation":
                    image = new Bitmap(Properties.Resources.Litigation);
                    break;
                case "":
                    image = new Bitmap(Properties.Resources.OTAViewCase);
                    break;
                case "openCase":
                    image = new Bitmap(Properties.Resources.activity48);
                    break;
                default:
                    image = new Bitmap(Properties.Resources.OTAViewCase);
                    break;

            }
            return image;
        }
        /// <summary>
        /// Only "openCase" gets a dynamic supertip from OpenCaseSuperTip; other tags get an empty
        /// string.
        /// </summary>
        public string GetopenCaseSuperTip(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "openCase":
                    return OpenCaseSuperTip();

                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Builds the supertip from the one selected mail's links. A single link gives its name, an
        /// empty property gives "View Logged Case", and several links, several selected items, a
        /// non-mail item or an error leave the tip empty.
        /// </summary>
        private string OpenCaseSuperTip()

        {

            string Supertip = string.Empty;

            try

            {

                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();

                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;



                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)

                {

                    if (explorer.Selection.Count == 1)

                    //single mailitem

                    {

                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)

                        {

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");

                            if (!OTA_CasesInfo.Equals(""))

                            {

                                string CasesInfo = Helpers.serializeJson(OTA_CasesInfo);

                                var Cases = new JavaScriptSerializer()

                                .Deserialize<App4legal.Model.Classes.Cases>(CasesInfo);

                                // The empty block leaves the tip empty when more than one case is
                                // linked.
                                if (Cases.data.Count > 1)

                                {
                                }

                                else

                                {

                                    App4legal.Model.Classes.UrlName urlName = Cases.data[0];

                                    Supertip = urlName.name;



                                }
                            }
                            else

                            {

                                Supertip = "View Logged Case";

                            }

                        }

                    }
                }

            }

            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + ex.Message);

            }

            return Supertip;

        }
        /// <summary>
        /// Builds a label from the single linked case's url by taking the text after its last
        /// slash. Example: a url ending in "/42" gives "View Logged Case C42", while a url ending
        /// in "/" gives "View Logged Case C". Several links or an empty selection leave the text
        /// empty; most other cases give "View Logged Case".
        /// </summary>
        private string OpenCaseLabel()
        {

            string Supertip = string.Empty;

            try

            {

                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();

                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;



                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)

                {

                    if (explorer.Selection.Count == 1)

                    //single mailitem

                    {

                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)

                        {

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");

                            if (!OTA_CasesInfo.Equals(""))
                            {
                                string CasesInfo = Helpers.serializeJson(OTA_CasesInfo);

                                var Cases = new JavaScriptSerializer()
                                .Deserialize<App4legal.Model.Classes.Cases>(CasesInfo);

                                if (Cases.data.Count > 1)
                                {

                                }

                                else
                                {
                                    App4legal.Model.Classes.UrlName urlName = Cases.data[0];
                                    // Split keeps empty parts, so Last returns an empty string
                                    // when the url ends with a slash.
                                    string[] Splitbyslash = urlName.url.Split('/');
                                    Supertip = "View Logged Case C" + Splitbyslash.Last();


                                }
                            }
                            else

                            {
                                Supertip = "View Logged Case";
                            }

                        }
                        else
                        {
                            Supertip = "View Logged Case";
                        }

                    }
                    else
                    {
                        Supertip = "View Logged Case";
                    }





                }

            }

            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + ex.Message);

            }

            return Supertip;

        }
        /// <summary>
        /// Enables the open-case button only when exactly one MailItem is selected and its
        /// "OTACases" property parses to at least one entry; every other case, including a parse
        /// error, gives false.
        /// </summary>
        public bool OpenCaseButtonEnabled(IRibbonControl control)

        {

            bool isEnabled = false;

            try

            {

                Microsoft.Office.Interop.Outlook.Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();

                Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;



                if (explorer != null && explorer.Selection != null && explorer.Selection.Count > 0)

                {

                    if (explorer.Selection.Count == 1)

                    //single mailitem

                    {

                        object item = explorer.Selection[1];

                        if (item is Microsoft.Office.Interop.Outlook.MailItem)

                        {

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;

                            string OTA_CasesInfo = Helpers.GetUserProperty(mailItem, "OTACases");

                            if (!OTA_CasesInfo.Equals(""))

                            {

                                string CasesInfo = Helpers.serializeJson(OTA_CasesInfo);

                                var Cases = new JavaScriptSerializer()

                                .Deserialize<App4legal.Model.Classes.Cases>(CasesInfo);

                                if (Cases.data.Count > 0)

                                {

                                    isEnabled = true;

                                }

                                else

                                {

                                    isEnabled = false;

                                }

                            }

                            else

                            {

                                isEnabled = false;

                            }

                        }

                    }
                }

            }

            catch (Exception ex)

            {
                CLogger.WriteLog(ELogLevel.ERROR, "Error in loading mail message " + ex.Message);

                isEnabled = false;

            }

            return isEnabled;

        }

        /// <summary>
        /// Finds an embedded resource by name, ignoring case, and returns its whole text. The first
        /// match is read to the end and returned. With no match, null is returned, which
        /// GetCustomUI passes straight on to Office.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {

            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            string[] resourceNames = asm.GetManifestResourceNames();

            for (int i = 0; i < resourceNames.Length; ++i)

            {

                // OrdinalIgnoreCase matches names character by character without culture rules, so
                // "x.MAINRIBBON.XML" matches "x.MainRibbon.xml".
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)

                {

                    // Disposing the reader at the end of the using block also closes the resource
                    // stream it wraps.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))

                    {

                        if (resourceReader != null)

                        {

                            return resourceReader.ReadToEnd();

                        }

                    }

                }

            }

            return null;

        }
    }
}
