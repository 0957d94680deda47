using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The add-in keeps its files under the user's application-data folder; tests point that
    /// folder at a fresh temporary one before the add-in is first touched, and register the
    /// Outlook stand-in's classes as the host does.
    /// </summary>
    public static class TestEnvironment
    {
        private static ThisAddIn addIn;

        static TestEnvironment()
        {
            string folder = Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            StandInCom.Register();
        }

        /// <summary>The add-in, started once as Outlook starts it.</summary>
        public static ThisAddIn StartedAddIn()
        {
            if (addIn == null)
            {
                addIn = new ThisAddIn();
                addIn.RunStartup();
            }
            return addIn;
        }

        /// <summary>A fresh Outlook with one selected Inbox mail.</summary>
        public static MailItem SelectedMail(params string[] attachmentFiles)
        {
            OutlookStandIn outlook = OutlookStandIn.Reset();
            MailItem mail = outlook.AddInboxMail("Ann Smith <ann@example.com>", "Bob <bob@example.com>", "Contract review", "Please review.", "<p>Please review.</p>", "Cy <cy@example.com>", null, attachmentFiles);
            outlook.Select(mail);
            return mail;
        }
    }
}
