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
    /// New mail in the Inbox runs the stored automation rules: the add-in is started on a fresh
    /// Outlook, as Outlook starts it, and the mails are delivered as new mail.
    /// </summary>
    public class AutomationRuleTests
    {
        private readonly DomManipulationDotnetInterop page = new DomManipulationDotnetInterop();

        public AutomationRuleTests()
        {
            TestEnvironment.StartedAddIn();
            OutlookStandIn.Reset();
            new ThisAddIn().RunStartup();
        }

        /// <summary>Delivers a new mail; the message boxes the add-in shows meanwhile are closed as the user would.</summary>
        private static MailItem Deliver(string from, string subject, string body)
        {
            MailItem mail = null;
            TestEnvironment.ClickingOk(() => mail = OutlookStandIn.Current.DeliverNewMail(from, "Legal <legal@example.com>", subject, body));
            return mail;
        }

        /// <summary>The requests to that API path the server has logged.</summary>
        private static string[] Requests(ServerStandIn server, string path)
        {
            return server.LogSoFar().Where(line => line.Contains(" /modules/api/" + path + " ")).ToArray();
        }

        [Fact]
        public void LitigationRuleCreatesTheCaseAndTheNextMailOfItsConversationBecomesANote()
        {
            using (ServerStandIn server = new ServerStandIn())
            {
                Assert.True(page.setRulesData("{\"guid\":\"lit\",\"ruleName\":\"Court\",\"moduleType\":\"litigation\",\"newItem\":\"yes\",\"sender\":[\"COURT.example\"],\"showSender\":true,"
                    + "\"subject\":[\"hearing\"],\"showSubject\":true,\"body\":[\"unused\"],\"showBody\":false,\"practiceArea\":\"3\",\"assignee\":{\"id\":\"1\"},\"assignedTeam\":{\"id\":\"2\"}}"));
                try
                {
                    MailItem first = Deliver("Clerk <clerk@court.example>", "Hearing date", "The hearing is on Monday.");

                    string created = Assert.Single(Requests(server, "cases/add_litigation"));
                    Assert.Contains("case_type_id=3 description=The hearing is on Monday. priority=medium assignedTo=1 caseArrivalDate=" + first.ReceivedTime.ToString("yyyy-MM-dd"), created);
                    Assert.Contains("subject=Hearing date provider_group_id=2 -> 200 created litigation case 1", created);
                    JObject tag = JObject.Parse((string)first.UserProperties.Find("OTACases").Value);
                    Assert.Equal("litigation", (string)tag["type"]);
                    Assert.Equal("1", (string)tag["id"]);
                    Assert.All(new[] { tag["date"], tag["modifiedOn"] }, date => Assert.StartsWith(System.DateTime.Now.ToString("yyyy-MM-dd "), (string)date));

                    Deliver("Clerk <clerk@court.example>", "RE: Hearing date", "Moved to Tuesday.");
                    Assert.Single(Requests(server, "cases/add_litigation"));
                    Assert.Contains("case_id=1", Assert.Single(Requests(server, "cases/add_note")));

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
                Assert.True(page.setRulesData("{\"guid\":\"corp\",\"ruleName\":\"Legal desk\",\"moduleType\":\"corporate\",\"newItem\":\"yes\",\"recipients\":[\"legal@example.com\"],\"showRecipients\":true,\"showSender\":false,\"practiceArea\":\"2\"}"));
                Assert.True(page.setRulesData("{\"guid\":\"deal\",\"ruleName\":\"Deals\",\"moduleType\":\"contract\",\"newItem\":\"yes\",\"body\":[\"agreement\"],\"showBody\":true,\"showSender\":false,\"contractType\":\"4\",\"requester\":{\"id\":\"7\"}}"));
                try
                {
                    // The contract rule comes first; the matter is created although the
                    // conversation is then linked to a contract only.
                    MailItem first = Deliver("Ann <ann@example.com>", "Supply deal", "The supply agreement is attached.");
                    Assert.Contains("name=Supply deal description=The supply agreement is attached. priority=medium type_id=4 requester_id=7", Assert.Single(Requests(server, "contracts/add")));
                    Assert.Contains("created matter case 1", Assert.Single(Requests(server, "cases/add_legal_matter")));
                    JArray tags = JArray.Parse("[" + first.UserProperties.Find("OTACases").Value + "]");
                    Assert.Equal(new[] { "contract", "corporate" }, tags.Select(tag => (string)tag["type"]));
                    Assert.All(tags.SelectMany(tag => new[] { tag["date"], tag["modifiedOn"] }), date => Assert.StartsWith(System.DateTime.Now.ToString("yyyy-MM-dd "), (string)date));

                    Deliver("Ann <ann@example.com>", "RE: Supply deal", "The signed agreement.");
                    Assert.Contains("contract_id=1", Assert.Single(Requests(server, "contracts/add_email_note")));
                    Assert.Contains("case_id=1", Assert.Single(Requests(server, "cases/add_note")));
                }
                finally
                {
                    page.removeRulesData("deal");
                    page.removeRulesData("corp");
                }
            }
        }
    }
}
