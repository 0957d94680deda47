/*
 * Tests the ribbon class after loading it. The first test checks, for three ribbon IDs, that every
 * callback named in the ribbon XML resolves to a method with the parameters its control passes.
 * The other tests check that the contract action opens a task pane page or a form depending on
 * isReactSupported, and that sign-out clears stored credentials. Each test instance loads the
 * ribbon in its constructor and resets shared static state in Dispose.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Xunit;

namespace Tests
{
    public class RibbonTests : IDisposable
    {
        private readonly ManagementRibbon ribbon = new ManagementRibbon();
        private readonly StandInRibbonUI ribbonUI = new StandInRibbonUI();

        public RibbonTests()
        {
            // The environment is started before Ribbon_Load; Stat is set true so that the sign-out
            // test can show that LogoutID turns it false.
            TestEnvironment.StartedAddIn();
            ribbon.Ribbon_Load(ribbonUI);
            ThisAddIn.Stat = true;
        }

        public void Dispose()
        {
            // These flags are static and outlive each test instance, so they are reset here.
            // OpenForms is copied to a list first because closing a form removes it from the
            // collection being enumerated.
            ThisAddIn.Stat = false;
            ThisAddIn.isReactSupported = false;
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
        }

        [Theory]
        [InlineData("Microsoft.Outlook.Explorer")]
        [InlineData("Microsoft.Outlook.Mail.Read")]
        [InlineData("Microsoft.Outlook.Mail.Compose")]
        public void EveryRibbonCallbackExistsWithTheSignatureItsControlNeeds(string ribbonId)
        {
            XDocument customUI = XDocument.Parse(ribbon.GetCustomUI(ribbonId));
            Assert.Equal("Ribbon_Load", (string)customUI.Root.Attribute("onLoad"));
            Assert.NotNull(typeof(ManagementRibbon).GetMethod("Ribbon_Load", new[] { typeof(IRibbonUI) }));

            string[] callbacks = { "onAction", "getLabel", "getEnabled", "getImage", "getVisible", "getSupertip" };
            // Flattens each callback attribute into an element/attribute/method triple; for
            // example, a button with onAction="X" yields (button, onAction, X).
            var bindings = customUI.Descendants().SelectMany(e => e.Attributes().Where(a => callbacks.Contains(a.Name.LocalName)).Select(a => new { Element = e.Name.LocalName, Attribute = a.Name.LocalName, Method = a.Value })).ToList();
            Assert.NotEmpty(bindings);
            foreach (var binding in bindings)
            {
                // For toggleButton and checkBox, onAction also receives the pressed state, so the
                // method needs (IRibbonControl, bool). Every other binding here takes only
                // IRibbonControl.
                bool pressedArgument = binding.Attribute == "onAction" && (binding.Element == "toggleButton" || binding.Element == "checkBox");
                Type[] parameters = pressedArgument ? new[] { typeof(IRibbonControl), typeof(bool) } : new[] { typeof(IRibbonControl) };
                MethodInfo method = typeof(ManagementRibbon).GetMethod(binding.Method, parameters);
                Assert.True(method != null, binding.Element + " " + binding.Attribute + "=" + binding.Method + " has no matching method");
            }
        }

        [Fact]
        public void TaskPanePathOpensThePageWithTheSelectedMail()
        {
            TestEnvironment.SelectedMail();
            // With this flag true, the contract action shows the single custom task pane instead
            // of a form, pointed at the contract page for one selected mail.
            ThisAddIn.isReactSupported = true;

            ribbon.GetAction(new StandInRibbonControl("ContractForm_mailID", "ContractForm_mailID", OutlookStandIn.Current.Explorer));

            Microsoft.Office.Tools.CustomTaskPane pane = Globals.ThisAddIn.CustomTaskPanes.Single();
            Assert.True(pane.Visible);
            Assert.EndsWith("/contract?email=single", ((MyUserControl)pane.Control).Address);
            Assert.Equal("contract", ThisAddIn.lastPageVisited);
        }

        [Fact]
        public void OlderPathOpensTheRecordFormForTheSelectedMail()
        {
            // isReactSupported is still false because Dispose resets it, so the same control ID
            // opens exactly one AddContract form.
            TestEnvironment.SelectedMail();

            ribbon.GetAction(new StandInRibbonControl("ContractForm_mailID", "ContractForm_mailID", OutlookStandIn.Current.Explorer));

            Assert.Single(System.Windows.Forms.Application.OpenForms.OfType<AddContract>());
        }

        [Fact]
        public void SignOutClearsTheStoredKeyAndUserId()
        {
            // Seeds both XML nodes and userKey so the assertions prove that LogoutID empties them.
            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", "key-1");
            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", "7");
            ThisAddIn.userKey = "key-1";

            ribbon.GetAction(new StandInRibbonControl("LogoutID", "LogoutID", OutlookStandIn.Current.Explorer));

            Assert.Equal("", XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey"));
            Assert.Equal("", XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID"));
            Assert.False(ThisAddIn.Stat);
        }
    }
}
