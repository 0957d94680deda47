using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// A window showing one page of the hosted web app in a MyBrowser, with a
    /// DomManipulationDotnetInterop as the page's window.external. A mail or mails given to the
    /// form are handed to the interop as ManagementRibbon.navigateToTaskPane does, and the query
    /// that describes them is added to the page.
    /// </summary>
    public class OTAWebForm : Form
    {
        private readonly MyBrowser browser = new MyBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
        private readonly string url;

        /// <summary>
        /// Opens an address: a web app page built by one of the Page methods, or a full address
        /// such as a sign-in address.
        /// </summary>
        public OTAWebForm(string url)
        {
            this.url = url;
            Text = "App4Legal Connect for Outlook";
            ClientSize = new System.Drawing.Size(900, 680);
            StartPosition = FormStartPosition.CenterScreen;
            try
            {
                browser.ObjectForScripting = new DomManipulationDotnetInterop();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "OTAWebForm - ObjectForScripting - Error: " + ex.Message);
            }
            Controls.Add(browser);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CLogger.WriteLog(ELogLevel.INFO, GetType().Name + " - Navigate: " + url);
            try
            {
                browser.Navigate(url);
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, GetType().Name + " - Navigate - Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The address of a page with no mail.
        /// </summary>
        protected static string Page(string page)
        {
            return MyUserControl.PageUrl(page);
        }

        /// <summary>
        /// The address of a page for one mail, handed to the interop as the task pane does for an
        /// opened mail.
        /// </summary>
        protected static string Page(string page, MailItem mailItem, bool IsContextMenu)
        {
            ManagementRibbon.openMailItemInSingleThread = mailItem;
            DomManipulationDotnetInterop.openEmailItemThread = mailItem;
            return Page(page + DomManipulationDotnetInterop.GetParamsOpenEmailThread(page, mailItem), IsContextMenu);
        }

        /// <summary>
        /// The address of a page for the selected mails (two to ten). GetParams saves the explorer
        /// selection, which is where the ribbon took the list from.
        /// </summary>
        protected static string Page(string page, List<MailItem> items, bool IsContextMenu)
        {
            string parameters = DomManipulationDotnetInterop.GetParams(page);
            DomManipulationDotnetInterop.currentSelectedMails = items;
            return Page(page + parameters, IsContextMenu);
        }

        /// <summary>
        /// Forms opened from the context menu add "email=text", as the context-menu task pane
        /// routes do.
        /// </summary>
        private static string Page(string pageAndParameters, bool IsContextMenu)
        {
            if (IsContextMenu)
            {
                pageAndParameters += (pageAndParameters.Contains("?") ? "&" : "?") + "email=text";
            }
            return MyUserControl.PageUrl(pageAndParameters);
        }
    }
}
