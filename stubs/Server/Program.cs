// Stand-in for the product's web server (the App4Legal web API and its update server), which
// cannot be had here. An HttpListener on 127.0.0.1 that answers exactly the requests the add-in's
// code makes, in the shapes its callers parse ("error" as "" or text or an object, "success.msg",
// "success.data..."), keeping what is posted in memory (Store.cs) and answering from it. Its
// licence endpoint always refuses. One line per request is logged to stdout.
//
//   Server.exe PORT [--key KEY] [--expire-key N] [--updates FOLDER] [--update-version V]
//                   [--product-version V] [--api-version V]
//
// Lines typed on stdin: "expire" (the live key must be refreshed), "task [PRIORITY] TEXT" (adds a
// task, as the web app would), "list" (what the server holds), "help".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>One request: what came in, what goes back, and what the log line says.</summary>
    public class Call
    {
        public HttpListenerRequest Request;
        public string Method, Path, Key;
        public List<KeyValuePair<string, string>> Pairs = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public List<KeyValuePair<string, StoredFile>> Files = new List<KeyValuePair<string, StoredFile>>();
        public int Status = 200;
        public byte[] Body;
        public string ContentType = "application/json; charset=utf-8";
        public string Outcome = "";

        public string Field(string name) => Form.TryGetValue(name, out string v) ? v : null;

        public void Json(JToken reply, string outcome)
        {
            Body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            Outcome = outcome;
        }
    }

    public static class Program
    {
        private static readonly Store store = new Store();
        private static readonly object gate = new object();
        private static string updatesFolder;
        private static string productVersion = "6.0.0";
        private static string apiVersion = "6.1";

        public static int Main(string[] args)
        {
            if (args.Length == 0 || !int.TryParse(args[0], out int port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: Server.exe PORT [--key KEY] [--expire-key N] [--updates FOLDER] [--update-version V] [--product-version V] [--api-version V]");
                return 2;
            }
            string key = null, updateVersion = "1.0.0.0";
            int? expireAfter = null;
            for (int i = 1; i < args.Length; i++)
            {
                string option = args[i];
                string value = i + 1 < args.Length ? args[++i] : null;
                if (value == null) { Console.Error.WriteLine("missing value for " + option); return 2; }
                switch (option)
                {
                    case "--key": key = value; break;
                    case "--expire-key":
                        if (!int.TryParse(value, out int n) || n < 0) { Console.Error.WriteLine("--expire-key takes a number of requests"); return 2; }
                        expireAfter = n; break;
                    case "--updates": updatesFolder = Path.GetFullPath(value); break;
                    case "--update-version": updateVersion = value; break;
                    case "--product-version": productVersion = value; break;
                    case "--api-version": apiVersion = value; break;
                    default: Console.Error.WriteLine("unknown option " + option); return 2;
                }
            }

            key = string.IsNullOrEmpty(key) ? Store.NewKey() : key;
            store.Keys[key] = new ApiKey { RequestsLeft = expireAfter };
            if (updatesFolder == null) updatesFolder = MakeUpdatesFolder(updateVersion);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { listener.Start(); }
            catch (Exception e) { Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + e.Message); return 1; }

            Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/ (the add-in's App4LegalURL)");
            Console.WriteLine("API key (user " + Store.UserId + "): " + key + (expireAfter.HasValue ? "  (needs refresh after " + expireAfter + " requests)" : ""));
            Console.WriteLine("Update server: http://127.0.0.1:" + port + "/updates/ serving " + updatesFolder);
            Console.WriteLine("Product version " + productVersion + ", API version " + apiVersion + "; licence check: always refused");
            Console.WriteLine("Type on stdin: expire | task [priority] TEXT | list | help");
            new Thread(ReadCommands) { IsBackground = true }.Start();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                lock (gate) Serve(context);
            }
        }

        // ---------------------------------------------------------------- requests

        private static void Serve(HttpListenerContext context)
        {
            var c = new Call
            {
                Request = context.Request,
                Method = context.Request.HttpMethod,
                Path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/'),
                Key = context.Request.Headers["X-api-key"],
            };
            // A POST without Content-Length (and not chunked) has been answered "411 Length
            // Required" by HttpListener itself (Mono still hands it over): it is only logged.
            if (c.Method == "POST" && context.Request.Headers["Content-Length"] == null && !string.Equals(context.Request.Headers["Transfer-Encoding"], "chunked", StringComparison.OrdinalIgnoreCase))
            {
                c.Status = 411;
                c.Outcome = "POST without Content-Length (Mono's HttpWebRequest sends none for a POST without body): HttpListener answered 411, not handled";
                Log(c);
                try { context.Response.StatusCode = 411; context.Response.Close(); } catch (ObjectDisposedException) { }
                return;
            }
            try
            {
                ReadBody(c);
                Route(c);
            }
            catch (Exception e)
            {
                c.Status = 500;
                c.Json(new JObject { ["error"] = "Server error: " + e.Message }, "server error " + e.GetType().Name + ": " + e.Message);
            }
            Log(c);
            try
            {
                context.Response.StatusCode = c.Status;
                context.Response.ContentType = c.ContentType;
                context.Response.ContentLength64 = c.Body.Length;
                context.Response.OutputStream.Write(c.Body, 0, c.Body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("  (reply not sent: " + e.Message + ")");
            }
        }

        private static void Route(Call c)
        {
            const string api = "modules/api/";
            Match edit = Regex.Match(c.Path, "^modules/api/(tasks|contracts|cases)/edit/([^/]+)$");
            switch (c.Path)
            {
                // Without a key: Web.getdata and Helpers.GetHttpUrl send none.
                case "modules/outlook/license/checkAvailability":
                    if (Allow(c, "GET")) c.Json(new JObject { ["status"] = "not-valid", ["error"] = "There is no valid App4Legal for Outlook licence for this installation." }, "licence refused");
                    return;
                case api + "administration/getOutlookValue/otaAutoUpdateURL":
                    if (Allow(c, "GET")) c.Json(Ok(null, "http://" + c.Request.Url.Authority + "/updates/"), "update URL");
                    return;
                case "updates/config.xml":
                case "updates/update.zip":
                    if (Allow(c, "GET")) UpdateFile(c);
                    return;

                case api + "users/refresh_api_key": if (Allow(c, "POST") && Authorized(c, true)) RefreshKey(c); return;
                case api + "users/productVersion":
                    if (Allow(c, "POST") && Authorized(c))
                        c.Json(Ok(null, new JObject { ["productVersion"] = productVersion, ["apiVersion"] = apiVersion }), "versions " + productVersion + "/" + apiVersion);
                    return;
                case api + "cases/add_legal_matter": if (Allow(c, "POST") && Authorized(c)) AddCase(c, "Matter"); return;
                case api + "cases/add_litigation": if (Allow(c, "POST") && Authorized(c)) AddCase(c, "Litigation"); return;
                case api + "contracts/add": if (Allow(c, "POST") && Authorized(c)) AddContract(c); return;
                case api + "companies/add":
                    if (Allow(c, "GET", "POST") && Authorized(c)) { if (c.Method == "GET") CompanyLists(c); else AddCompany(c); }
                    return;
                case api + "cases/add_note": if (Allow(c, "POST") && Authorized(c)) Upload(c, "case", "case_id", true); return;
                case api + "contracts/add_email_note": if (Allow(c, "POST") && Authorized(c)) Upload(c, "contract", "contract_id", true); return;
                case api + "cases/add_attachment": if (Allow(c, "POST") && Authorized(c)) Upload(c, "case", "legal_case_id", false); return;
                case api + "documents/contract_upload_file": if (Allow(c, "POST") && Authorized(c)) Upload(c, "contract", "module_record_id", false); return;
                case api + "contacts/add": if (Allow(c, "GET") && Authorized(c)) ContactCategories(c); return;
                case api + "contacts/bulk_add": if (Allow(c, "POST") && Authorized(c)) BulkAddContacts(c); return;
            }
            if (edit.Success)
            {
                if (Allow(c, "GET") && Authorized(c)) Edit(c, edit.Groups[1].Value, edit.Groups[2].Value);
                return;
            }
            c.Status = 404;
            c.Json(new JObject { ["error"] = "No such endpoint: " + c.Method + " /" + c.Path }, "not found");
        }

        private static bool Allow(Call c, params string[] methods)
        {
            if (methods.Contains(c.Method)) return true;
            c.Status = 405;
            c.Json(new JObject { ["error"] = "Method " + c.Method + " is not allowed here." }, "method not allowed");
            return false;
        }

        /// <summary>An unknown key gets error.code "unauthorized" (what Helpers.checkError and the
        /// pages handle: sign out); a key marked as needing refresh gets "refresh_key_required"
        /// (what Web.isRefreshTokenExpired looks for), except on the refresh endpoint itself.</summary>
        private static bool Authorized(Call c, bool refreshing = false)
        {
            if (string.IsNullOrEmpty(c.Key) || !store.Keys.TryGetValue(c.Key, out ApiKey key))
            {
                c.Json(ErrorCode("unauthorized", "Invalid or revoked API key."), "unknown key");
                return false;
            }
            if (refreshing) return true;
            if (!key.NeedsRefresh && key.RequestsLeft == 0) key.NeedsRefresh = true;
            if (key.NeedsRefresh)
            {
                c.Json(ErrorCode("refresh_key_required", "The API key has to be refreshed."), "key needs refresh");
                return false;
            }
            if (key.RequestsLeft > 0) key.RequestsLeft--;
            return true;
        }

        private static void RefreshKey(Call c)
        {
            string fresh = Store.NewKey();
            store.Keys.Remove(c.Key);
            store.Keys[fresh] = new ApiKey();
            c.Json(Ok("The API key has been refreshed.", new JObject { ["key"] = fresh }), "new key " + Short(fresh) + ", old key revoked");
        }

        private static void UpdateFile(Call c)
        {
            string name = c.Path.Substring("updates/".Length);
            string file = Path.Combine(updatesFolder, name);
            if (!File.Exists(file))
            {
                c.Status = 404;
                c.Json(new JObject { ["error"] = name + " is not in the update folder." }, "no " + name);
                return;
            }
            c.Body = File.ReadAllBytes(file);
            c.ContentType = name.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/zip";
            c.Outcome = name + " (" + c.Body.Length + " B)";
        }

        // ---------------------------------------------------------------- records

        private static void AddCase(Call c, string category)
        {
            var errors = new JObject();
            if (string.IsNullOrWhiteSpace(c.Field("subject"))) errors["subject"] = "The subject field is required.";
            CheckPriority(c, errors);
            if (Refused(c, errors)) return;
            Record record = store.Add("case", category, Fields(c));
            c.Json(Ok(category + " M" + record.Id.PadLeft(8, '0') + " has been added successfully.", new JObject { ["case_id"] = record.Id }),
                "created " + category.ToLowerInvariant() + " case " + record.Id);
        }

        private static void AddContract(Call c)
        {
            var errors = new JObject();
            if (string.IsNullOrWhiteSpace(c.Field("name"))) errors["name"] = "The name field is required.";
            CheckPriority(c, errors);
            if (Refused(c, errors)) return;
            Record record = store.Add("contract", "Contract", Fields(c));
            c.Json(Ok("Contract " + record.Id + " has been added successfully.", new JObject { ["contract_id"] = record.Id }), "created contract " + record.Id);
        }

        /// <summary>The lists AddCompanyV8.Fill_Data reads (id to name), companies from the store.</summary>
        private static void CompanyLists(Call c)
        {
            var companies = new JObject();
            foreach (Record r in store.Tables["company"]) companies[r.Id] = r.Field("name");
            var data = new JObject
            {
                ["Company_Legal_Types"] = JObject.FromObject(Store.LegalTypes),
                ["Companies"] = companies,
                ["Countries"] = JObject.FromObject(Store.Countries),
                ["Currencies"] = JObject.FromObject(Store.Currencies),
                ["company_categories"] = JObject.FromObject(Store.CompanyCategories),
                ["company_sub_categories"] = JObject.FromObject(Store.CompanySubCategories),
            };
            c.Json(Ok(null, data), "company lists (" + companies.Count + " companies)");
        }

        private static void AddCompany(Call c)
        {
            var errors = new JObject();
            string name = (c.Field("name") ?? "").Trim();
            if (name.Length == 0) errors["name"] = "The name field is required.";
            else if (store.Tables["company"].Any(r => string.Equals(r.Field("name"), name, StringComparison.OrdinalIgnoreCase)))
                errors["name"] = "A company named \"" + name + "\" already exists.";
            CheckId(c, errors, "company_id", store.Tables["company"].ToDictionary(r => r.Id, r => r.Field("name")));
            CheckId(c, errors, "nationality_id", Store.Countries);
            CheckId(c, errors, "company_legal_type_id", Store.LegalTypes);
            CheckId(c, errors, "capitalCurrency", Store.Currencies);
            CheckId(c, errors, "company_category_id", Store.CompanyCategories);
            CheckId(c, errors, "company_sub_category_id", Store.CompanySubCategories);
            foreach (var pair in c.Pairs.Where(p => p.Key.StartsWith("Company_Users[") && p.Value.Length > 0 && p.Value != Store.UserId))
                errors[pair.Key] = "There is no user " + pair.Value + ".";

            var addresses = Indexed(c, "addresses");
            foreach (var address in addresses)
            {
                if (address.TryGetValue("country", out string country) && country.Length > 0 && !Store.Countries.ContainsKey(country))
                    errors["addresses[country]"] = "There is no country " + country + ".";
            }
            if (Refused(c, errors)) return;

            var fields = Fields(c, k => !k.StartsWith("addresses[") && !k.StartsWith("Company_Users"));
            fields["name"] = name;
            fields["Company_Users"] = string.Join(",", c.Pairs.Where(p => p.Key.StartsWith("Company_Users[")).Select(p => p.Value));
            Record record = store.Add("company", "Company", fields);
            record.Addresses = addresses.Where(a => a.Count > 0).ToList();
            c.Json(Ok("Company " + name + " has been added successfully.", new JObject { ["company_id"] = record.Id, ["money_accounts"] = new JArray() }),
                "created company " + record.Id + " with " + record.Addresses.Count + " address(es)");
        }

        /// <summary>What ResolveOldActivitySaved and LatestResolveOldActivitySaved read:
        /// tasks: data.formData.priorities, data.taskValues.{description, priority, dueDate,
        /// caseArrivalDate, modifiedOn, createdOn}; contracts: data.contract.{name, priority,
        /// modifiedOn}; cases: data.formData.priorities, data.caseValues.{subject, description,
        /// priority, dueDate, caseArrivalDate, modifiedOn, createdOn}. A missing record is a
        /// non-empty "error" string (the callers cast "error" to string).</summary>
        private static void Edit(Call c, string module, string id)
        {
            string table = module.TrimEnd('s');
            Record record = store.Find(table, id);
            if (record == null)
            {
                c.Json(new JObject { ["error"] = "There is no " + table + " with id " + id + "." }, "no " + table + " " + id);
                return;
            }
            JObject values = Values(record);
            var formData = new JObject { ["priorities"] = JObject.FromObject(Store.Priorities) };
            JObject data;
            switch (table)
            {
                case "task": Defaults(values, "description", "priority", "dueDate", "caseArrivalDate"); data = new JObject { ["formData"] = formData, ["taskValues"] = values }; break;
                case "contract": Defaults(values, "name", "priority", "description"); data = new JObject { ["contract"] = values }; break;
                default: Defaults(values, "subject", "description", "priority", "dueDate", "caseArrivalDate"); data = new JObject { ["formData"] = formData, ["caseValues"] = values }; break;
            }
            c.Json(Ok(null, data), table + " " + record.Id + " (" + record.Notes.Count + " notes, " + record.Files.Count + " files)");
        }

        /// <summary>The uploads of App4Legal_API_Reference: notes (with the mail and its
        /// attachments as files) and attachment/document uploads. Files are kept with the record.</summary>
        private static void Upload(Call c, string table, string idField, bool asNote)
        {
            Record record = store.Find(table, c.Field(idField));
            if (record == null)
            {
                c.Json(new JObject { ["error"] = new JObject { [idField] = string.IsNullOrEmpty(c.Field(idField)) ? "The " + idField + " field is required." : "There is no " + table + " with id " + c.Field(idField) + "." } },
                    "refused: no " + table + " '" + c.Field(idField) + "'");
                return;
            }
            var files = c.Files.Select(f => f.Value).ToList();
            var names = new JArray(files.Select(f => new JObject { ["id"] = f.Id, ["name"] = f.Name, ["size"] = f.Content.Length }));
            record.Touch();
            if (asNote)
            {
                var note = new Note { Id = store.NewNoteId(), CreatedOn = Store.Now(), Fields = Fields(c, k => k != idField), Files = files };
                record.Notes.Add(note);
                record.Files.AddRange(files);
                c.Json(Ok("The note has been added.", new JObject { ["note_id"] = note.Id, [idField] = record.Id, ["files"] = names }),
                    "note " + note.Id + " on " + table + " " + record.Id + " with " + files.Count + " file(s)");
                return;
            }
            if (files.Count == 0)
            {
                c.Json(new JObject { ["error"] = new JObject { ["file"] = "No file was uploaded." } }, "refused: no files");
                return;
            }
            record.Files.AddRange(files);
            c.Json(Ok(files.Count + " file(s) uploaded.", new JObject { [idField] = record.Id, ["files"] = names }),
                files.Count + " file(s) on " + table + " " + record.Id);
        }

        /// <summary>syncOutlookContactsToServer reads success.data.formData.categories_data, a
        /// list of string maps, and takes the "id" of the one whose keyName is "Not Categorized".</summary>
        private static void ContactCategories(Call c)
        {
            var list = new JArray(Store.ContactCategories.Select(p => new JObject { ["id"] = p.Key, ["keyName"] = p.Value }));
            c.Json(Ok(null, new JObject { ["formData"] = new JObject { ["categories_data"] = list } }), "contact categories");
        }

        /// <summary>contacts[i][field]=value for each contact; each one is added, found already
        /// there (same first name, last name and e-mail), or refused.</summary>
        private static void BulkAddContacts(Call c)
        {
            var contacts = Indexed(c, "contacts");
            if (contacts.Count == 0)
            {
                c.Json(new JObject { ["error"] = "No contacts were sent." }, "refused: no contacts");
                return;
            }
            JArray added = new JArray(), existing = new JArray(), failed = new JArray();
            for (int i = 0; i < contacts.Count; i++)
            {
                var fields = contacts[i];
                string Get(string k) => fields.TryGetValue(k, out string v) ? v.Trim() : "";
                if (Get("firstName").Length == 0 && Get("lastName").Length == 0)
                    failed.Add(new JObject { ["index"] = i, ["msg"] = "A first or last name is required." });
                else if (!Store.ContactCategories.ContainsKey(Get("contact_category_id")))
                    failed.Add(new JObject { ["index"] = i, ["msg"] = "There is no contact category " + Get("contact_category_id") + "." });
                else
                {
                    Record same = store.Tables["contact"].FirstOrDefault(r => r.Field("firstName") == Get("firstName") && r.Field("lastName") == Get("lastName")
                        && string.Equals(r.Field("email"), Get("email"), StringComparison.OrdinalIgnoreCase));
                    if (same != null) { existing.Add(new JObject { ["index"] = i, ["id"] = same.Id }); continue; }
                    Record record = store.Add("contact", "Contact", fields.ToDictionary(p => p.Key, p => p.Value.Trim()));
                    added.Add(new JObject { ["index"] = i, ["id"] = record.Id });
                }
            }
            string summary = added.Count + " contact(s) added, " + existing.Count + " already there, " + failed.Count + " refused.";
            c.Json(Ok(summary, new JObject { ["total"] = contacts.Count, ["added"] = added, ["existing"] = existing, ["failed"] = failed }), summary);
        }

        // ---------------------------------------------------------------- helpers

        private static JObject Ok(string msg, JToken data)
        {
            var success = new JObject();
            if (msg != null) success["msg"] = msg;
            success["data"] = data;
            return new JObject { ["error"] = "", ["success"] = success };
        }

        private static JObject ErrorCode(string code, string msg) => new JObject { ["error"] = new JObject { ["code"] = code, ["msg"] = msg } };

        /// <summary>Field errors go back as an "error" object (field to message), as the callers
        /// that show them expect.</summary>
        private static bool Refused(Call c, JObject errors)
        {
            if (errors.Count == 0) return false;
            c.Json(new JObject { ["error"] = errors }, "refused: " + string.Join("; ", errors.Properties().Select(p => p.Name + " " + p.Value)));
            return true;
        }

        private static void CheckPriority(Call c, JObject errors)
        {
            string priority = c.Field("priority");
            if (!string.IsNullOrEmpty(priority) && !Store.Priorities.ContainsKey(priority)) errors["priority"] = "There is no priority " + priority + ".";
        }

        private static void CheckId(Call c, JObject errors, string field, Dictionary<string, string> known)
        {
            string id = c.Field(field);
            if (!string.IsNullOrEmpty(id) && !known.ContainsKey(id)) errors[field] = "There is no " + field + " " + id + ".";
        }

        private static Dictionary<string, string> Fields(Call c, Func<string, bool> keep = null)
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in c.Pairs) if (keep == null || keep(pair.Key)) fields[pair.Key] = pair.Value;
            return fields;
        }

        /// <summary>name[i][field]=value pairs as one map per index, in index order.</summary>
        private static List<Dictionary<string, string>> Indexed(Call c, string name)
        {
            var rows = new SortedDictionary<int, Dictionary<string, string>>();
            foreach (var pair in c.Pairs)
            {
                Match m = Regex.Match(pair.Key, "^" + name + @"\[(\d+)\]\[(\w+)\]$");
                if (!m.Success) continue;
                int index = int.Parse(m.Groups[1].Value);
                if (!rows.TryGetValue(index, out var row)) rows[index] = row = new Dictionary<string, string>();
                row[m.Groups[2].Value] = pair.Value;
            }
            return rows.Values.ToList();
        }

        private static JObject Values(Record r)
        {
            var values = JObject.FromObject(r.Fields);
            values["id"] = r.Id;
            if (values["category"] == null) values["category"] = r.Kind;
            values["createdOn"] = r.CreatedOn;
            values["modifiedOn"] = r.ModifiedOn;
            if (r.Addresses.Count > 0) values["addresses"] = JArray.FromObject(r.Addresses);
            values["notes"] = new JArray(r.Notes.Select(n => new JObject
            {
                ["id"] = n.Id, ["createdOn"] = n.CreatedOn, ["fields"] = JObject.FromObject(n.Fields),
                ["files"] = new JArray(n.Files.Select(f => f.Name)),
            }));
            values["attachments"] = new JArray(r.Files.Select(f => new JObject { ["id"] = f.Id, ["name"] = f.Name, ["size"] = f.Content.Length }));
            return values;
        }

        private static void Defaults(JObject values, params string[] names)
        {
            foreach (string name in names) if (values[name] == null) values[name] = "";
        }

        private static void ReadBody(Call c)
        {
            if (!c.Request.HasEntityBody) return;
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                c.Request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string type = c.Request.ContentType ?? "";
            Match boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
                ReadMultipart(c, body, boundary.Groups[1].Value);
            else
            {
                foreach (string part in Encoding.UTF8.GetString(body).Split('&'))
                {
                    if (part.Length == 0) continue;
                    int eq = part.IndexOf('=');
                    AddPair(c, WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq)), eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1)));
                }
            }
        }

        private static void AddPair(Call c, string name, string value)
        {
            c.Pairs.Add(new KeyValuePair<string, string>(name, value));
            c.Form[name] = value;
        }

        /// <summary>multipart/form-data: fields as text, parts with a filename as files (their
        /// bytes as sent). Field values are kept as sent, without URL decoding.</summary>
        private static void ReadMultipart(Call c, byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
            int at = IndexOf(body, delimiter, 0);
            while (at >= 0)
            {
                int start = at + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                start += 2;
                int next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                int end = next - 2;
                int headersEnd = IndexOf(body, blank, start);
                if (headersEnd >= 0 && headersEnd <= end)
                {
                    string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                    byte[] content = new byte[Math.Max(0, end - headersEnd - 4)];
                    Buffer.BlockCopy(body, headersEnd + 4, content, 0, content.Length);
                    string name = Regex.Match(headers, @";\s*name=""([^""]*)""").Groups[1].Value;
                    Match fileName = Regex.Match(headers, @";\s*filename=""([^""]*)""");
                    if (fileName.Success)
                    {
                        Match contentType = Regex.Match(headers, @"Content-Type:\s*([^\r\n]+)", RegexOptions.IgnoreCase);
                        var file = new StoredFile { Id = store.NewFileId(), Name = Path.GetFileName(fileName.Groups[1].Value), Content = content,
                            ContentType = contentType.Success ? contentType.Groups[1].Value.Trim() : "application/octet-stream" };
                        c.Files.Add(new KeyValuePair<string, StoredFile>(name, file));
                    }
                    else AddPair(c, name, Encoding.UTF8.GetString(content));
                }
                at = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        private static string Short(string key) => string.IsNullOrEmpty(key) ? "-" : key.Length <= 10 ? key : key.Substring(0, 8) + "…";

        private static string Clip(string value)
        {
            value = value.Replace("\r", "").Replace("\n", "\\n");
            return value.Length <= 40 ? value : value.Substring(0, 37) + "...";
        }

        private static void Log(Call c)
        {
            var line = new StringBuilder(DateTime.Now.ToString("HH:mm:ss") + " " + c.Method + " /" + c.Path);
            if (c.Key != null) line.Append(" key=" + Short(c.Key));
            foreach (var pair in c.Pairs.Take(14)) line.Append(" " + pair.Key + "=" + Clip(pair.Value));
            if (c.Pairs.Count > 14) line.Append(" (+" + (c.Pairs.Count - 14) + " fields)");
            if (c.Files.Count > 0) line.Append(" files=[" + string.Join(", ", c.Files.Select(f => f.Key + ":" + f.Value.Name + " " + f.Value.Content.Length + " B")) + "]");
            line.Append(" -> " + c.Status + " " + c.Outcome);
            Console.WriteLine(line);
        }

        // ---------------------------------------------------------------- update folder, stdin

        /// <summary>Without --updates: a temporary folder with config.xml (the given version) and
        /// an update.zip, as the update server the add-in downloads from.</summary>
        private static string MakeUpdatesFolder(string version)
        {
            string folder = Path.Combine(Path.GetTempPath(), "server-updates-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "config.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<config>\n  <version>" + WebUtility.HtmlEncode(version) + "</version>\n</config>\n");
            using (var zip = ZipFile.Open(Path.Combine(folder, "update.zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("readme.txt").Open()))
                writer.WriteLine("Update " + version + " served by the server stand-in (no set-up program inside).");
            return folder;
        }

        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                lock (gate)
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        case "expire":
                            foreach (var pair in store.Keys) pair.Value.NeedsRefresh = true;
                            Console.WriteLine("marked as needing refresh: " + string.Join(", ", store.Keys.Keys.Select(Short)));
                            break;
                        case "task":
                            bool hasPriority = words.Length > 2 && Store.Priorities.ContainsKey(words[1]);
                            string text = string.Join(" ", words.Skip(hasPriority ? 2 : 1));
                            if (text.Length == 0) { Console.WriteLine("task [critical|high|medium|low] TEXT"); break; }
                            Record task = store.Add("task", "Task", new Dictionary<string, string> { ["description"] = text, ["priority"] = hasPriority ? words[1] : "medium" });
                            Console.WriteLine("added task " + task.Id + ": " + text);
                            break;
                        case "list":
                            Console.WriteLine("keys: " + string.Join(", ", store.Keys.Select(k => k.Key + (k.Value.NeedsRefresh ? " (needs refresh)" : k.Value.RequestsLeft.HasValue ? " (" + k.Value.RequestsLeft + " requests left)" : ""))));
                            foreach (var table in store.Tables)
                                foreach (Record r in table.Value)
                                {
                                    string title = new[] { r.Field("subject"), r.Field("name"), r.Field("description"), (r.Field("firstName") + " " + r.Field("lastName")).Trim() }.FirstOrDefault(t => t.Length > 0) ?? "";
                                    Console.WriteLine("  " + table.Key + " " + r.Id + " " + r.Kind + " \"" + Clip(title) + "\" notes=" + r.Notes.Count
                                        + " files=[" + string.Join(", ", r.Files.Select(f => f.Name + " " + f.Content.Length + " B")) + "]");
                                }
                            break;
                        default:
                            Console.WriteLine("commands: expire | task [critical|high|medium|low] TEXT | list | help");
                            break;
                    }
                }
            }
        }
    }
}
