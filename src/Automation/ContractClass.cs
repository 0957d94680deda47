using Newtonsoft.Json.Linq;

namespace Automation
{
    /// <summary>
    /// The values of a new contract. requester stays a raw JObject (as in AutomationRule); its
    /// "id" is posted as requester_id.
    /// </summary>
    public class ContractClass
    {
        public string name { get; set; }
        public string description { get; set; }
        public string type_id { get; set; }
        public JObject requester { get; set; }
        public string assigned_team_id { get; set; }
        public string assignee_id { get; set; }
    }
}
