using System.Collections.Generic;

namespace App4legal.Model.Classes
{
    /// <summary>
    /// The "success" object of the company form lists; each list maps an id to its name.
    /// </summary>
    public class CompanySuccess
    {
        public CompanyData data { get; set; }
    }

    public class CompanyData
    {
        public Dictionary<string, string> Company_Legal_Types { get; set; }
        public Dictionary<string, string> Companies { get; set; }
        public Dictionary<string, string> Countries { get; set; }
        public Dictionary<string, string> Currencies { get; set; }
        public Dictionary<string, string> company_categories { get; set; }
        public Dictionary<string, string> company_sub_categories { get; set; }
    }

    /// <summary>
    /// The "success" object of the reply to adding a company.
    /// </summary>
    public class CompanyResponseSuccess
    {
        public CompanyResponseData data { get; set; }
    }

    public class CompanyResponseData
    {
        public string company_id { get; set; }
        public List<object> money_accounts { get; set; }
    }

    public class IdName
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
