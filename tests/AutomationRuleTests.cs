/*
 * Drives the add-in's automation rules end to end. Each test stores rules through the page
 * interop, puts mail into the Inbox and calls the rule run. It then reads the request lines
 * ServerStandIn has logged to see which records were created, and on what. Stored rules are shared
 * state, so each test removes the rules it stored in a finally block. Later mails of the same
 * conversation are checked to become notes on the record the first mail created, not new records.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

namespace Tests
{
    /// <summary>
    /// New mail in the Inbox runs the stored automation rules for a licensed user: the add-in is
    /// started on a fresh Outlook, as Outlook starts it. The licence stand-in refuses every
    /// licence, so the rule path is called past that check, as new mail of a licensed user runs it.
    /// </summary>
    public class AutomationRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// interop object and the constructor below runs again first.
        /// </summary>
        private readonly DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();

        /// <summary>
        /// The order matters: Reset replaces the Outlook instance before RunStartup, so the add-in
        /// starts against the new Outlook rather than one left over from an earlier test.
        /// </summary>
        public AutomationRuleTests()
        {
            TestEnvironment.StartedAddIn();
            OutlookStandIn.Reset();
            new ThisAddIn().RunStartup();
        }

        /// <summary>A new mail, run through the rules; the message boxes the add-in shows meanwhile are closed as the user would.</summary>
        private static MailItem Deliver(string from, string subject, string body, params string[] attachmentFiles)
        {
            // The recipient is the same for every delivered mail, so a rule that matches on
            // recipients, like the corporate rule further down, matches every mail this helper
            // delivers.
            MailItem mail = OutlookStandIn.Current.AddInboxMail(from, "Legal <legal@example.com>", subject, body, null, null, null, attachmentFiles);
            // ClickingOk dismisses any message box the rule run opens; otherwise the run would
            // wait for a user and the test would not return.
            TestEnvironment.ClickingOk(() => ThisAddIn.RunAutomationRules(mail));
            return mail;
        }

        /// <summary>The requests to that API path the server has logged.</summary>
        private static string[] Requests(ServerStandIn server, string path)
        {
            // Each matching log line stands for one request. The spaces around the path keep a
            // short path such as contracts/add from also matching contracts/add_email_note.
            return server.LogSoFar().Where(line => line.Contains(" /modules/api/" + path + " ")).ToArray();
        }

        /// <summary>
        /// Unlike the other tests, this one goes through DeliverNewMail, the path Outlook's
        /// new-mail event takes, so the licence check runs first.
        /// </summary>
        [Fact]
        public void NewMailRunsNoRuleWhileTheAddInIsUnlicensed()
        {
            using (ServerStandIn server = new ServerStandIn())
            {
                // The rule's sender term matches this mail's domain, so only the licence check can
                // stop the rule from creating a case.
                Assert.True(page.setRulesData("{\"guid\":\"lit\",\"ruleName\":\"Court\",\"moduleType\":\"litigation\",\"newItem\":\"yes\",\"sender\":[\"court.example\"],\"showSender\":true,\"practiceArea\":\"3\"}"));
                try
                {
                    TestEnvironment.ClickingOk(() => OutlookStandIn.Current.DeliverNewMail("Clerk <clerk@court.example>", "Legal <legal@example.com>", "Hearing date", "On Monday."));

                    // Stat stays true after delivery, so the missing case request below comes from
                    // the licence refusal and not from a signed-out add-in.
                    Assert.True(ThisAddIn.Stat);
                    Assert.Empty(Requests(server, "cases/add_litigation"));
                }
                finally
                {
                    // Removal by guid sits in finally so that a failed assertion does not leave
                    // the rule stored for later tests.
                    page.removeRulesData("lit");
                }
            }
        }

        [Fact]
        public void LitigationRuleCreatesTheCaseAndTheNextMailOfItsConversationBecomesANote()
        {
            using (ServerStandIn server = new ServerStandIn())
            {
                // The sender term is upper case while the mail's domain is lower case, so matching
                // must ignore case. The body term is not in the mail, but showBody is false, so
                // that field must not block the match.
                Assert.True(page.setRulesData("{\"guid\":\"lit\",\"ruleName\":\"Court\",\"moduleType\":\"litigation\",\"newItem\":\"yes\",\"sender\":[\"COURT.example\"],\"showSender\":true,"
                    + "\"subject\":[\"hearing\"],\"showSubject\":true,\"body\":[\"unused\"],\"showBody\":false,\"practiceArea\":\"3\",\"assignee\":{\"id\":\"1\"},\"assignedTeam\":{\"id\":\"2\"}}"));
                try
                {
                    MailItem first = Deliver("Clerk <clerk@court.example>", "Hearing date", "The hearing is on Monday.");

                    // Assert.Single checks that exactly one case request was sent. The logged line
                    // holds the form fields sent and the server's reply.
                    string created = Assert.Single(Requests(server, "cases/add_litigation"));
                    // Worked mapping: practiceArea 3 becomes case_type_id=3 and assignee id 1
                    // becomes assignedTo=1. The mail body is sent as the description, and the
                    // arrival date is the mail's ReceivedTime in yyyy-MM-dd form.
                    Assert.Contains("case_type_id=3 description=The hearing is on Monday. priority=medium assignedTo=1 caseArrivalDate=" + first.ReceivedTime.ToString("yyyy-MM-dd"), created);
                    // assignedTeam id 2 is sent as provider_group_id=2. The server answers with
                    // case 1, the id the mail's tag must then carry.
                    Assert.Contains("subject=Hearing date provider_group_id=2 -> 200 created litigation case 1", created);
                    // The created record is written on the mail as a JSON object in the OTACases
                    // user property.
                    JObject tag = JObject.Parse((string)first.UserProperties.Find("OTACases").Value);
                    Assert.Equal("litigation", (string)tag["type"]);
                    Assert.Equal("1", (string)tag["id"]);
                    // Both date fields start with today's local date and a space, so they hold a
                    // date and a time, stamped when the rule ran.
                    Assert.All(new[] { tag["date"], tag["modifiedOn"] }, date => Assert.StartsWith(System.DateTime.Now.ToString("yyyy-MM-dd "), (string)date));

                    // The RE: reply is in the first mail's conversation. It adds no second case;
                    // instead it becomes a note whose case_id is 1.
                    Deliver("Clerk <clerk@court.example>", "RE: Hearing date", "Moved to Tuesday.");
                    Assert.Single(Requests(server, "cases/add_litigation"));
                    Assert.Contains("case_id=1", Assert.Single(Requests(server, "cases/add_note")));

                    // This mail still matches the sender, and its body contains the word hearing.
                    // Its subject does not match, and the body is not a shown field. So it creates
                    // no case and, being outside the conversation, adds no note.
                    Deliver("Clerk <clerk@court.example>", "Invoice", "The hearing fee.");
                    Assert.Single(Requests(server, "cases/add_litigation"));
                    Assert.Single(Requests(server, "cases/add_note"));
                }
                finally
                {
                    page.removeRulesData("lit");
                }
            }
        }

        [Fact]
        public void RulesOfTwoTypesMatchingOneMailEachCreateTheirRecordAndTakeTheReplyAsANote()
        {
            using (ServerStandIn server = new ServerStandIn())
            {
                // The corporate rule matches on the recipient that Deliver always sets. The
                // contract rule matches on the body word agreement. So the first mail matches both
                // rules.
                Assert.True(page.setRulesData("{\"guid\":\"corp\",\"ruleName\":\"Legal desk\",\"moduleType\":\"corporate\",\"newItem\":\"yes\",\"recipients\":[\"legal@example.com\"],\"showRecipients\":true,\"showSender\":false,\"practiceArea\":\"2\"}"));
                // contractType 4 and requester id 7 reappear in the contract request as type_id=4
                // and requester_id=7.
                Assert.True(page.setRulesData("{\"guid\":\"deal\",\"ruleName\":\"Deals\",\"moduleType\":\"contract\",\"newItem\":\"yes\",\"body\":[\"agreement\"],\"showBody\":true,\"showSender\":false,\"contractType\":\"4\",\"requester\":{\"id\":\"7\"}}"));
                try
                {
                    // The contract rule comes first; the matter is created although the
                    // conversation is then linked to a contract only.
                    MailItem first = Deliver("Ann <ann@example.com>", "Supply deal", "The supply agreement is attached.");
                    Assert.Contains("name=Supply deal description=The supply agreement is attached. priority=medium type_id=4 requester_id=7", Assert.Single(Requests(server, "contracts/add")));
                    // The corporate rule creates a legal matter, and the server numbers it as case
                    // 1.
                    Assert.Contains("created matter case 1", Assert.Single(Requests(server, "cases/add_legal_matter")));
                    // With two records, the property holds two JSON objects joined by a comma.
                    // Wrapping the value in brackets reads it as an array. The contract tag comes
                    // first, in the order the rules ran.
                    JArray tags = JArray.Parse("[" + first.UserProperties.Find("OTACases").Value + "]");
                    Assert.Equal(new[] { "contract", "corporate" }, tags.Select(tag => (string)tag["type"]));
                    Assert.All(tags.SelectMany(tag => new[] { tag["date"], tag["modifiedOn"] }), date => Assert.StartsWith(System.DateTime.Now.ToString("yyyy-MM-dd "), (string)date));

                    // One reply adds a note to each linked record: an email note on contract 1 and
                    // a case note on matter 1.
                    Deliver("Ann <ann@example.com>", "RE: Supply deal", "The signed agreement.");
                    Assert.Contains("contract_id=1", Assert.Single(Requests(server, "contracts/add_email_note")));
                    Assert.Contains("case_id=1", Assert.Single(Requests(server, "cases/add_note")));

                    // "&", "=" and "+" in the mail reach the server as written.
                    Deliver("Ann <ann@example.com>", "R&D supply", "The R&D agreement: 2+1=3 years.");
                    // Index 1 is the second contract request, the one made for this mail; index 0
                    // belongs to the first mail.
                    Assert.Contains("name=R&D supply description=The R&D agreement: 2+1=3 years. priority=medium", Requests(server, "contracts/add")[1]);
                    // In the pattern, + and . are escaped to match themselves, and .* spans the
                    // fields sent between description and subject.
                    Assert.Matches("description=The R&D agreement: 2\\+1=3 years\\. .* subject=R&D supply provider_group_id=", Requests(server, "cases/add_legal_matter")[1]);
                    Deliver("Ann <ann@example.com>", "RE: R&D supply", "Signed: 2+1 copies.");
                    // This is the second case note overall, the one made for the reply to the
                    // second mail.
                    string note = Requests(server, "cases/add_note")[1];
                    Assert.Contains(" comment=Signed: 2+1 copies.", note);
                    // case_id=2 shows the note goes to the matter created by this conversation's
                    // first mail, not to matter 1.
                    Assert.Contains(" email_subject=RE: R&D supply case_id=2 ", note);

                    // A mail with no subject: the server refuses both records, and the mail is not tagged.
                    MailItem untitled = Deliver("Ann <ann@example.com>", "", "The draft agreement.");
                    // Last is the third contract request; the server's reply names the empty field
                    // it refused.
                    Assert.Contains("refused: name", Requests(server, "contracts/add").Last());
                    Assert.Null(untitled.UserProperties.Find("OTACases"));
                }
                finally
                {
                    page.removeRulesData("deal");
                    page.removeRulesData("corp");
                }
            }
        }

        [Fact]
        public void RecordsMadeByRulesGetTheAttachmentsOfTheirOwnMailOnly()
        {
            // Creating a random folder under the temp path keeps these attachment files apart from
            // any other test's files.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string[] files = new[] { "engagement.txt", "annex-a.csv", "receipt.pdf" }.Select(name => Path.Combine(folder, name)).ToArray();
            foreach (string file in files) File.WriteAllText(file, "Content of " + Path.GetFileName(file));
            using (ServerStandIn server = new ServerStandIn())
            {
                // Attachment upload from rules depends on this preference. The finally block sets
                // it back to no.
                page.setUploadEmailAttachmentInAutoMatedRulesData("yes");
                // Each rule matches a subject term found in only one of the three mails, so each
                // mail creates exactly one record, of one type.
                Assert.True(page.setRulesData("{\"guid\":\"corp\",\"moduleType\":\"corporate\",\"newItem\":\"yes\",\"subject\":[\"retainer\"],\"showSubject\":true,\"practiceArea\":\"2\"}"));
                Assert.True(page.setRulesData("{\"guid\":\"deal\",\"moduleType\":\"contract\",\"newItem\":\"yes\",\"subject\":[\"supply\"],\"showSubject\":true,\"contractType\":\"4\"}"));
                Assert.True(page.setRulesData("{\"guid\":\"lit\",\"moduleType\":\"litigation\",\"newItem\":\"yes\",\"subject\":[\"fee\"],\"showSubject\":true,\"practiceArea\":\"3\"}"));
                try
                {
                    // Each mail carries a different single file, so every upload can be traced
                    // back to the mail it came from.
                    Deliver("Ann <ann@example.com>", "Retainer", "Signed.", files[0]);
                    Deliver("Ann <ann@example.com>", "Supply terms", "The annex.", files[1]);
                    Deliver("Clerk <clerk@court.example>", "Court fee", "Paid.", files[2]);

                    // The corporate matter and the litigation case share one case numbering, so
                    // they become case 1 and case 2 in delivery order.
                    string[] caseUploads = Requests(server, "cases/add_attachment");
                    Assert.Equal(2, caseUploads.Length);
                    // The files list holds one entry: a generated key, the file name and its size
                    // in bytes. The reply counts one file on that case.
                    Assert.Matches(@"legal_case_id=1 files=\[\w+:engagement.txt \d+ B\] -> 200 1 file\(s\) on case 1$", caseUploads[0]);
                    Assert.Matches(@"legal_case_id=2 files=\[\w+:receipt.pdf \d+ B\] -> 200 1 file\(s\) on case 2$", caseUploads[1]);
                    // Contract files go to a documents path instead of a cases path, and only the
                    // supply mail's CSV is uploaded there.
                    Assert.Matches(@"files=\[\w+:annex-a.csv \d+ B\] -> 200 1 file\(s\) on contract 1$", Assert.Single(Requests(server, "documents/contract_upload_file")));
                }
                finally
                {
                    // Puts the preference back and removes all three rules, so none of them runs
                    // in later tests.
                    page.setUploadEmailAttachmentInAutoMatedRulesData("no");
                    page.removeRulesData("lit");
                    page.removeRulesData("deal");
                    page.removeRulesData("corp");
                }
            }
        }
    }
}
