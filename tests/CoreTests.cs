/*
 * Checks the add-in's basic services one at a time. These are the files startup writes, the XML
 * node reader and writer, and version comparison. Also covered are reading the Outlook selection,
 * saving a mail as .eml, the page's mail and rule data, and the language files. The constructor
 * only starts the add-in. Tests that need a mail take it from TestEnvironment.SelectedMail. A test
 * that turns Stat on turns it off again in finally, because other tests read the same static flag.
 */
using System.IO;
using System.Linq;
using A4O_MailItem_Class;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        public CoreTests()
        {
            TestEnvironment.StartedAddIn();
        }

        [Fact]
        public void StartUpCreatesTheConfigLanguageAndWebResourceFiles()
        {
            // Startup writes the log path the add-in holds into the config file, so the two
            // readings match.
            Assert.Equal(ThisAddIn.pathLogFile, XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalLogFilePath"));
            // A newly written config starts with the light theme.
            Assert.Equal("light", XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "outlookTheme"));
            Assert.False(string.IsNullOrEmpty(XMLParser.ReadTextNode(ThisAddIn.OutlookVerPath, "OutlookVersion")));
            Assert.True(File.Exists(ThisAddIn.langpath + "English.resx"));
            Assert.True(File.Exists(Path.Combine(ThisAddIn.WebResourcePath, "aui", "images", "clearicon.png")));
            Assert.True(ThisAddIn.newResourcesFolderExists);
            // Startup leaves Stat false, so no one counts as signed in until a sign-in sets it.
            Assert.False(ThisAddIn.Stat);
            Assert.Equal("http://127.0.0.1:8085/", XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "HostedAppURL"));

            Helpers.GetOutlookVersionAtFirstRun();
            Assert.Equal("2016", XMLParser.ReadTextNode(ThisAddIn.OutlookVerPath, "OutlookVersion"));
        }

        [Fact]
        public void XmlNodesRoundTripAndProtectedValuesAreNotStoredInPlainText()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            // The trailing true stores Email in a protected form. Reading it back needs the same
            // flag, and the plain text never appears in the file, as the assertion below shows.
            XMLParser.ChangeXmlNode(file, "Email", "ann@example.com", true);
            // Both nodes go into the same random file, which the first call has to create.
            XMLParser.ChangeXmlNode(file, "InstanceType", "0");

            Assert.Equal("ann@example.com", XMLParser.ReadTextNode(file, "Email", true));
            Assert.Equal("0", XMLParser.ReadTextNode(file, "InstanceType"));
            Assert.DoesNotContain("ann@example.com", File.ReadAllText(file));
            // A node that is not in the file reads as an empty string, not null.
            Assert.Equal("", XMLParser.ReadTextNode(file, "Missing"));
        }

        [Fact]
        public void IsNewerVersionComparesNumericallyAndRejectsBadInput()
        {
            // The parts compare as numbers, so 10 beats 9 where a text comparison would put 1.10
            // before 1.9. Equal versions and unparseable input both give false.
            Assert.True(Helpers.IsNewerVersion("1.9.0", "1.10.0"));
            Assert.False(Helpers.IsNewerVersion("1.10.0", "1.9.0"));
            Assert.False(Helpers.IsNewerVersion("1.0.0", "1.0.0"));
            Assert.False(Helpers.IsNewerVersion("1.0.0", "not a version"));
        }

        [Fact]
        public void GetSelectedEmailsActivatesOutlookThroughItsClsid()
        {
            // The contacts folder is passed to Select along with the mail, yet GetSelectedEmails
            // yields only the one mail's EntryID.
            MailItem mail = TestEnvironment.SelectedMail();
            OutlookStandIn.Current.Select(mail, OutlookStandIn.Current.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts));

            Assert.Equal(new[] { mail.EntryID }, MailItemHelper.GetSelectedEmails().Select(m => m.EntryID));
        }

        [Fact]
        public void SaveEmailAsAttachmentWebWritesTheMailAsAnEmlFile()
        {
            MailItem mail = TestEnvironment.SelectedMail();
            // The temp folder is emptied first, so the single file found afterwards must be the
            // one this save wrote.
            MailItemHelper.DeleteFilesInTempDirectory();

            Helpers.SaveEmailAsAttachmentWeb(mail);

            string saved = Directory.GetFiles(ThisAddIn.pathTemporaryDirectory).Single();
            Assert.Equal(".eml", Path.GetExtension(saved));
            string message = File.ReadAllText(saved);
            Assert.Contains("Subject: Contract review", message);
            Assert.Contains("From: Ann Smith <ann@example.com>", message);
        }

        [Fact]
        public void GetEmailContentDescribesTheSelectedMailOnlyWhenSignedIn()
        {
            TestEnvironment.SelectedMail();
            DomManipulationDotnetInterop interop = new DomManipulationDotnetInterop();
            // With Stat false, getEmailContent returns null instead of describing the mail.
            ThisAddIn.Stat = false;
            Assert.Null(interop.getEmailContent());

            ThisAddIn.Stat = true;
            try
            {
                // The result is a JSON object whose dataList has one entry per selected mail. From
                // is an object with emailAddress, and To and CC are arrays of such objects.
                JObject mail = (JObject)JObject.Parse(interop.getEmailContent())["dataList"][0];
                Assert.Equal("Contract review", (string)mail["Subject"]);
                Assert.Equal("ann@example.com", (string)mail["From"]["emailAddress"]);
                Assert.Equal("bob@example.com", (string)mail["To"][0]["emailAddress"]);
                Assert.Equal("cy@example.com", (string)mail["CC"][0]["emailAddress"]);

                // Each selected mail lists its own attachments, one without a content id among them.
                string brief = Path.Combine(Path.GetTempPath(), "brief.txt"), draft = Path.Combine(Path.GetTempPath(), "draft.txt");
                File.WriteAllText(brief, "Brief");
                File.WriteAllText(draft, "Draft");
                MailItem first = OutlookStandIn.Current.AddInboxMail("ann@example.com", "bob@example.com", "First", "One", null, null, null, brief);
                MailItem second = OutlookStandIn.Current.AddInboxMail("ann@example.com", "bob@example.com", "Second", "Two", null, null, null, draft);
                ((AttachmentClass)second.Attachments[1]).ContentId = null;
                OutlookStandIn.Current.Select(first, second);
                // Entries follow the selection order, and each one lists only its own mail's file.
                Assert.Equal(new[] { "brief.txt", "draft.txt" }, JObject.Parse(interop.getEmailContent())["dataList"].Select(m => (string)m["emailAttachments"][0]["name"]));
            }
            finally
            {
                // Stat is static and shared by every test, so it is cleared whether or not the
                // assertions pass.
                ThisAddIn.Stat = false;
            }
        }

        [Fact]
        public void RulesAreStoredListedAndRemoved()
        {
            DomManipulationDotnetInterop interop = new DomManipulationDotnetInterop();
            Assert.True(interop.setRulesData("{\"guid\":\"r1\",\"ruleName\":\"Court mail\",\"moduleType\":\"litigation\",\"newItem\":\"yes\",\"sender\":[\"court.example\"],\"showSender\":true}"));
            Assert.True(interop.setRulesData("{\"guid\":\"r2\",\"ruleName\":\"Deals\",\"moduleType\":\"contract\",\"newItem\":\"yes\",\"subject\":[\"deal\"],\"showSubject\":true}"));

            JArray rules = JArray.Parse(interop.getRulesData());
            // getRulesData lists the newest rule first, so r2, stored second, comes before r1.
            Assert.Equal(new[] { "r2", "r1" }, rules.Select(r => (string)r["guid"]));
            Assert.Equal("court.example", (string)rules[1]["sender"][0]);

            interop.removeRulesData("r2");
            interop.removeRulesData("r1");
            // After both removals the list is an empty JSON array, so it still parses.
            Assert.Empty(JArray.Parse(interop.getRulesData()));
        }

        [Fact]
        public void LanguageReadsTheSelectedLanguageFileAndFallsBackToEnglish()
        {
            Language english = new Language("English");
            Assert.False(string.IsNullOrEmpty(english.get("PleaseSelectAnEmail")));
            Assert.Equal(english.get("PleaseSelectAnEmail"), new Language("Klingon").get("PleaseSelectAnEmail"));
            // The French file's text comes back with its accents intact.
            Assert.Equal("Veuillez sélectionner un e-mail.", new Language("French").get("PleaseSelectAnEmail"));
        }
    }
}
