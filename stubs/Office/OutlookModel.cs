// Stand-in for Microsoft Outlook itself: a plain in-memory Outlook behind the interfaces of
// Outlook.cs. One running application (OutlookStandIn.Current) with one store, one account and the
// default folders; mail, contact and appointment items; an explorer with a selection; inspectors;
// attachments held as bytes and written to real files; recipients and user properties.
// No MAPI store, no rendering, no sending. The public members of OutlookStandIn are the driver the
// host and the tests use (add and deliver mails, select, open inspectors, register CLSIDs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>The one running Outlook. Every <c>new Application()</c> works on <see cref="Current"/>.</summary>
    public sealed class OutlookStandIn
    {
        public static readonly Guid ApplicationClsid = new Guid("0006F03A-0000-0000-C000-000000000046");
        static readonly object sync = new object();
        static OutlookStandIn current;

        public static OutlookStandIn Current { get { lock (sync) return current ?? (current = new OutlookStandIn("Outlook User", "user@example.com")); } }

        /// <summary>Replaces the running Outlook by an empty one (event subscriptions are dropped).</summary>
        public static OutlookStandIn Reset(string userName = "Outlook User", string smtpAddress = "user@example.com")
        {
            lock (sync) return current = new OutlookStandIn(userName, smtpAddress);
        }

        /// <summary>What <c>MailItem.MAPIOBJECT</c> returns; the host may wrap the mail in its own MAPI message type.</summary>
        public static Func<MailItem, object> MapiObjectFactory { get; set; } = mail => mail;

        /// <summary>Puts <paramref name="type"/> into Mono's CLSID table, so that
        /// <c>Activator.CreateInstance(Type.GetTypeFromCLSID(clsid))</c> creates it.</summary>
        public static void RegisterClsid(Guid clsid, Type type)
        {
            var field = typeof(Type).Assembly.GetType("System.RuntimeType")?.GetField("clsid_types", BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null) throw new PlatformNotSupportedException("The runtime has no CLSID table (System.RuntimeType.clsid_types); this works under Mono only.");
            lock (sync)
            {
                var table = (Dictionary<Guid, Type>)field.GetValue(null);
                if (table == null) field.SetValue(null, table = new Dictionary<Guid, Type>());
                lock (table) table[clsid] = type;
            }
        }

        /// <summary>Registers <see cref="ApplicationClass"/> for Outlook's application CLSID.</summary>
        public static void RegisterComClasses() => RegisterClsid(ApplicationClsid, typeof(ApplicationClass));

        internal readonly NameSpaceClass session;
        internal readonly StoreClass store = new StoreClass();
        internal readonly AccountClass account;
        internal readonly FolderClass inbox, sentMail, drafts, contacts, calendar;
        internal readonly ExplorerClass explorer;
        internal InspectorClass activeInspector;
        internal ApplicationEvents_11_NewMailExEventHandler newMailEx;
        int sequence;

        OutlookStandIn(string userName, string smtpAddress)
        {
            account = new AccountClass(store, userName, smtpAddress);
            inbox = new FolderClass("Inbox", store);
            sentMail = new FolderClass("Sent Items", store);
            drafts = new FolderClass("Drafts", store);
            contacts = new FolderClass("Contacts", store);
            calendar = new FolderClass("Calendar", store);
            session = new NameSpaceClass(this);
            explorer = new ExplorerClass(inbox);
        }

        public NameSpace Session => session;
        public Explorer Explorer => explorer;
        public Inspector ActiveInspector => activeInspector;
        public Account Account => account;

        /// <summary>Puts a received mail into the Inbox without raising any event (mail that was already there).
        /// Addresses are "Name &lt;address&gt;" or "address"; <paramref name="to"/> and <paramref name="cc"/> are lists separated by ';'.</summary>
        public MailItem AddInboxMail(string from, string to, string subject, string body, string htmlBody = null, string cc = null,
            DateTime? receivedTime = null, params string[] attachmentFiles)
        {
            var mail = NewReceivedMail(from, to, subject, body, htmlBody, cc, receivedTime, attachmentFiles);
            AddToFolder(inbox, mail, false);
            return mail;
        }

        /// <summary>Delivers a new mail to the Inbox as Outlook does: Inbox <c>Items.ItemAdd</c>, then <c>Application.NewMailEx</c>.</summary>
        public MailItem DeliverNewMail(string from, string to, string subject, string body, string htmlBody = null, string cc = null,
            DateTime? receivedTime = null, params string[] attachmentFiles)
        {
            var mail = NewReceivedMail(from, to, subject, body, htmlBody, cc, receivedTime, attachmentFiles);
            AddToFolder(inbox, mail, true);
            newMailEx?.Invoke(mail.EntryID);
            return mail;
        }

        /// <summary>Sets the explorer's selection (and its current folder to the folder of the first item).</summary>
        public void Select(params object[] items)
        {
            explorer.selection.items = (items ?? new object[0]).ToList();
            if (items != null && items.Length > 0 && items[0] is ItemBase first && first.folder != null) explorer.CurrentFolder = first.folder;
        }

        /// <summary>Opens an item in an inspector, which becomes the active inspector.</summary>
        public Inspector OpenInspector(object item) => activeInspector = ((ItemBase)item).Inspector;

        /// <summary>Closes the active inspector.</summary>
        public void CloseInspector() => activeInspector = null;

        /// <summary>The mail as an RFC 822 message (also what <c>SaveAs</c> writes for olMSG).</summary>
        public static string ToRfc822(MailItem mail) => ((MailItemClass)mail).ToRfc822();

        MailItemClass NewReceivedMail(string from, string to, string subject, string body, string htmlBody, string cc, DateTime? receivedTime, string[] attachmentFiles)
        {
            var sender = Address.Parse(from ?? "");
            var mail = new MailItemClass(this)
            {
                Subject = subject ?? "", senderName = sender.Name, senderAddress = sender.Email, receivedByName = account.UserName,
                receivedTime = Truncate(receivedTime ?? DateTime.Now),
            };
            if (body != null) mail.Body = body;
            if (htmlBody != null) mail.HTMLBody = htmlBody;
            mail.To = to;
            mail.CC = cc;
            foreach (var file in attachmentFiles ?? new string[0]) mail.Attachments.Add(file);
            return mail;
        }

        static DateTime Truncate(DateTime t) => new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, t.Kind);

        internal object CreateItem(OlItemType type)
        {
            switch (type)
            {
                case OlItemType.olMailItem: return new MailItemClass(this);
                case OlItemType.olAppointmentItem: return new AppointmentItemClass(this);
                case OlItemType.olContactItem: return new ContactItemClass(this);
                case OlItemType.olDistributionListItem: return new DistListItemClass(this);
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        internal FolderClass GetDefaultFolder(OlDefaultFolders type)
        {
            switch (type)
            {
                case OlDefaultFolders.olFolderInbox: return inbox;
                case OlDefaultFolders.olFolderSentMail: return sentMail;
                case OlDefaultFolders.olFolderDrafts: return drafts;
                case OlDefaultFolders.olFolderContacts: return contacts;
                case OlDefaultFolders.olFolderCalendar: return calendar;
                // Outlook returns any of its default folders, such as Tasks or Notes. This stub
                // knows only the five folders built in the constructor and throws a COMException
                // for every other value.
                default: throw new COMException("The default folder does not exist in this stand-in.");
            }
        }

        internal IEnumerable<FolderClass> Folders => new[] { inbox, sentMail, drafts, contacts, calendar };

        internal void AddToFolder(FolderClass folder, ItemBase item, bool raiseItemAdd)
        {
            if (item.EntryID == null)
            {
                item.sequence = Interlocked.Increment(ref sequence);
                item.EntryID = "00000000" + store.guid.ToString("N").ToUpperInvariant() + item.sequence.ToString("X8");
            }
            item.folder?.items.Remove(item);
            item.folder = folder;
            folder.items.Add(item, raiseItemAdd);
        }

        internal object FindItem(string entryId) =>
            Folders.SelectMany(f => f.items.Snapshot()).FirstOrDefault(i => string.Equals(((ItemBase)i).EntryID, entryId, StringComparison.OrdinalIgnoreCase));
    }

    public class ApplicationClass : Application
    {
        static OutlookStandIn Outlook => OutlookStandIn.Current;
        public NameSpace Session => Outlook.session;
        /// <summary>
        /// This is a fixed build string. Outlook reports the version that is actually installed.
        /// </summary>
        public string Version => "16.0.0.17328";
        public Explorer ActiveExplorer() => Outlook.explorer;
        public Inspector ActiveInspector() => Outlook.activeInspector;
        public object CreateItem(OlItemType ItemType) => Outlook.CreateItem(ItemType);
        /// <summary>
        /// The Type argument is ignored and the one session is always returned. Outlook supports
        /// only "MAPI" here.
        /// </summary>
        public NameSpace GetNamespace(string Type) => Outlook.session;
        public event ApplicationEvents_11_NewMailExEventHandler NewMailEx
        {
            add { Outlook.newMailEx += value; }
            remove { Outlook.newMailEx -= value; }
        }
    }

    public class NameSpaceClass : NameSpace
    {
        readonly OutlookStandIn outlook;
        internal NameSpaceClass(OutlookStandIn outlook) { this.outlook = outlook; }
        public Accounts Accounts => new AccountsClass(outlook.account);
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => outlook.GetDefaultFolder(FolderType);
        /// <summary>
        /// EntryIDStore is ignored, unlike in Outlook, which uses it to choose the store. Only the
        /// five default folders are searched, and the ID is compared without regard to case.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null) =>
            outlook.FindItem(EntryIDItem) ?? throw new COMException("The operation failed. An object could not be found.");
    }

    public class AccountsClass : Accounts
    {
        readonly Account[] accounts;
        internal AccountsClass(params Account[] accounts) { this.accounts = accounts; }
        public IEnumerator GetEnumerator() => accounts.GetEnumerator();
    }

    public class AccountClass : Account
    {
        internal AccountClass(Store store, string userName, string smtpAddress) { DeliveryStore = store; UserName = userName; SmtpAddress = DisplayName = smtpAddress; }
        /// <summary>
        /// This is always olPop3. In Outlook the type follows the account's configuration, so an
        /// Exchange account gives olExchange.
        /// </summary>
        public OlAccountType AccountType => OlAccountType.olPop3;
        public Store DeliveryStore { get; }
        /// <summary>The account's name in Outlook's account settings: its address until the user renames it.</summary>
        public string DisplayName { get; set; }
        public string SmtpAddress { get; }
        public string UserName { get; }
    }

    public class StoreClass : Store
    {
        internal readonly Guid guid = Guid.NewGuid();
        /// <summary>
        /// This is always true. In Outlook it depends on the store, and for a store where it is
        /// false, GetConversation returns null; that case never arises with this stub.
        /// </summary>
        public bool IsConversationEnabled => true;
        public string StoreID => "0000000038A1BB1005E5101AA1BB08002B2A56C20000" + guid.ToString("N").ToUpperInvariant();
    }

    public class FolderClass : Folder
    {
        internal readonly ItemsClass items = new ItemsClass();
        internal FolderClass(string name, Store store) { Name = name; Store = store; }
        public Items Items => items;
        public string Name { get; }
        public Store Store { get; }
    }

    public class ItemsClass : Items
    {
        readonly List<object> list = new List<object>();
        public int Count { get { lock (list) return list.Count; } }
        public IEnumerator GetEnumerator() => Snapshot().GetEnumerator();
        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        internal object[] Snapshot() { lock (list) return list.ToArray(); }
        internal void Remove(object item) { lock (list) list.Remove(item); }
        internal void Add(object item, bool raiseItemAdd)
        {
            lock (list) list.Add(item);
            if (raiseItemAdd) ItemAdd?.Invoke(item);
        }
    }

    public class ExplorerClass : Explorer
    {
        internal readonly SelectionClass selection;
        internal ExplorerClass(MAPIFolder folder) { CurrentFolder = folder; selection = new SelectionClass(this); }
        /// <summary>The reply being written in the reading pane; the host may set it.</summary>
        public object ActiveInlineResponse { get; set; }
        public MAPIFolder CurrentFolder { get; set; }
        public Selection Selection => selection;
    }

    public class SelectionClass : Selection
    {
        internal List<object> items = new List<object>();
        internal SelectionClass(Explorer parent) { Parent = parent; }
        public int Count => items.Count;
        public object Parent { get; }
        /// <summary>
        /// The index is 1-based, as in Outlook. An index out of range, however, throws
        /// ArgumentOutOfRangeException from the list here instead of the COMException Outlook
        /// raises.
        /// </summary>
        public object this[object Index] => items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => items.ToArray().GetEnumerator();
    }

    public class InspectorClass : Inspector
    {
        readonly Word.DocumentClass editor = new Word.DocumentClass();
        internal InspectorClass(object item) { CurrentItem = item; }
        public object CurrentItem { get; }
        /// <summary>The Word document of the item's body; its <c>Application.Selection.Text</c> is the selected text.</summary>
        public object WordEditor => editor;
    }

    /// <summary>What mail, contact and appointment items share: identity, folder, inspector.</summary>
    public abstract class ItemBase
    {
        internal static readonly DateTime NoDate = new DateTime(4501, 1, 1);
        internal readonly OutlookStandIn outlook;
        internal FolderClass folder;
        internal int sequence;
        InspectorClass inspector;
        internal ItemBase(OutlookStandIn outlook) { this.outlook = outlook; }
        internal abstract FolderClass DefaultFolder { get; }
        internal InspectorClass Inspector => inspector ?? (inspector = new InspectorClass(this));
        public string EntryID { get; internal set; }
        public object Parent => folder ?? DefaultFolder;
        /// <summary>Keeps the item: a new item goes to its default folder (Drafts, Calendar, Contacts).</summary>
        public void Save() { if (folder == null) outlook.AddToFolder(DefaultFolder, this, true); }
    }

    public class MailItemClass : ItemBase, MailItem
    {
        internal string senderName, senderAddress, receivedByName, body, htmlBody;
        internal DateTime receivedTime = NoDate;
        readonly RecipientsClass recipients = new RecipientsClass();
        readonly AttachmentsClass attachments = new AttachmentsClass();
        readonly UserPropertiesClass userProperties = new UserPropertiesClass();
        internal MailItemClass(OutlookStandIn outlook) : base(outlook) { }
        internal override FolderClass DefaultFolder => outlook.drafts;

        public Attachments Attachments => attachments;
        public string Body
        {
            // For an HTML-only body, the text is a rough tag strip: head, style and script blocks
            // are dropped, and br, /p, /div and /tr tags become line breaks. For example,
            // "<p>a</p><p>b</p>" gives "a\r\nb". The result can differ from the plain text Outlook
            // produces.
            get => body ?? (htmlBody == null ? "" : HtmlToText(htmlBody));
            set => body = value;
        }
        public string CC { get => recipients.Names(OlMailRecipientType.olCC); set => recipients.Replace(OlMailRecipientType.olCC, value); }
        public Inspector GetInspector => Inspector;
        public string HTMLBody
        {
            get => htmlBody ?? "<html><body>" + WebUtility.HtmlEncode(Body).Replace("\r\n", "\n").Replace("\n", "<br>\r\n") + "</body></html>";
            set => htmlBody = value;
        }
        /// <summary>
        /// By default this is the MailItemClass itself, not the MAPI IMessage Outlook returns. A
        /// cast to a ComImport MAPI interface therefore fails unless the host sets
        /// MapiObjectFactory.
        /// </summary>
        public object MAPIOBJECT => OutlookStandIn.MapiObjectFactory(this);
        public string MessageClass { get; set; } = "IPM.Note";
        public string ReceivedByName => receivedByName;
        public DateTime ReceivedTime => receivedTime;
        public Recipients Recipients => recipients;
        public AddressEntry Sender => senderAddress == null ? null : new AddressEntryClass(senderAddress);
        public string SenderEmailAddress => senderAddress;
        /// <summary>
        /// This is always "SMTP" when a sender is set. Outlook gives "EX" for Exchange senders, a
        /// case this stub never produces.
        /// </summary>
        public string SenderEmailType => senderAddress == null ? null : "SMTP";
        public string SenderName => senderName;
        public string Subject { get; set; } = "";
        public string To { get => recipients.Names(OlMailRecipientType.olTo); set => recipients.Replace(OlMailRecipientType.olTo, value); }
        public UserProperties UserProperties => userProperties;

        /// <summary>The mails of the same subject (without RE:/FW: prefixes) in the store.</summary>
        public Conversation GetConversation() => new ConversationClass(outlook, ConversationTopic(Subject));

        static string HtmlToText(string html)
        {
            var text = Regex.Replace(html, @"<(head|style|script)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr)\b[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
        }

        internal static string ConversationTopic(string subject) =>
            Regex.Replace(subject ?? "", @"^(\s*(re|fw|fwd|aw|wg)\s*:\s*)+", "", RegexOptions.IgnoreCase).Trim();

        /// <summary>Writes olTXT (the text body), olHTML (the HTML body) or olMSG/olMSGUnicode (an RFC 822 message).</summary>
        public void SaveAs(string Path, object Type = null)
        {
            // olMSG and olMSGUnicode write an RFC 822 text message in ASCII, not the binary .msg
            // compound file Outlook writes, so the file has no .msg structure. When no Type is
            // given, olMSG is used.
            var type = Type == null ? OlSaveAsType.olMSG : (OlSaveAsType)Convert.ToInt32(Type);
            switch (type)
            {
                case OlSaveAsType.olTXT: File.WriteAllText(Path, Body, Encoding.UTF8); break;
                case OlSaveAsType.olHTML: File.WriteAllText(Path, HTMLBody, Encoding.UTF8); break;
                case OlSaveAsType.olMSG: case OlSaveAsType.olMSGUnicode: File.WriteAllText(Path, ToRfc822(), Encoding.ASCII); break;
                default: throw new COMException("This stand-in cannot save as " + type + ".");
            }
        }

        internal string ToRfc822()
        {
            var text = new StringBuilder();
            void Header(string name, string value) { if (!string.IsNullOrEmpty(value)) text.Append(name).Append(": ").Append(value).Append("\r\n"); }
            string Mailbox(string name, string email) => string.IsNullOrEmpty(name) || name == email ? "<" + email + ">" : Mime.Phrase(name) + " <" + email + ">";
            string List(OlMailRecipientType type) => string.Join(", ", recipients.OfType(type).Select(r => Mailbox(r.Name, r.Address)));

            var mixed = "----=_StandIn_" + Guid.NewGuid().ToString("N");
            var alternative = "----=_StandIn_" + Guid.NewGuid().ToString("N");
            if (senderAddress != null) Header("From", Mailbox(senderName, senderAddress));
            Header("To", List(OlMailRecipientType.olTo));
            Header("Cc", List(OlMailRecipientType.olCC));
            Header("Subject", Mime.Word(Subject));
            Header("Date", Mime.Date(receivedTime == NoDate ? DateTime.Now : receivedTime));
            Header("MIME-Version", "1.0");
            Header("Content-Type", "multipart/mixed; boundary=\"" + mixed + "\"");
            text.Append("\r\n--").Append(mixed).Append("\r\n");
            text.Append("Content-Type: multipart/alternative; boundary=\"" + alternative + "\"\r\n\r\n");
            text.Append("--").Append(alternative).Append("\r\n");
            text.Append(Mime.Part("text/plain; charset=utf-8", Encoding.UTF8.GetBytes(Body)));
            text.Append("--").Append(alternative).Append("\r\n");
            text.Append(Mime.Part("text/html; charset=utf-8", Encoding.UTF8.GetBytes(HTMLBody)));
            text.Append("--").Append(alternative).Append("--\r\n");
            foreach (AttachmentClass a in attachments)
            {
                text.Append("--").Append(mixed).Append("\r\n");
                var disposition = (a.ContentId == "" ? "attachment" : "inline") + "; filename=\"" + Mime.Word(a.FileName) + "\"";
                text.Append(Mime.Part("application/octet-stream; name=\"" + Mime.Word(a.FileName) + "\"", a.data, disposition, a.ContentId));
            }
            text.Append("--").Append(mixed).Append("--\r\n");
            return text.ToString();
        }
    }

    static class Mime
    {
        internal static string Word(string value) =>
            value.All(c => c >= ' ' && c < 127) ? value : "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(value)) + "?=";

        internal static string Phrase(string name) =>
            name.IndexOfAny("()<>[]:;@\\,.\"".ToCharArray()) < 0 || Word(name) != name ? Word(name) : "\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        internal static string Date(DateTime t)
        {
            var offset = TimeZoneInfo.Local.GetUtcOffset(t);
            return t.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture)
                + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
        }

        internal static string Part(string contentType, byte[] data, string disposition = null, string contentId = null)
        {
            var part = new StringBuilder("Content-Type: " + contentType + "\r\nContent-Transfer-Encoding: base64\r\n");
            if (disposition != null) part.Append("Content-Disposition: " + disposition + "\r\n");
            if (!string.IsNullOrEmpty(contentId)) part.Append("Content-ID: <" + contentId + ">\r\n");
            return part.Append("\r\n").Append(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks)).Append("\r\n").ToString();
        }
    }

    public class ContactItemClass : ItemBase, ContactItem
    {
        string fullName;
        internal ContactItemClass(OutlookStandIn outlook) : base(outlook) { }
        internal override FolderClass DefaultFolder => outlook.contacts;
        public DateTime Birthday { get; set; } = NoDate;
        public string BusinessAddressCity { get; set; } = "";
        public string BusinessAddressState { get; set; } = "";
        public string BusinessAddressStreet { get; set; } = "";
        public string BusinessHomePage { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        /// <summary>Not read by the add-in; the host keeps what the user types.</summary>
        public string CompanyName { get; set; } = "";
        public string Email1Address { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string FullName { get => fullName ?? (FirstName + " " + LastName).Trim(); set => fullName = value; }
        public string HomeAddressStreet { get; set; } = "";
        public string JobTitle { get; set; } = "";
        public string LastName { get; set; } = "";
        public string MobileTelephoneNumber { get; set; } = "";
    }

    /// <summary>A contact group: it is kept in the Contacts folder, among the contacts.</summary>
    public class DistListItemClass : ItemBase, DistListItem
    {
        internal DistListItemClass(OutlookStandIn outlook) : base(outlook) { }
        internal override FolderClass DefaultFolder => outlook.contacts;
        public string DLName { get; set; } = "";
    }

    public class AppointmentItemClass : ItemBase, AppointmentItem
    {
        readonly RecipientsClass recipients = new RecipientsClass();
        internal AppointmentItemClass(OutlookStandIn outlook) : base(outlook) { }
        internal override FolderClass DefaultFolder => outlook.calendar;
        public string Body { get; set; } = "";
        public DateTime End { get; set; } = NoDate;
        public string Location { get; set; } = "";
        public OlMeetingStatus MeetingStatus { get; set; } = OlMeetingStatus.olNonMeeting;
        public Recipients Recipients => recipients;
        public string RequiredAttendees { get; set; } = "";
        public DateTime Start { get; set; } = NoDate;
        public string Subject { get; set; } = "";
        /// <summary>Nothing is sent: the meeting is kept in the Calendar.</summary>
        public void Send() => Save();
    }

    public class ConversationClass : Conversation
    {
        readonly OutlookStandIn outlook;
        readonly string topic;
        internal ConversationClass(OutlookStandIn outlook, string topic) { this.outlook = outlook; this.topic = topic; }
        /// <summary>The earliest mail of the conversation.</summary>
        public SimpleItems GetRootItems() => new SimpleItemsClass(outlook.Folders.SelectMany(f => f.items.Snapshot()).OfType<MailItemClass>()
            .Where(m => string.Equals(MailItemClass.ConversationTopic(m.Subject), topic, StringComparison.OrdinalIgnoreCase))
            .OrderBy(m => m.receivedTime).ThenBy(m => m.sequence).Take(1).ToArray());
    }

    public class SimpleItemsClass : SimpleItems
    {
        readonly object[] items;
        internal SimpleItemsClass(object[] items) { this.items = items; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class AttachmentsClass : Attachments
    {
        readonly List<AttachmentClass> list = new List<AttachmentClass>();
        public int Count => list.Count;
        public Attachment this[object Index] => list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
        /// <summary>Adds a copy of the file at <paramref name="Source"/> (a path).</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Only a file path is accepted; Outlook can also attach an Outlook item passed as
            // Source. Type and Position are ignored.
            if (!(Source is string path)) throw new COMException("This stand-in attaches files only.");
            var attachment = new AttachmentClass(this, System.IO.Path.GetFileName(path), DisplayName as string, File.ReadAllBytes(path));
            list.Add(attachment);
            return attachment;
        }
        internal int IndexOf(AttachmentClass a) => list.IndexOf(a) + 1;
    }

    public class AttachmentClass : Attachment
    {
        readonly AttachmentsClass owner;
        internal readonly byte[] data;
        internal AttachmentClass(AttachmentsClass owner, string fileName, string displayName, byte[] data)
        {
            this.owner = owner; this.data = data; FileName = fileName; DisplayName = displayName ?? fileName;
        }
        /// <summary>The content id an HTML body refers to ("cid:..."); empty for an ordinary attachment.</summary>
        public string ContentId { get; set; } = "";
        public string DisplayName { get; }
        public string FileName { get; }
        public int Index => owner.IndexOf(this);
        /// <summary>
        /// Only PR_ATTACH_CONTENT_ID is answered. For an ordinary attachment it returns an empty
        /// string, whereas Outlook throws a COMException when the property is missing. Code that
        /// relies on catching that error sees "" here instead.
        /// </summary>
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(tag => tag == PropertyAccessorClass.AttachContentId ? ContentId : null);
        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, data);
    }

    public class RecipientsClass : Recipients
    {
        readonly List<RecipientClass> list = new List<RecipientClass>();
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
        public Recipient Add(string Name)
        {
            var address = Address.Parse(Name);
            var recipient = new RecipientClass(address.Name, address.Email);
            list.Add(recipient);
            return recipient;
        }
        internal IEnumerable<RecipientClass> OfType(OlMailRecipientType type) => list.Where(r => r.Type == (int)type);
        internal string Names(OlMailRecipientType type) => OfType(type).Any() ? string.Join("; ", OfType(type).Select(r => r.Name)) : null;
        internal void Replace(OlMailRecipientType type, string addresses)
        {
            list.RemoveAll(r => r.Type == (int)type);
            foreach (var a in (addresses ?? "").Split(';').Select(s => s.Trim()).Where(s => s != "")) Add(a).Type = (int)type;
        }
    }

    public class RecipientClass : Recipient
    {
        internal RecipientClass(string name, string address) { Name = name; Address = address; }
        public string Name { get; }
        public string Address { get; }
        /// <summary>
        /// Only PR_SMTP_ADDRESS is answered; any other tag throws, even one Outlook would return.
        /// </summary>
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(tag => tag == PropertyAccessorClass.SmtpAddress ? Address : null);
        public int Type { get; set; } = (int)OlMailRecipientType.olTo;
    }

    public class AddressEntryClass : AddressEntry
    {
        readonly string address;
        internal AddressEntryClass(string address) { this.address = address; }
        public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(tag => tag == PropertyAccessorClass.SmtpAddress ? address : null);
        /// <summary>An SMTP address entry has no Exchange user.</summary>
        public ExchangeUser GetExchangeUser() => null;
    }

    public class PropertyAccessorClass : PropertyAccessor
    {
        internal const string SmtpAddress = "0x39fe", AttachContentId = "0x3712";
        readonly Func<string, object> lookup;
        internal PropertyAccessorClass(Func<string, object> lookup) { this.lookup = lookup; }
        /// <summary>Reads a MAPI property by its proptag schema name (PR_SMTP_ADDRESS, PR_ATTACH_CONTENT_ID).</summary>
        public object GetProperty(string SchemaName)
        {
            // Only proptag-style names are understood. Outlook also accepts named-property and
            // id-based schema names, which here yield an empty tag and therefore the exception.
            var tag = Regex.Match(SchemaName ?? "", @"0x[0-9a-f]{4}(?=[0-9a-f]{4}$)", RegexOptions.IgnoreCase).Value.ToLowerInvariant();
            return lookup(tag) ?? throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
        }
    }

    public class UserPropertiesClass : UserProperties
    {
        readonly List<UserPropertyClass> list = new List<UserPropertyClass>();
        /// <summary>Adds the property, or returns the one of that name the item already has.</summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var property = (UserPropertyClass)Find(Name);
            if (property == null) list.Add(property = new UserPropertyClass(Name));
            return property;
        }
        public UserProperty Find(string Name, object Custom = null) => list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
    }

    public class UserPropertyClass : UserProperty
    {
        internal UserPropertyClass(string name) { Name = name; }
        public string Name { get; }
        public object Value { get; set; } = "";
    }

    struct Address
    {
        public string Name, Email;
        /// <summary>"Name &lt;email&gt;" or "email".</summary>
        public static Address Parse(string text)
        {
            var m = Regex.Match(text.Trim(), @"^(.*?)\s*<([^>]*)>$");
            if (!m.Success) return new Address { Name = text.Trim(), Email = text.Trim() };
            var name = m.Groups[1].Value.Trim().Trim('"').Trim();
            return new Address { Name = name == "" ? m.Groups[2].Value.Trim() : name, Email = m.Groups[2].Value.Trim() };
        }
    }
}
