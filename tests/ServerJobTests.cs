/*
 * Drives the add-in's HTTP jobs (attachment upload, activity lookup, key refresh, start-up update
 * and licence checks, contact sync) against a separate server process, using the add-in's own
 * classes. Each test opens a ServerStandIn in a using block, so the server is killed and the
 * add-in's stored key cleared when it ends. Tests then check the replies, the add-in's static
 * fields and the server's log. LogLine matters for ordering: it waits until the server has logged
 * every request received so far, so later log reads see them. Tests that change shared static
 * state put it back in finally blocks, because tests run one at a time in a single process.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using App4legal.Model.Classes;
using Automation;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

namespace Tests
{
    /// <summary>The add-in's HTTP jobs against the server stand-in, each through the add-in's own code.</summary>
    public class ServerJobTests
    {
        public ServerJobTests()
        {
            // xunit builds a new instance for every test, but StartedAddIn keeps the add-in it
            // made, so Outlook-style start-up happens once per run.
            TestEnvironment.StartedAddIn();
        }

        [Fact]
        public void UploadEmailAttachmentsSendsThePickedAttachmentAndTheMailToTheCase()
        {
            // A random folder keeps these attachment files apart from other runs and tests.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string brief = Path.Combine(folder, "brief.txt"), draft = Path.Combine(folder, "draft.txt");
            File.WriteAllText(brief, "The brief.");
            File.WriteAllText(draft, "The draft.");
            MailItem mail = TestEnvironment.SelectedMail(brief, draft);
            // The draft, not picked, has no content id, as an ordinary attachment in Outlook.
            ((AttachmentClass)mail.Attachments[2]).ContentId = null;
            using (var server = new ServerStandIn())
            {
                // The matter is created before earlier.pdf is written, so the leftover file is
                // only present for the upload itself.
                string caseId = CreatedMatter(mail);
                // A file saved for an earlier mail is still in the temporary folder.
                File.WriteAllText(Path.Combine(ThisAddIn.pathTemporaryDirectory, "earlier.pdf"), "An earlier mail's attachment.");

                // Only "email_1" is picked; with includeEmail true, the mail itself is uploaded
                // too. The asserts expect exactly brief.txt plus the mail as a .eml.
                string reply = new DomManipulationDotnetInterop().uploadEmailAttachments("{\"emailAttachmentSelectedIds\":[\"email_1\"],\"caseId\":\"" + caseId + "\",\"type\":\"matter\",\"includeEmail\":true}");

                // An empty "error" field is how the reply reports success.
                Assert.Equal("", (string)JObject.Parse(reply)["error"]);
                string upload = LogLine(server, " POST /modules/api/cases/add_attachment ");
                Assert.DoesNotContain("earlier.pdf", upload);
                // "The brief." is 10 characters, hence "10 B". The .eml size is left open after
                // the trailing space.
                Assert.Contains("legal_case_id=" + caseId + " files=[file0:brief.txt 10 B, file1:Contract review.eml ", upload);
                Assert.Contains("-> 200 2 file(s) on case " + caseId, upload);
            }
        }

        [Fact]
        public void GetActivitiesResolvesActivitiesSavedIncompleteFromTheServer()
        {
            // Three mails: two become the matter and the contract, and the third is the one tagged
            // with activities.
            OutlookStandIn outlook = OutlookStandIn.Reset();
            MailItem matterMail = outlook.AddInboxMail("dan@example.com", "bob@example.com", "Lease dispute", "The landlord wrote.");
            MailItem contractMail = outlook.AddInboxMail("eve@example.com", "bob@example.com", "Supply deal", "The terms are attached.");
            MailItem mail = outlook.AddInboxMail("ann@example.com", "bob@example.com", "Hearing date", "The hearing is on Monday.");
            using (var server = new ServerStandIn())
            {
                server.Type("task high Prepare the hearing");
                string caseId = CreatedMatter(matterMail);
                TestEnvironment.ClickingOk(() => new NewContract(new ContractClass { name = contractMail.Subject }, contractMail).CreateNewContract());
                string contractId = TaggedId(contractMail);
                string taskId = Regex.Match(LogLine(server, "added task "), "^added task (\\d+):").Groups[1].Value;
                // The tags below are saved while the third mail is the selection.
                outlook.Select(mail);
                DomManipulationDotnetInterop interop = new DomManipulationDotnetInterop();
                // Activities saved with their id and type only: each one is completed by the server.
                interop.TagEmail("{\"guid\":\"a1\",\"id\":\"" + taskId + "\",\"type\":\"task\"}");
                // The matter is saved as "M" plus the case id. The asserts expect the resolved
                // activity to carry the bare case id and to be fetched from cases/edit/<caseId>.
                interop.TagEmail("{\"guid\":\"a2\",\"id\":\"M" + caseId + "\",\"type\":\"matter\"}");
                interop.TagEmail("{\"guid\":\"a3\",\"id\":\"" + contractId + "\",\"type\":\"contract\"}");
                // One saved without a type is dropped; the others are still resolved.
                interop.TagEmail("{\"guid\":\"a4\",\"id\":\"" + taskId + "\"}");

                JArray activities = JArray.Parse(interop.getActivities());

                // Results follow the order of the tags. The typeless a4 shows up in none of the
                // three lists.
                Assert.Equal(new[] { "Prepare the hearing", "Lease dispute", "Supply deal" }, activities.Select(a => (string)a["subject"]));
                Assert.Equal(new[] { "high", "medium", "medium" }, activities.Select(a => (string)a["priority"]));
                Assert.Equal(new[] { taskId, caseId, contractId }, activities.Select(a => (string)a["id"]));
                // The result is unused; the call only waits until the contract lookup, the last
                // request, is in the log before Log is read directly.
                LogLine(server, " GET /modules/api/contracts/edit/");
                // Only successful edit GETs are counted. Exactly three means the typeless tag
                // caused no lookup of its own.
                Assert.Equal(new[] { "tasks/edit/" + taskId, "cases/edit/" + caseId, "contracts/edit/" + contractId },
                    server.Log.Select(line => Regex.Match(line, " GET /modules/api/(\\w+/edit/\\d+) .*-> 200 ")).Where(m => m.Success).Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void WebRefreshesAKeyTheServerWantsRefreshedAndRepeatsTheRequest()
        {
            using (var server = new ServerStandIn("--expire-key", "0"))
            {
                string reply = Web.sendRequestToPostData(server.Url + "modules/api/users/productVersion", "");

                Assert.Equal("6.0.0", (string)JObject.Parse(reply).SelectToken("success.data.productVersion"));
                string refreshed = ThisAddIn.userKey;
                Assert.NotEqual(server.Key, refreshed);
                // The refreshed key must be both in memory and written to the add-in's XML file,
                // so that both stay in step.
                Assert.Equal(refreshed, XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey"));

                // "expire" marks the current key as needing refresh again. Waiting for the
                // server's confirmation makes sure the next request meets the expired key.
                server.Type("expire");
                LogLine(server, "marked as needing refresh");
                reply = Web.sendRequestToGETtData(server.Url + App4Legal_API_Reference.addContactApi);

                Assert.Equal(4, JObject.Parse(reply).SelectToken("success.data.formData.categories_data")?.Count());
                Assert.NotEqual(refreshed, ThisAddIn.userKey);
                Assert.Equal(ThisAddIn.userKey, XMLParser.ReadTextNode(ThisAddIn.pathXMLFile, "App4LegalKey"));
                LogLine(server, "-> 200 contact categories");
                // Two refreshes in total, one for each forced expiry.
                Assert.Equal(2, server.Log.Count(line => line.Contains(" POST /modules/api/users/refresh_api_key ") && line.Contains("-> 200 new key")));
                // Each matching line is cut after "-> 200 " (7 characters). So "... -> 200
                // versions 6.0.0/6.1" yields "versions 6.0.0/6.1". Each job's first attempt is
                // refused and its repeat succeeds.
                Assert.Equal(new[] { "key needs refresh", "versions 6.0.0/6.1", "key needs refresh", "contact categories" },
                    server.Log.Where(line => line.Contains(" /modules/api/users/productVersion ") || line.Contains(" /modules/api/contacts/add ")).Select(line => line.Substring(line.IndexOf("-> 200 ") + 7)));
            }
        }

        /// <summary>
        /// The first open window that fits, once it has opened (on any thread), closed as the user
        /// closes it; the test's thread pumps its messages meanwhile, as Outlook's UI thread does.
        /// Under Mono the end of a message box can leave the form under it disabled, and a disabled
        /// form ignores Close: such a window is disposed, so that no later test finds it open.
        /// </summary>
        private static void Closed(Func<Form, bool> fits)
        {
            Form window = null;
            // 200 rounds of 50 ms give the window up to ten seconds to appear.
            for (int i = 0; i < 200 && window == null; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
                window = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(fits);
            }
            Assert.NotNull(window);
            // Close runs through Invoke on the thread that owns the window, which may not be the
            // test's thread.
            window.Invoke(new Action(window.Close));
            if (System.Windows.Forms.Application.OpenForms.Cast<Form>().Contains(window))
            {
                window.Invoke(new Action(window.Dispose));
            }
        }

        [Fact]
        public void SignedInStartUpTakesTheNewestFormsKeepsTheLicenceGateAndShowsTheUpdate()
        {
            using (var server = new ServerStandIn("--update-version", "9.9.9.9"))
            {
                try
                {
                    // Pointing the update URL at the server sends start-up's update check there.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", server.Url + "updates/");

                    // A separate add-in instance repeats start-up against the configured server,
                    // apart from the shared one.
                    new ThisAddIn().RunStartup();

                    Assert.False(ThisAddIn.IsNewApiVersion);
                    Assert.True(ThisAddIn.IsApiVersionAbove3);
                    Assert.True(ThisAddIn.IsUpdateFound);
                    Assert.Contains("-> 200 config.xml", LogLine(server, " GET /updates/config.xml "));
                    // The update window opens on its own thread, without a click; the licence
                    // check's refusal follows in a message box.
                    Closed(window => window is OTAUpdateMessageBoxWebForm);
                    Closed(window => window.Text == "A4O Licence");
                    Assert.False(ThisAddIn.isLicenced);

                    // The quotes in the company name check that the name survives form encoding on
                    // the way in and JSON escaping on the way out.
                    Web.sendRequestToPostData(server.Url + "modules/api/companies/add/", "name=" + Uri.EscapeDataString("Smith \"Holdings\""));
                    // The server's default API version opens the newest company form (its own
                    // licence check's message box closed with OK); its page reads the lists as JSON.
                    TestEnvironment.ClickingOk(ManagementRibbon.CompanyForm_click);
                    string lists = null;
                    // The predicate has a side effect: it reads the form's lists and only matches
                    // once they come back non-null. Closed therefore keeps polling until the page
                    // has its data.
                    Closed(window => window is AddCompanyV8 form && (lists = new AddCompanyV8.ScriptManager(form).MethodScriptGetJsonData()) != null);
                    Assert.Equal(new[] { "Smith \"Holdings\"" }, JObject.Parse(lists)["Companies"].Select(company => (string)company["text"]));
                }
                finally
                {
                    // Clearing the update URL and flags stops later start-ups from checking for or
                    // announcing an update.
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", "");
                    ThisAddIn.IsUpdateFound = false;
                    ThisAddIn.newVersion = string.Empty;
                }
            }
        }

        [Fact]
        public void LicenceCheckAgainstTheServerLeavesTheAddInUnlicensed()
        {
            using (var server = new ServerStandIn())
            {
                try
                {
                    // As an earlier check that found a valid licence left it.
                    ThisAddIn.isLicenced = true;
                    // Starting from a licensed state shows the server's refusal actively resets
                    // it, rather than leaving a default in place.
                    ThisAddIn.A4OLicenseMsg = "valid";

                    Helpers.checkLicenceRequest(false);

                    Assert.False(ThisAddIn.isLicenced);
                    Assert.Equal("not-valid", ThisAddIn.A4OLicenseMsg);
                    // The refusal leaves user actions unblocked.
                    Assert.False(ThisAddIn.BlockUserAction);
                    Assert.Contains("-> 200 licence refused", LogLine(server, " GET /modules/outlook/license/checkAvailability "));
                }
                finally
                {
                    ThisAddIn.isLicenced = false;
                    ThisAddIn.A4OLicenseMsg = string.Empty;
                }
            }
        }

        [Fact]
        public void ContactSyncSendsTheOutlookContactsToTheServer()
        {
            OutlookStandIn.Reset();
            foreach (string[] person in new[] { new[] { "Dana", "Ross", "dana@example.com", "Head of R&D + IP" }, new[] { "Omar", "Haddad", "omar@example.com", "" } })
            {
                ContactItem contact = (ContactItem)ThisAddIn.m_Application.CreateItem(OlItemType.olContactItem);
                contact.FirstName = person[0];
                contact.LastName = person[1];
                contact.Email1Address = person[2];
                contact.JobTitle = person[3];
                contact.Save();
            }
            // A contact group shares the folder with the contacts.
            ((DistListItem)ThisAddIn.m_Application.CreateItem(OlItemType.olDistributionListItem)).Save();
            DomManipulationDotnetInterop interop = new DomManipulationDotnetInterop();
            using (var server = new ServerStandIn())
            {
                try
                {
                    // The sync runs in the background, so its state is polled until it reports
                    // "stop".
                    interop.AccessContacts();

                    Assert.Equal("stop", Awaited(() => interop.syncContactsRunningState() == "stop" ? "stop" : null));
                    Assert.Equal(3, interop.syncContactsStepNumber());
                    JObject summary = JObject.Parse(interop.syncContactsUpdateMessage());
                    Assert.Equal(0, (int)summary["failed"]);
                    Assert.Equal(2, summary["dataFromServer"]["success"]["data"]["added"].Count());
                    Assert.Contains("-> 200 contact categories", LogLine(server, " GET /modules/api/contacts/add "));
                    string sent = LogLine(server, " POST /modules/api/contacts/bulk_add ");
                    Assert.Contains("contacts[0][contact_category_id]=1 contacts[0][firstName]=Dana contacts[0][lastName]=Ross contacts[0][email]=dana@example.com", sent);
                    Assert.Contains(" contacts[0][jobTitle]=Head of R&D + IP contacts[0][phone]= ", sent);
                    Assert.Contains("contacts[0][dateOfBirth]= contacts[0][website]=", sent);
                    Assert.Contains("-> 200 2 contact(s) added, 0 already there, 0 refused.", sent);
                }
                finally
                {
                    // The sync keeps its state in static fields. Resetting them here clears them
                    // for later tests and for the server-less run below.
                    DomManipulationDotnetInterop.syncContactsRunningStateMsg = "";
                    DomManipulationDotnetInterop.syncContactsUpdateResponse = "";
                    DomManipulationDotnetInterop.stepSyncNumber = 0;
                }
            }

            // With the server gone, the sync ends with "stop", and Outlook keeps running.
            interop.AccessContacts();
            Assert.Equal("stop", Awaited(() => interop.syncContactsRunningState() == "stop" ? "stop" : null));
        }

        /// <summary>The matter the add-in creates from the mail (it confirms with a message box, answered OK), and the case id it tags the mail with.</summary>
        private static string CreatedMatter(MailItem mail)
        {
            TestEnvironment.ClickingOk(() => new CorporateMatter(new MatterClass { subject = mail.Subject }, mail).CreateNewMatter());
            return TaggedId(mail);
        }

        /// <summary>The id of the record the mail was tagged with.</summary>
        private static string TaggedId(MailItem mail)
        {
            // The OTACases user property holds JSON; its "id" is the record the mail was tagged
            // with.
            return (string)JObject.Parse((string)mail.UserProperties.Find("OTACases").Value)["id"];
        }

        /// <summary>The server's first log line holding the text.</summary>
        private static string LogLine(ServerStandIn server, string text)
        {
            // Returns null when no line matches, which makes the callers' Contains asserts fail.
            return server.LogSoFar().FirstOrDefault(line => line.Contains(text));
        }

        /// <summary>The first non-null value, waiting up to ten seconds for it.</summary>
        private static string Awaited(Func<string> value)
        {
            string result = value();
            // Like Closed, this polls 200 times at 50 ms. It returns null if no value appears
            // within ten seconds.
            for (int i = 0; i < 200 && result == null; i++)
            {
                Thread.Sleep(50);
                result = value();
            }
            return result;
        }
    }
}
