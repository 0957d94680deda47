using System.IO;
using System.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookHost;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void StartRunsTheAddInStartupAndLoadsItsExplorerRibbon()
        {
            TestEnvironment.SelectedMail();
            var host = new Host(new StringWriter());

            host.Start();

            // ThisAddIn_Startup ran on the stand-in application.
            Assert.Same(host.AddIn.Application, ThisAddIn.m_Application);
            Assert.True(File.Exists(ThisAddIn.pathConfigFile));
            // The explorer ribbon XML came from GetCustomUI and its onLoad, Ribbon_Load, got the host's IRibbonUI.
            Assert.Contains("onLoad=\"Ribbon_Load\"", host.ExplorerRibbon.Xml);
            Assert.Same(host.ExplorerRibbon.UI, ThisAddIn.ribbonInstance);
            // A label callback named in the XML answers.
            RibbonControlInfo litigation = host.ExplorerRibbon.Controls.Single(c => c.Id == "LitigationCaseID");
            Assert.Equal("labels", litigation.GetLabel);
            Assert.False(string.IsNullOrEmpty(host.ExplorerRibbon.Label(litigation)));
        }
    }
}
