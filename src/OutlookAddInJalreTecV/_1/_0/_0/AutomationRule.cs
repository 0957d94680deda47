using Microsoft.Office.Interop.Outlook;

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
    }
}
