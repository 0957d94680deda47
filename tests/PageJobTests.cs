/*
 * Calls the jobs the task pane page asks of the add-in, each the way the page calls it. The jobs
 * cover compose helpers, account info, settings in the config, updates, log archives, sign-in
 * messages, pane closing, activity tags and staging selected mail. Tests that change the config,
 * profile or credentials files first copy their bytes with Keep, then put them back with Restore
 * in finally. A file that did not exist before is deleted, so the next test sees the files as they
 * were. Static fields of ThisAddIn that a test changes, such as userId, themeObj and
 * IsUpdateFound, are saved or reset the same way.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using A4O_MailItem_Class;
using Ionic.Zip;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Xunit;
using Forms = System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;

namespace Tests
{
    /// <summary>The jobs the task pane page calls on DomManipulationDotnetInterop, called as the page calls them.</summary>
    public class PageJobTests
    {
        public PageJobTests()
        {
            TestEnvironment.StartedAddIn();
        }

        /// <summary>
        /// Reads one node of the add-in's config file without the protection flag.
        /// </summary>
        static string Config(string node) => XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, node);

        /// <summary>
        /// A null result records that the file did not exist, and Restore turns that into a delete.
        /// </summary>
        static byte[] Keep(string file) => File.Exists(file) ? File.ReadAllBytes(file) : null;

        static void Restore(string file, byte[] kept)
        {
            if (kept == null) File.Delete(file);
            else File.WriteAllBytes(file, kept);
        }

        /// <summary>
        /// Builds one task activity as JSON. Only the guid and the subject built from it differ,
        /// and the guid is what the lists below are compared by.
        /// </summary>
        static string Activity(string guid) =>
            "{\"guid\":\"" + guid + "\",\"id\":\"1\",\"type\":\"task\",\"subject\":\"Task " + guid + "\",\"date\":\"2026-12-01\",\"priority\":\"high\"}";

        [Fact]
        public void ComposeHelpersReadTheSelectedTextAndAttachToTheOpenDraft()
        {
            MailItem mail = TestEnvironment.SelectedMail();
            OutlookStandIn outlook = OutlookStandIn.Current;
            DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();
            Assert.False(page.isReplyOrComposeEmail());
            ((ExplorerClass)outlook.Explorer).ActiveInlineResponse = new Application().CreateItem(OlItemType.olMailItem);
            // Assigning a new mail as the explorer's ActiveInlineResponse is enough to make the
            // check true.
            Assert.True(page.isReplyOrComposeEmail());

            ((Word.Document)outlook.OpenInspector(mail).WordEditor).Application.Selection.Text = "Fees &amp; costs";
            // The text is set on the Word selection of the mail's inspector. The entity &amp;
            // comes back as the word and with a space on each side. So "Fees " + " and " + "
            // costs" gives two spaces around it.
            Assert.Equal("Fees  and  costs", page.getSelectedTextFromEmail());

            // A new draft opened in an inspector is the mail AddAttachmentFromFile attaches to.
            // The call takes a file name and the file's content in base64.
            MailItem draft = (MailItem)new Application().CreateItem(OlItemType.olMailItem);
            outlook.OpenInspector(draft);
            Assert.Equal("success", page.AddAttachmentFromFile("signed.txt", Convert.ToBase64String(Encoding.UTF8.GetBytes("Signed copy"))));
            // Outlook collections start at index 1, so Attachments[1] is the only attachment. Its
            // saved bytes must decode back to the text that was sent.
            Assert.Equal("signed.txt", draft.Attachments[1].FileName);
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            draft.Attachments[1].SaveAsFile(copy);
            Assert.Equal("Signed copy", File.ReadAllText(copy));
            File.Delete(copy);
            Assert.Contains(draft, outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Cast<object>());

            // A name that climbs out of its folder with .. is refused with error, and nothing is
            // attached, so the count stays at 1.
            Assert.Equal("error", page.AddAttachmentFromFile("../outside.txt", Convert.ToBase64String(Encoding.UTF8.GetBytes("x"))));
            Assert.Equal(1, draft.Attachments.Count);
        }

        [Fact]
        public void GetCurrentUserInfoDescribesTheAccountOfTheCurrentFolder()
        {
            OutlookStandIn outlook = OutlookStandIn.Reset("Ann Smith", "ann@example.com");
            ((AccountClass)outlook.Account).DisplayName = "Work mail";

            // The account's display name was just changed, so the result shows that displayName
            // comes from the account while the address comes from the profile.
            JObject user = JObject.Parse(new DomManipulationDotnetInterop().GetCurrentUserInfo());

            Assert.Equal("Work mail", (string)user["displayName"]);
            Assert.Equal("ann@example.com", (string)user["emailAddress"]);
            // accountType is given as the name of Outlook's account type value.
            Assert.Equal("olPop3", (string)user["accountType"]);
        }

        [Fact]
        public void SettingsAndPreferencesAreKeptInTheConfig()
        {
            // The config bytes and the static themeObj are kept so both can be put back however
            // the test ends.
            byte[] config = Keep(ThisAddIn.pathConfigFile);
            string themeObj = ThisAddIn.themeObj;
            DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();
            try
            {
                page.setOutlookTheme("dark");
                Assert.Equal("dark", page.getOutlookTheme());
                page.setThemeObject("{\"primary\":\"#123456\"}");
                Assert.Equal("{\"primary\":\"#123456\"}", Config("themeObj"));
                // Setting a theme version clears the stored theme object, as the empty themeObj
                // read next shows.
                page.setThemeVersion("R2000");
                Assert.Equal("R2000", Config("themeVersion"));
                Assert.Equal("", Config("themeObj"));
                page.setSavedTimer("00:12:30");
                Assert.Equal("00:12:30", Config("saved-timer"));

                page.setAppPreferences("yes");
                Assert.Equal("yes", page.getAppPreferences());
                // An empty preference reads back as no.
                page.setAppPreferences("");
                Assert.Equal("no", page.getAppPreferences());
                page.setUploadEmailAttachmentInAutoMatedRulesData("yes");
                Assert.Equal("yes", Config("includeEmailAttachmentInAutomatedRules"));

                // The config keeps the name capitalised, while getLanguageSelected returns it in
                // lower case.
                page.setLanguageSelected("FRENCH");
                Assert.Equal("French", Config("SelectedLanguage"));
                Assert.Equal("french", page.getLanguageSelected());
                // A language the add-in does not know is read back as english.
                page.setLanguageSelected("klingon");
                Assert.Equal("english", page.getLanguageSelected());
            }
            finally
            {
                Restore(ThisAddIn.pathConfigFile, config);
                ThisAddIn.themeObj = themeObj;
            }
        }

        [Fact]
        public void VersionProbesAndTheUpdateComeFromTheUpdateServerAndAnUnreachableOneIsReported()
        {
            DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();
            // getAppVersion returns ThisAddIn.version unchanged.
            Assert.Equal(ThisAddIn.version, page.getAppVersion());
            Assert.True(page.isBackEndObjHosted());

            // XDG_DATA_HOME points at a fresh folder, so the unpacked update lands where the test
            // can find it and then delete it.
            byte[] config = Keep(ThisAddIn.pathConfigFile), profile = Keep(ThisAddIn.pathXMLFile);
            string dataHome = Path.Combine(Path.GetTempPath(), "addin-data-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // The arguments make the server announce a newer version than the installed one.
            using (var server = new ServerStandIn("--update-version", "9.9.9.9"))
            {
                try
                {
                    // Pointing OTAUpdateUrl at the server makes checkForUpdate fetch config.xml
                    // from it.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", Helpers.GetHttpUrl());
                    // When the served version is newer, checkForUpdate returns the localised
                    // update-now alert and records the new version.
                    Assert.Equal(new Language("English").get("Alert_New_OTA_version_detected_updatenow"), page.checkForUpdate());
                    Assert.True(page.isSystemUpdateAvailable());
                    Assert.Equal("9.9.9.9", page.getAppNewVersion());
                    Assert.Contains(server.Log, line => line.Contains("GET /updates/config.xml"));

                    // The progress window downloads and unpacks the update (it closes itself when
                    // its worker's end reaches the UI thread, which a test does not run).
                    page.startDownloadingNewVersion();
                    // The download runs off the test thread. The loop polls up to 100 times at 100
                    // ms, about ten seconds, until the unpacked readme starts with the new
                    // version's text.
                    string unpacked = Path.Combine(dataHome, "Lanneria", "App4legal", "readme.txt");
                    for (int i = 0; i < 100 && !(File.Exists(unpacked) && File.ReadAllText(unpacked).StartsWith("Update 9.9.9.9")); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains(server.Log, line => line.Contains("GET /updates/update.zip"));
                    Assert.StartsWith("Update 9.9.9.9", File.ReadAllText(unpacked));

                    // The server stops: nothing answers at its update address.
                    server.Dispose();
                    // IsUpdateFound is cleared first, so the false read after the call shows that
                    // the failed check did not set it.
                    ThisAddIn.IsUpdateFound = false;
                    // With nothing answering, the check returns the contact-your-administrator
                    // text rather than throwing.
                    Assert.Equal("Please contact your administrator.", new HttpUpdate().SettingCheckForUpdates(Config("OTAUpdateUrl"), true));
                    Assert.False(ThisAddIn.IsUpdateFound);
                }
                finally
                {
                    Restore(ThisAddIn.pathConfigFile, config);
                    Restore(ThisAddIn.pathXMLFile, profile);
                    ThisAddIn.IsUpdateFound = false;
                    ThisAddIn.newVersion = string.Empty;
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                    // The progress form belongs to the UI thread, so it is closed through Invoke.
                    // ToList copies OpenForms first, because closing a form changes that
                    // collection while it is being read.
                    foreach (httpDownloadingProgressbar progress in Forms.Application.OpenForms.OfType<httpDownloadingProgressbar>().ToList())
                    {
                        progress.Invoke(new Action(progress.Close));
                    }
                    Directory.Delete(dataHome, true);
                }
            }
        }

        [Fact]
        public void LogArchiveHoldsTheNewestLogsTheConfigAndThePagesText()
        {
            // Five older logs get write times one to five minutes back, so older-1 is the newest
            // and older-5 the oldest.
            string[] written = Enumerable.Range(1, 5).Select(n => Path.Combine(ThisAddIn.logFolderpath, "older-" + n + ".log")).ToArray();
            for (int n = 0; n < written.Length; n++)
            {
                File.WriteAllText(written[n], "log " + n);
                File.SetLastWriteTime(written[n], DateTime.Now.AddMinutes(-1 - n));
            }
            DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();
            try
            {
                // zipLoggersFile returns a JSON array holding one object with the MIME type and
                // the zip bytes in base64.
                JObject archive = (JObject)JArray.Parse(page.zipLoggersFile("console: page loaded")).Single();
                Assert.Equal("application/zip", (string)archive["type"]);
                using (ZipFile zip = ZipFile.Read(new MemoryStream(Convert.FromBase64String((string)archive["file"]))))
                {
                    string[] names = zip.Entries.Select(e => e.FileName).ToArray();
                    // The first five entries are the add-in's own log, then the older logs from
                    // newest: older-1 to older-4.
                    Assert.Equal(new[] { "App4LegalOutlook.log", "older-1.log", "older-2.log", "older-3.log", "older-4.log" }, names.Take(5));
                    Assert.Contains("config.xml", names);
                    Assert.Contains("outlookVersion.xml", names);
                    // The page's text is stored in an entry whose name starts with
                    // A4O-client-web-.
                    ZipEntry pageText = zip.Entries.Single(e => e.FileName.StartsWith("A4O-client-web-"));
                    using (var text = new StreamReader(pageText.OpenReader()))
                    {
                        Assert.Equal("console: page loaded", text.ReadToEnd());
                    }
                }

                // Asked again in the same minute, the archive holds the page's newer text.
                JObject again = (JObject)JArray.Parse(page.zipLoggersFile("console: page reloaded")).Single();
                using (ZipFile zip = ZipFile.Read(new MemoryStream(Convert.FromBase64String((string)again["file"]))))
                {
                    // The check accepts the newer text in any client-web entry rather than
                    // requiring exactly one such entry.
                    Assert.Contains("console: page reloaded", zip.Entries.Where(e => e.FileName.StartsWith("A4O-client-web-")).Select(e => new StreamReader(e.OpenReader()).ReadToEnd()));
                }

                // Even with null page text, the blob variant still builds an archive that holds
                // config.xml.
                JObject blob = (JObject)JArray.Parse(page.zipLoggersFileToBlob(null)).Single();
                using (ZipFile zip = ZipFile.Read(new MemoryStream(Convert.FromBase64String((string)blob["file"]))))
                {
                    Assert.Contains("config.xml", zip.Entries.Select(e => e.FileName));
                }
            }
            finally
            {
                // Deletes the five written logs and every page-text file the calls left in the log
                // folder.
                foreach (string file in written.Concat(Directory.GetFiles(ThisAddIn.logFolderpath, "A4O-client-web-*")))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void OpenSsoLoginScreenShowsTheSignInWindow()
        {
            new DomManipulationDotnetInterop().openSSoLoginScreen("http://127.0.0.1:1/sso");

            // Single requires exactly one sign-in form to be open after the call.
            SSOLoginVstoWeb form = Forms.Application.OpenForms.OfType<SSOLoginVstoWeb>().Single();
            try
            {
                Assert.True(form.Visible);
                Assert.False(form.TopMost);
            }
            finally
            {
                // Closed in finally so the form does not stay open into later tests.
                form.Close();
            }
        }

        [Fact]
        public void SignInAndNewKeyMessagesAreHandedToTheTaskPane()
        {
            // All three files and userId are kept, because the sign-in message rewrites them.
            byte[] config = Keep(ThisAddIn.pathConfigFile), profile = Keep(ThisAddIn.pathXMLFile), credentials = Keep(ThisAddIn.pathXMLCredentals);
            string userId = ThisAddIn.userId;
            using (var server = new ServerStandIn())
            using (var pane = new MyUserControl("login"))
            {
                try
                {
                    ThisAddIn.Stat = false;
                    // App4LegalURL is cleared first, so the value read later can only have come
                    // from the message.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", "");
                    // The message is JSON with an action name and its data, in the shape the page
                    // posts. This action signs in with the server's address and key.
                    pane.ReceiveWebMessage("{\"action\":\"setLoginDataForBackEnd\",\"data\":{\"url\":\"" + server.Url + "\",\"key\":\"" + server.Key
                        + "\",\"userId\":\"7\",\"username\":\"ann@example.com\",\"instanceType\":\"0\"}}");
                    Assert.True(ThisAddIn.Stat);
                    Assert.Equal("7", ThisAddIn.userId);
                    // The server address is stored as given, and OTAUpdateUrl is derived from it
                    // by appending updates/.
                    Assert.Equal(server.Url, Config("App4LegalURL"));
                    Assert.Equal(server.Url + "updates/", Config("OTAUpdateUrl"));
                    // The username is stored protected in the credentials file, so it is read back
                    // with the protection flag.
                    Assert.Equal("ann@example.com", XMLParser.ReadTextNode(ThisAddIn.pathXMLCredentals, "Email", true));

                    // setNewUserApiKey replaces the key both in memory and in the profile file's
                    // App4LegalKey node.
                    pane.ReceiveWebMessage("{\"action\":\"setNewUserApiKey\",\"data\":{\"key\":\"renewed-key\"}}");
                    Assert.Equal("renewed-key", ThisAddIn.userKey);
                    Assert.Equal("renewed-key", XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey"));
                }
                finally
                {
                    Restore(ThisAddIn.pathConfigFile, config);
                    Restore(ThisAddIn.pathXMLFile, profile);
                    Restore(ThisAddIn.pathXMLCredentals, credentials);
                    ThisAddIn.userId = userId;
                }
            }
        }

        [Fact]
        public void CloseTaskPaneHidesThePaneThePageIsIn()
        {
            TestEnvironment.SelectedMail();
            // navigateToTaskPane shows the pane and stores it in
            // ManagementRibbon.myCustomTaskPane, where the test picks it up.
            ManagementRibbon.navigateToTaskPane("task");
            CustomTaskPane pane = ManagementRibbon.myCustomTaskPane;
            try
            {
                Assert.True(pane.Visible);
                new DomManipulationDotnetInterop().closeTaskPane();
                Assert.False(pane.Visible);
            }
            finally
            {
                // The pane is removed from the add-in, the static reference cleared and its
                // control disposed, so no pane is left over for the next test.
                Globals.ThisAddIn.CustomTaskPanes.Remove(pane);
                ManagementRibbon.myCustomTaskPane = null;
                pane.Control.Dispose();
            }
        }

        [Fact]
        public void TaggedActivitiesAreListedAndDeleteRewritesTheActivitiesOfTheMailItChanges()
        {
            OutlookStandIn outlook = OutlookStandIn.Reset();
            MailItem first = outlook.AddInboxMail("ann@example.com", "bob@example.com", "First", "One");
            MailItem second = outlook.AddInboxMail("ann@example.com", "bob@example.com", "Second", "Two");
            DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();
            outlook.Select(first);
            // TagEmail adds the activity to the mail selected at the time of the call.
            page.TagEmail(Activity("a1"));
            outlook.Select(second);
            page.TagEmail(Activity("b1"));
            page.TagEmail(Activity("b2"));
            // getActivities lists only the selected mail's activities, in the order they were
            // tagged.
            Assert.Equal(new[] { "b1", "b2" }, JArray.Parse(page.getActivities()).Select(a => (string)a["guid"]));
            Assert.NotNull(second.UserProperties.Find("OTACases"));

            // The page last read the first mail's activities, then deletes one of the second's.
            outlook.Select(first);
            page.getActivities();
            outlook.Select(second);
            Assert.Equal("success", page.deleteActivity("b1"));

            // The delete is checked against both mails: the second loses b1, and the first still
            // has only a1.
            Assert.Equal(new[] { "b2" }, JArray.Parse(page.getActivities()).Select(a => (string)a["guid"]));
            outlook.Select(first);
            Assert.Equal(new[] { "a1" }, JArray.Parse(page.getActivities()).Select(a => (string)a["guid"]));
        }

        [Fact]
        public void StagingTheSelectedMailEmptiesTheTempFoldersBeforeSavingIntoThem()
        {
            string attachment = Path.Combine(Path.GetTempPath(), "brief.txt"), memo = Path.Combine(Path.GetTempPath(), "memo.txt");
            File.WriteAllText(attachment, "Brief");
            File.WriteAllText(memo, "Memo");
            // An ordinary attachment has no content id: Outlook refuses to read one.
            ((AttachmentClass)TestEnvironment.SelectedMail(attachment, memo).Attachments[1]).ContentId = null;
            // This leftover file must be gone once the selected mail is staged.
            File.WriteAllText(Path.Combine(ThisAddIn.pathTemporaryDirectory, "old.txt"), "");

            // Called on a pool thread, a cleanup the call left to the pool would run after the
            // save; the pause gives it time.
            Assert.Equal("?email=single", Task.Run(() => DomManipulationDotnetInterop.GetParams("task")).Result);
            Thread.Sleep(500);

            // Only the two attachments remain in the temp folder, sorted by name for the
            // comparison, and old.txt is gone.
            Assert.Equal(new[] { "brief.txt", "memo.txt" }, Directory.GetFiles(ThisAddIn.pathTemporaryDirectory).Select(Path.GetFileName).OrderBy(n => n));
            // The mail itself is saved as an .eml file named after its subject, in the
            // selected-emails folder.
            Assert.Equal(new[] { "Contract review.eml" }, Directory.GetFiles(ThisAddIn.selectedEmailsTempPath).Select(Path.GetFileName));
        }

        [Fact]
        public void StagedMailsWithoutASubjectAreEachReadAsTheirOwnMail()
        {
            OutlookStandIn outlook = OutlookStandIn.Reset();
            // Two mails with the same empty subject and the same body, told apart only by their
            // sender.
            outlook.Select(outlook.AddInboxMail("ann@example.com", "bob@example.com", "", "Hello."), outlook.AddInboxMail("dan@example.com", "bob@example.com", "", "Hello."));
            // Both mails are staged first. The page then reads each one back, with its .eml
            // content in base64 under file.
            DomManipulationDotnetInterop.SaveSelectedEmailsInTemp(MailItemHelper.GetSelectedEmails());

            string[] mails = JArray.Parse(new DomManipulationDotnetInterop().getSelectedEmailsFromDirectory()).Select(m => Encoding.UTF8.GetString(Convert.FromBase64String((string)m["file"]))).ToArray();

            // Each file holds its own sender, so the second subjectless mail did not overwrite the
            // first.
            Assert.Contains("From: <ann@example.com>", mails[0]);
            Assert.Contains("From: <dan@example.com>", mails[1]);
        }

        [Fact]
        public void BodyTextKeepsTheFirstLetterAfterALeadingLineBreak()
        {
            // Both body texts passed to AddInboxMail start with a line break.
            MailItem mail = OutlookStandIn.Reset().AddInboxMail("ann@example.com", "bob@example.com", "Notes", "\nPlease review.", "\nPlease review.");

            Assert.Equal("Please review.", Helpers.ConvertingHtmlBodyView(mail));
            // With or without the flag, the leading break is dropped and the first letter is kept.
            Assert.Equal("Please review.", Helpers.ConvertingHtmlBodyView(mail, true));
        }

        [Fact]
        public void ReformatDateReactFormatsTheDateItIsGiven()
        {
            // The space between date and time becomes T, and every digit is kept.
            Assert.Equal("2024-03-05T14:30:00", MailItemHelper.reformatDateReact("2024-03-05 14:30:00"));
        }
    }
}
