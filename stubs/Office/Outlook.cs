// Stand-in for Microsoft Outlook's object model (the Outlook interop interfaces and enums).
// Only the members the add-in calls are declared; the in-memory Outlook behind them is in
// OutlookModel.cs. Shapes follow the interop assemblies: `MailItem : _MailItem`, an `Application`
// interface whose coclass makes `new Application()` work, 1-based collections.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Outlook's OlAccountType also has olEas (4), which this stub leaves out.
    /// </summary>
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olOtherAccount = 5 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }
    public enum OlAttachmentType { olByValue = 1 }
    public enum OlDefaultFolders { olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderDrafts = 16 }
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olDistributionListItem = 7 }
    /// <summary>
    /// Outlook also defines olOriginator (0) and olBCC (3). This stub has neither, so BCC
    /// recipients cannot be expressed through it.
    /// </summary>
    public enum OlMailRecipientType { olTo = 1, olCC = 2 }
    public enum OlMeetingRecipientType { olRequired = 1 }
    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1 }
    public enum OlSaveAsType { olTXT = 0, olMSG = 3, olHTML = 5, olMSGUnicode = 9 }
    public enum OlUserPropertyType { olText = 1 }

    public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface _Application
    {
        NameSpace Session { get; }
        string Version { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
    }
    public interface ApplicationEvents_11_Event { event ApplicationEvents_11_NewMailExEventHandler NewMailEx; }
    [ComImport, Guid("0006F03A-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application, ApplicationEvents_11_Event { }

    public interface _NameSpace
    {
        Accounts Accounts { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
    }
    public interface NameSpace : _NameSpace { }

    /// <summary>
    /// Outlook's Accounts also exposes Count and a 1-based Item; this stub can only be enumerated.
    /// </summary>
    public interface Accounts : IEnumerable { }
    public interface Account
    {
        OlAccountType AccountType { get; }
        Store DeliveryStore { get; }
        string DisplayName { get; }
        string SmtpAddress { get; }
        string UserName { get; }
    }
    public interface Store
    {
        bool IsConversationEnabled { get; }
        string StoreID { get; }
    }

    public interface MAPIFolder
    {
        Items Items { get; }
        string Name { get; }
        Store Store { get; }
    }
    public interface Folder : MAPIFolder { }
    public interface _Items : IEnumerable { int Count { get; } }
    public interface ItemsEvents_Event { event ItemsEvents_ItemAddEventHandler ItemAdd; }
    public interface Items : _Items, ItemsEvents_Event { }

    public interface _Explorer
    {
        object ActiveInlineResponse { get; }
        MAPIFolder CurrentFolder { get; }
        Selection Selection { get; }
    }
    public interface Explorer : _Explorer { }
    public interface Selection : IEnumerable
    {
        int Count { get; }
        object Parent { get; }
        object this[object Index] { get; }
    }

    public interface _Inspector
    {
        object CurrentItem { get; }
        object WordEditor { get; }
    }
    public interface Inspector : _Inspector { }

    public interface _MailItem
    {
        Attachments Attachments { get; }
        string Body { get; set; }
        string CC { get; set; }
        string EntryID { get; }
        Inspector GetInspector { get; }
        string HTMLBody { get; set; }
        object MAPIOBJECT { get; }
        string MessageClass { get; set; }
        object Parent { get; }
        string ReceivedByName { get; }
        DateTime ReceivedTime { get; }
        Recipients Recipients { get; }
        AddressEntry Sender { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        string SenderName { get; }
        string Subject { get; set; }
        string To { get; set; }
        UserProperties UserProperties { get; }
        Conversation GetConversation();
        void Save();
        void SaveAs(string Path, object Type = null);
    }
    public interface MailItem : _MailItem { }

    public interface _ContactItem
    {
        DateTime Birthday { get; set; }
        string BusinessAddressCity { get; set; }
        string BusinessAddressState { get; set; }
        string BusinessAddressStreet { get; set; }
        string BusinessHomePage { get; set; }
        string BusinessTelephoneNumber { get; set; }
        string Email1Address { get; set; }
        string FirstName { get; set; }
        string FullName { get; set; }
        string HomeAddressStreet { get; set; }
        string JobTitle { get; set; }
        string LastName { get; set; }
        string MobileTelephoneNumber { get; set; }
        void Save();
    }
    public interface ContactItem : _ContactItem { }

    public interface _DistListItem { string DLName { get; set; } void Save(); }
    public interface DistListItem : _DistListItem { }

    public interface _AppointmentItem
    {
        string Body { get; set; }
        DateTime End { get; set; }
        string Location { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        Recipients Recipients { get; }
        string RequiredAttendees { get; set; }
        DateTime Start { get; set; }
        string Subject { get; set; }
        void Save();
        void Send();
    }
    public interface AppointmentItem : _AppointmentItem { }

    public interface Conversation { SimpleItems GetRootItems(); }
    public interface SimpleItems : IEnumerable { }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }
    public interface Attachment
    {
        string DisplayName { get; }
        string FileName { get; }
        int Index { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
    }

    public interface Recipients : IEnumerable { Recipient Add(string Name); }
    public interface Recipient
    {
        string Name { get; }
        PropertyAccessor PropertyAccessor { get; }
        int Type { get; set; }
    }
    public interface AddressEntry
    {
        OlAddressEntryUserType AddressEntryUserType { get; }
        PropertyAccessor PropertyAccessor { get; }
        ExchangeUser GetExchangeUser();
    }
    public interface ExchangeUser { string PrimarySmtpAddress { get; } }
    public interface PropertyAccessor { dynamic GetProperty(string SchemaName); }

    public interface UserProperties
    {
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
        UserProperty Find(string Name, object Custom = null);
    }
    public interface UserProperty { dynamic Value { get; set; } }

    /// <summary>Named by the add-in (a using alias) but not used.</summary>
    public interface View { }
}
