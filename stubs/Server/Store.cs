// Stand-in for the product's web server (its data): what the add-in posts is kept here, in memory,
// and every reply is built from it. One user with API keys, the records (matters and litigation
// cases, contracts, tasks, companies, contacts) with their notes and uploaded files, and the
// lookup lists the forms read (company lists, contact categories).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Server
{
    public class StoredFile
    {
        public string Id, Name, ContentType;
        public byte[] Content;
    }

    public class Note
    {
        public string Id, CreatedOn;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<StoredFile> Files = new List<StoredFile>();
    }

    /// <summary>A matter, litigation case, contract, task, company or contact.</summary>
    public class Record
    {
        public string Id, Kind, CreatedOn, ModifiedOn;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<Dictionary<string, string>> Addresses = new List<Dictionary<string, string>>();
        public List<Note> Notes = new List<Note>();
        public List<StoredFile> Files = new List<StoredFile>();

        public string Field(string name) => Fields.TryGetValue(name, out string v) ? v : "";
        public void Touch() => ModifiedOn = Store.Now();
    }

    /// <summary>An API key: it stays valid until refreshed; it may be marked as needing refresh,
    /// at once or after a number of accepted requests.</summary>
    public class ApiKey
    {
        public bool NeedsRefresh;
        public int? RequestsLeft;
    }

    public class Store
    {
        public const string UserId = "1";
        public readonly Dictionary<string, ApiKey> Keys = new Dictionary<string, ApiKey>();

        // Cases (matters and litigation share one numbering, as they share the edit endpoint),
        // contracts, tasks, companies, contacts; notes and files have their own numbering.
        public readonly Dictionary<string, List<Record>> Tables = new[] { "case", "contract", "task", "company", "contact" }
            .ToDictionary(t => t, t => new List<Record>());
        private readonly Dictionary<string, int> counters = new Dictionary<string, int>();

        public static readonly Dictionary<string, string> Priorities = new Dictionary<string, string>
            { { "critical", "Critical" }, { "high", "High" }, { "medium", "Medium" }, { "low", "Low" } };
        public static readonly Dictionary<string, string> LegalTypes = new Dictionary<string, string>
            { { "1", "SAL" }, { "2", "SARL" }, { "3", "Holding" }, { "4", "Offshore" } };
        public static readonly Dictionary<string, string> Countries = new Dictionary<string, string>
            { { "1", "France" }, { "2", "Germany" }, { "3", "Lebanon" }, { "4", "United Arab Emirates" }, { "5", "United Kingdom" }, { "6", "United States" } };
        public static readonly Dictionary<string, string> Currencies = new Dictionary<string, string>
            { { "1", "EUR" }, { "2", "USD" }, { "3", "GBP" }, { "4", "AED" } };
        public static readonly Dictionary<string, string> CompanyCategories = new Dictionary<string, string>
            { { "1", "Client" }, { "2", "Supplier" }, { "3", "Partner" } };
        public static readonly Dictionary<string, string> CompanySubCategories = new Dictionary<string, string>
            { { "1", "Corporate" }, { "2", "Government" }, { "3", "Non-profit" } };
        public static readonly Dictionary<string, string> ContactCategories = new Dictionary<string, string>
            { { "1", "Not Categorized" }, { "2", "Client" }, { "3", "Opponent" }, { "4", "Lawyer" } };

        public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static string NewKey()
        {
            byte[] bytes = new byte[20];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        public string NextId(string table)
        {
            counters.TryGetValue(table, out int n);
            counters[table] = ++n;
            return n.ToString();
        }

        public Record Add(string table, string kind, Dictionary<string, string> fields)
        {
            var record = new Record { Id = NextId(table), Kind = kind, CreatedOn = Now(), Fields = fields };
            record.ModifiedOn = record.CreatedOn;
            Tables[table].Add(record);
            return record;
        }

        /// <summary>Case ids are also accepted with the "M" marker the add-in may store
        /// ("M12", "M0012"); any id is compared as a number when it is one.</summary>
        public Record Find(string table, string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            string wanted = id.Trim();
            if (table == "case") wanted = wanted.Replace("M", "");
            if (int.TryParse(wanted, out int n)) wanted = n.ToString();
            return Tables[table].FirstOrDefault(r => r.Id == wanted);
        }

        public string NewFileId() => NextId("file");
        public string NewNoteId() => NextId("note");
    }
}
