/*
 * Runs the Outlook add-in's start-up and shutdown, and turns new Inbox mail into records through
 * stored automation rules. Start-up creates the per-user folders, writes a default config file on
 * first run, sets up logging and runs the helper steps in a fixed order. It then reads the stored
 * sign-in key, checks for updates when signed in, and hooks the Inbox. Many static fields here
 * hold paths and session flags that the rest of the add-in reads and writes directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Automation;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The add-in class Outlook starts. It holds the add-in's folders and files, its signed-in
    /// state, and runs the start-up work in order.
    /// </summary>
    public partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        /// <summary>
        /// Every path below is built from this per-user roaming folder, so moving it moves all of
        /// the add-in's files.
        /// </summary>
        private static readonly string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "App4Legal");

        public static string pathConfigFile = Path.Combine(appDataFolder, "config.xml");
        public static string pathXMLFile = Path.Combine(appDataFolder, "profile.xml");
        public static string pathXMLCredentals = Path.Combine(appDataFolder, "credentials.xml");
        public static string pathXMLSettingsApp = Path.Combine(appDataFolder, "settingsApp.xml");
        public static string Versions = Path.Combine(appDataFolder, "versions.xml");
        public static string OutlookVerPath = Path.Combine(appDataFolder, "outlookVersion.xml");
        public static string WebResourcePath = Path.Combine(appDataFolder, "webresources");
        /// <summary>
        /// Folder paths that end in a separator are joined to file names by plain concatenation, as
        /// pathLogFile does with logFolderpath.
        /// </summary>
        public static string langpath = Path.Combine(appDataFolder, "lang") + Path.DirectorySeparatorChar;
        public static string temporary = Path.Combine(appDataFolder, "temp");
        public static string pathTemporaryDirectory = Path.Combine(appDataFolder, "attachments");
        public static string selectedEmailsTempPath = Path.Combine(appDataFolder, "selectedEmails") + Path.DirectorySeparatorChar;
        public static string logFolderpath = Path.Combine(appDataFolder, "logs") + Path.DirectorySeparatorChar;
        public static string DebuggerFolderPath = Path.Combine(appDataFolder, "debugger") + Path.DirectorySeparatorChar;
        public static string pathLogFile = logFolderpath + "App4LegalOutlook.log";

        public static string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        // The newest API this add-in knows: above 6.0, where CompanyForm_click opens AddCompanyV8.
        public static string ApiVersion = "6.1";
        public static string newVersion = string.Empty;

        /// <summary>
        /// True when a non-empty sign-in key was read from the profile file at start-up.
        /// </summary>
        public static bool Stat = false;
        public static string userKey = string.Empty;
        public static string userId;
        public static bool isReactSupported = false;
        public static bool IsNewWebApp = true;
        public static bool IsNewApiVersion = false;
        public static bool IsApiVersionAbove2 = false;
        public static bool IsApiVersionAbove3 = false;
        public static bool IsUpdateFound = false;
        public static bool isLicenced = false;
        public static bool BlockUserAction = false;
        public static string A4OLicenseMsg = string.Empty;
        public static string A4OBlockMsg = string.Empty;
        public static bool newResourcesFolderExists = false;
        public static string lastPageVisited = string.Empty;
        public static string previousPageVisited = string.Empty;
        public static string themeObj = string.Empty;
        public static IRibbonUI ribbonInstance;
        public static Microsoft.Office.Interop.Outlook.Application m_Application;
        // Held in a field: an Items object only a local refers to is collected, and its ItemAdd
        // handler with it.
        private Outlook.Items inboxItems;

        public ThisAddIn()
        {
            // Set before Startup runs, so static code can reach the instance as soon as Outlook
            // starts the add-in.
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            m_Application = Application;
            // CreateDirectory does nothing when a folder already exists, so this can run at every
            // start. It comes first because the config writes and the log setup below need these
            // folders.
            foreach (string folder in new[] { appDataFolder, logFolderpath, temporary, pathTemporaryDirectory, selectedEmailsTempPath, DebuggerFolderPath })
            {
                Directory.CreateDirectory(folder);
            }
            // Default values are written only when the config file is missing, so settings from
            // earlier runs are kept.
            if (!File.Exists(pathConfigFile))
            {
                XMLParser.ChangeXmlNode(pathConfigFile, "App4LegalURL", string.Empty);
                XMLParser.ChangeXmlNode(pathConfigFile, "App4LegalLogFilePath", pathLogFile);
                XMLParser.ChangeXmlNode(pathConfigFile, "AttachmentsTemporaryDirectoryPath", pathTemporaryDirectory);
            }
            Helpers.UpdateXMLogesPath();
            Logger.setup();
            // The first log line comes only after Logger.setup, and so after the config seeding
            // and the log-path update above it.
            CLogger.WriteLog(ELogLevel.INFO, "ThisAddIn_Startup - Begin");
            Helpers.UpdateXMlpathConfigFile();
            Helpers.forJalreTecPrivateInstance();
            Helpers.updateCloudInstanceUrlAfterMigration();
            Helpers.GetOutlookVersionAtFirstRun();
            Helpers.UpdateLangResourcesAtFirstRun();
            Helpers.checkNewResourcesFolderAvailablity();
            // Only this step has its own catch: its failure is logged and start-up goes on. An
            // exception from any of the other helper calls ends Startup early.
            try
            {
                Helpers.SetBrowserFeatureControl();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ThisAddIn_Startup - SetBrowserFeatureControl - Error: " + ex.Message);
            }

            userKey = XMLParser.ReadTextNode(pathXMLFile, "App4LegalKey");
            userId = XMLParser.ReadTextNode(pathXMLFile, "App4LegalLoginUserID");
            // Sign-in depends only on the key, so userId may be empty while Stat is true.
            Stat = !string.IsNullOrEmpty(userKey);
            isReactSupported = HelperModule.isWebView2Supported();
            // The web-version check, licence check and update check run only for a signed-in user.
            // The update check also needs an OTAUpdateUrl in the config.
            if (Stat)
            {
                Helpers.CheckWebIsNewerVersion();
                Helpers.checkOTALicence();
                string updateUrl = XMLParser.ReadTextNode(pathConfigFile, "OTAUpdateUrl");
                if (!string.IsNullOrEmpty(updateUrl))
                {
                    new HttpUpdate().CheckForUpdates(updateUrl, true);
                }
            }
            // Only the default Inbox is watched. Mail that arrives in other folders does not
            // trigger the rules.
            inboxItems = Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
            inboxItems.ItemAdd += InboxItems_ItemAdd;
            // The ribbon's buttons answer only once the add-in has loaded.
            XMLParser.ChangeXmlNode(pathConfigFile, "OTAStatus", "1");
            CLogger.WriteLog(ELogLevel.INFO, "ThisAddIn_Startup - End");
        }

        /// <summary>
        /// A new mail in the Inbox runs the automation rules, for a signed-in, licensed user only
        /// (the condition ManagementRibbon.GetEnabled enables the ribbon's controls on).
        /// </summary>
        private void InboxItems_ItemAdd(object Item)
        {
            // Items that are not MailItem fail the cast and are ignored. Stat and isLicenced are
            // read when each item arrives, so signing out or losing the licence stops the rules
            // straight away.
            Outlook.MailItem mail = Item as Outlook.MailItem;
            if (mail != null && Stat && isLicenced)
            {
                RunAutomationRules(mail);
            }
        }

        /// <summary>
        /// Each stored automation rule that matches the mail creates its record from the rule and
        /// the mail, or adds the mail as a note to the record of that type already linked to its
        /// conversation.
        /// </summary>
        internal static void RunAutomationRules(Outlook.MailItem mail)
        {
            // The rules are fetched and parsed again for every mail, so changes to them apply to
            // the next one. A null result is treated as an empty list. An exception while fetching
            // or parsing is not caught here and reaches the caller.
            List<AutomationRule> rules = JsonConvert.DeserializeObject<List<AutomationRule>>(new DomManipulationDotnetInterop().getRulesData());
            foreach (AutomationRule rule in rules ?? new List<AutomationRule>())
            {
                // Each rule has its own catch, so a failing rule is logged and the next rule still
                // runs. Every matching rule acts, so two matches for one mail give two actions.
                try
                {
                    if (!rule.Matches(mail))
                    {
                        continue;
                    }
                    CLogger.WriteLog(ELogLevel.INFO, "ThisAddIn - InboxItems_ItemAdd - rule " + rule.ruleName + " (" + rule.moduleType + ") matches: " + mail.Subject);
                    // When a rule has no assignee or team, the null-conditional gives null for
                    // assignedTo or provider_group_id. The arrival date is the mail's received
                    // time as four-digit year, two-digit month and two-digit day.
                    MatterClass matter = new MatterClass { case_type_id = rule.practiceArea, subject = mail.Subject, description = mail.Body, assignedTo = (string)rule.assignee?["id"],
                        caseArrivalDate = mail.ReceivedTime.ToString("yyyy-MM-dd"), externalizeLawyers = "no", provider_group_id = (string)rule.assignedTeam?["id"] };
                    // A moduleType that matches no case does nothing beyond the match already
                    // logged.
                    switch (rule.moduleType)
                    {
                        case "litigation":
                            new LitigationMatter(matter, mail).CreateNewMatter();
                            break;
                        case "corporate":
                        case "legal_matter":
                            new CorporateMatter(matter, mail).CreateNewMatter();
                            break;
                        case "contract":
                            // The contract takes its team and assignee from the matter object
                            // built above, so that object is built for every rule type.
                            new NewContract(new ContractClass { name = mail.Subject, description = mail.Body, type_id = rule.contractType, requester = rule.requester,
                                assigned_team_id = matter.provider_group_id, assignee_id = matter.assignedTo }, mail).CreateNewContract();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "ThisAddIn - InboxItems_ItemAdd - rule " + rule.ruleName + " - Error: " + ex.Message);
                }
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // Resets the "1" written at the end of start-up.
            XMLParser.ChangeXmlNode(pathConfigFile, "OTAStatus", "0");
            CLogger.WriteLog(ELogLevel.INFO, "ThisAddIn_Shutdown");
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Office calls this to get the ribbon, and a new ManagementRibbon is returned each
            // time.
            return new ManagementRibbon();
        }
    }

    internal sealed partial class Globals
    {
        /// <summary>
        /// Set in the ThisAddIn constructor.
        /// </summary>
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
