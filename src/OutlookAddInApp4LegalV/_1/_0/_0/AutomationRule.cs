using Microsoft.Office.Interop.Outlook;
using System;
using System.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Property names are lower-case and match the JSON keys directly, so renaming one changes what
    /// Newtonsoft.Json reads and writes unless a JsonProperty attribute is added.
    /// </summary>
    public class AutomationRule
    {

        public string guid { get; set; }
        public string ruleNumber { get; set; }
        public string ruleName { get; set; }
        public string moduleType { get; set; }
        /// <summary>
        /// Each match field is an array of patterns and may be null when absent from the JSON.
        /// </summary>
        public string[] sender { get; set; }
        public bool showSender { get; set; }
        public string[] recipients { get; set; }
        public bool showRecipients { get; set; }
        public string[] subject { get; set; }
        public bool showSubject { get; set; }
        public string[] body { get; set; }
        public bool showBody { get; set; }
        public string newItem { get; set; }
        public string contractType { get; set; }
        /// <summary>
        /// requester, assignedTeam and assignee stay as raw JObject, so their inner fields are not
        /// checked when the rule is deserialized.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject requester { get; set; }
        public string practiceArea { get; set; }
        public Newtonsoft.Json.Linq.JObject assignedTeam { get; set; }
        public Newtonsoft.Json.Linq.JObject assignee { get; set; }

        /// <summary>
        /// A criterion counts when its show flag is set and it has patterns; it holds when the
        /// mail's sender, recipients (names and addresses), subject or body contains one of them,
        /// case ignored. The rule matches when it has a counted criterion and all of them hold.
        /// </summary>
        public bool Matches(MailItem mail)
        {
            string recipientsText = string.Join(" ", mail.Recipients.Cast<Recipient>().Select(r => r.Name + " " + (string)r.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E")));
            var criteria = new[]
            {
                new { show = showSender, patterns = sender, text = new Helpers().GetSenderSMTPAddress(mail) + " " + mail.SenderName },
                new { show = showRecipients, patterns = recipients, text = recipientsText },
                new { show = showSubject, patterns = subject, text = mail.Subject },
                new { show = showBody, patterns = body, text = mail.Body },
            }.Where(c => c.show && c.patterns != null && c.patterns.Any(p => !string.IsNullOrEmpty(p))).ToList();
            return criteria.Count > 0 && criteria.All(c => c.patterns.Any(p => !string.IsNullOrEmpty(p) && (c.text ?? "").IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }
}
