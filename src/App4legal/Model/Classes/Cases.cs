using System.Collections.Generic;

namespace App4legal.Model.Classes
{
    /// <summary>
    /// The "success" object of the records linked to a mail (the "OTACases" user property).
    /// </summary>
    public class Cases
    {
        public List<UrlName> data { get; set; }
    }

    /// <summary>
    /// One linked record. Property names match the JSON keys.
    /// </summary>
    public class UrlName
    {
        public string guid { get; set; }
        public string id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string subject { get; set; }
        public string priority { get; set; }
        public string date { get; set; }
    }
}
