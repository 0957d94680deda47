using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// A message and the block message (why the add-in is blocked), when given.
    /// </summary>
    public class OTAInformationMessageBoxWebForm : OTADialog
    {
        public OTAInformationMessageBoxWebForm(string message, string blockMsg) : base("App4Legal")
        {
            AddText(message);
            if (!string.IsNullOrEmpty(blockMsg))
            {
                AddText(blockMsg);
            }
            AddCloseButton();
        }
    }

    /// <summary>
    /// Offers the new version; its update button starts the download (httpDownloadingProgressbar,
    /// on its own thread).
    /// </summary>
    public class OTAUpdateMessageBoxWebForm : OTADialog
    {
        public OTAUpdateMessageBoxWebForm(string message, string newVersion, string blockMsg) : base(Translate("Check_for_Updates", "Check for Updates"))
        {
            AddText(message);
            AddText(ThisAddIn.version + " -> " + newVersion);
            if (!string.IsNullOrEmpty(blockMsg))
            {
                AddText(blockMsg);
            }
            AddButton(Translate("cancel", "Cancel"), (sender, e) => Close());
            AcceptButton = AddButton(Translate("update", "Update"), (sender, e) =>
            {
                CLogger.WriteLog(ELogLevel.INFO, "OTAUpdateMessageBoxWebForm - update to " + newVersion);
                new DomManipulationDotnetInterop().startDownloadingNewVersion();
                Close();
            });
        }
    }

    /// <summary>
    /// Shown by Helpers.OpenForm instead of the form it is given when another window is already
    /// open: asks, then shows that form or drops it.
    /// </summary>
    public class OTAMultiFormWebForm : OTADialog
    {
        public OTAMultiFormWebForm(Form form) : base("App4Legal")
        {
            AddText(Translate("Alert_another_window_is_open", "Another App4Legal window is already open. Open this one as well?"));
            AddButton(Translate("cancel", "Cancel"), (sender, e) =>
            {
                form.Dispose();
                Close();
            });
            AcceptButton = AddButton(Translate("ok", "OK"), (sender, e) =>
            {
                Close();
                form.Show();
            });
        }
    }

    /// <summary>
    /// Says that the App4Legal server could not be reached.
    /// </summary>
    public class ConnErrorForm : OTADialog
    {
        public ConnErrorForm() : base("App4Legal")
        {
            Icon = System.Drawing.SystemIcons.Error;
            AddText(Translate("Alert_connection_error", "The App4Legal server could not be reached. Check your connection and the App4Legal URL:"));
            AddText(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false));
            AddCloseButton();
        }
    }

    /// <summary>
    /// The add-in's name and version.
    /// </summary>
    public class AboutWebForm : OTADialog
    {
        public AboutWebForm() : base(Translate("about_OTA", "About"))
        {
            AddText("App4Legal Connect for Outlook");
            AddText(Translate("version", "Version") + " " + ThisAddIn.version);
            AddCloseButton();
        }
    }

    /// <summary>
    /// The running version, and the newer one when the update check found it.
    /// </summary>
    public class OTAWhatsNewWebForm : OTADialog
    {
        public OTAWhatsNewWebForm() : base(Translate("whats_new", "What's new"))
        {
            AddText(Translate("version", "Version") + " " + ThisAddIn.version);
            if (ThisAddIn.IsUpdateFound)
            {
                AddText(Translate("Alert_New_OTA_version_detected_updatenow", "A new version is available") + " " + ThisAddIn.newVersion);
            }
            AddCloseButton();
        }
    }

    /// <summary>
    /// Shown by AddCompanyV8 instead of its success message when the reply to the save lists
    /// money accounts: the new record with its link, and those accounts.
    /// </summary>
    public class AddAccount : OTAMessageBoxWebForm
    {
        public AddAccount(string json, string category, string moduleName) : this((JObject)JObject.Parse(json)["success"]["data"], moduleName)
        {
        }

        private AddAccount(JObject data, string moduleName)
            : base(Translate("Alert_New_Company_added_successfully", "The company was added."), MessageTypeEnum.success,
                  (FormNameEnum)System.Enum.Parse(typeof(FormNameEnum), moduleName), (string)data[moduleName + "_id"], null)
        {
            ClientSize = new System.Drawing.Size(440, 320);
            AddText(Translate("money_accounts", "Money accounts:"));
            ListBox accounts = AddLine(new ListBox { Width = 400, Height = 100 });
            foreach (JToken account in data["money_accounts"])
            {
                JToken value = account is JProperty ? ((JProperty)account).Value : account;
                JToken name = value is JObject ? value["name"] ?? value["id"] : value;
                accounts.Items.Add(name == null ? string.Empty : name.ToString());
            }
        }
    }
}
