using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookHost;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestFramework("Tests.TestFramework", "Tests")]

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

        /// <summary>Runs the action, closing each message box it shows as the user does with OK.</summary>
        public static void ClickingOk(Action action)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Modal)?.Close();
                timer.Start();
                action();
            }
        }
    }

    /// <summary>
    /// xunit's test framework, made before any test class is loaded. The add-in's folders are
    /// fixed when ThisAddIn is first touched, which Mono may do while it compiles a method naming
    /// it, before that method runs: so the test folder is set up here, first.
    /// </summary>
    public class TestFramework : XunitTestFramework
    {
        public TestFramework(IMessageSink messageSink) : base(messageSink)
        {
            RuntimeHelpers.RunClassConstructor(typeof(TestEnvironment).TypeHandle);
        }
    }
}
