/*
 * Declares one small form class per record type the web app can create or show: notes, matters,
 * tasks, IP cases, hearings, meetings, contracts, contacts, companies, login, settings, contact
 * sync and activities. Each constructor only chooses a page path, sometimes with a query string,
 * and hands it to the base class through Page. The MailItem overloads pass the single selected
 * mail, the List overloads pass a multi-selection, and IsContextMenu is passed along unchanged.
 * Classes with only a parameterless constructor open their page with no mail attached.
 */
using System.Collections.Generic;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace OutlookAddInApp4LegalV._1._0._0
{
    // The forms of the ribbon's older path (isReactSupported false). Each opens the web app page
    // that the task pane path opens for the same button.

    public class AddNoteToCaseWebForm : OTAWebForm
    {
        /// <summary>
        /// There is no parameterless constructor here, so the note page is always opened with one
        /// mail or a list of mails.
        /// </summary>
        public AddNoteToCaseWebForm(MailItem mailItem, bool IsContextMenu) : base(Page("note", mailItem, IsContextMenu))
        {
        }
        public AddNoteToCaseWebForm(List<MailItem> items, bool IsContextMenu) : base(Page("note", items, IsContextMenu))
        {
        }
    }

    public class AddLitigationCaseWebForm : OTAWebForm
    {
        /// <summary>
        /// Litigation cases and corporate matters share the matter page and differ only in the
        /// matterType query value.
        /// </summary>
        public AddLitigationCaseWebForm() : base(Page("matter?matterType=litigationCase"))
        {
        }
        public AddLitigationCaseWebForm(MailItem mailItem, bool IsContextMenu) : base(Page("matter?matterType=litigationCase", mailItem, IsContextMenu))
        {
        }
        public AddLitigationCaseWebForm(List<MailItem> items, bool IsContextMenu) : base(Page("matter?matterType=litigationCase", items, IsContextMenu))
        {
        }
    }

    public class AddLegalMatterWeb : OTAWebForm
    {
        public AddLegalMatterWeb() : base(Page("matter?matterType=corporateMatter"))
        {
        }
        public AddLegalMatterWeb(MailItem mailItem, bool IsContextMenu) : base(Page("matter?matterType=corporateMatter", mailItem, IsContextMenu))
        {
        }
        public AddLegalMatterWeb(List<MailItem> items, bool IsContextMenu) : base(Page("matter?matterType=corporateMatter", items, IsContextMenu))
        {
        }
    }

    public class AddNewTaskWebForm : OTAWebForm
    {
        public AddNewTaskWebForm() : base(Page("task"))
        {
        }
        public AddNewTaskWebForm(MailItem mailItem, bool IsContextMenu) : base(Page("task", mailItem, IsContextMenu))
        {
        }
        public AddNewTaskWebForm(List<MailItem> items, bool IsContextMenu) : base(Page("task", items, IsContextMenu))
        {
        }
    }

    public class AddIntellectualPropertyCaseWebForm : OTAWebForm
    {
        /// <summary>
        /// Only the parameterless constructor adds isNew=yes; the mail overloads open the bare
        /// intellectualProperty page.
        /// </summary>
        public AddIntellectualPropertyCaseWebForm() : base(Page("intellectualProperty?isNew=yes"))
        {
        }
        /// <summary>
        /// This class has no list-of-mails overload; AddIntellectualPropertyCaseWebFormv2 is
        /// otherwise identical and adds one.
        /// </summary>
        public AddIntellectualPropertyCaseWebForm(MailItem mailItem, bool IsContextMenu) : base(Page("intellectualProperty", mailItem, IsContextMenu))
        {
        }
    }

    public class AddIntellectualPropertyCaseWebFormv2 : OTAWebForm
    {
        public AddIntellectualPropertyCaseWebFormv2() : base(Page("intellectualProperty?isNew=yes"))
        {
        }
        public AddIntellectualPropertyCaseWebFormv2(MailItem mailItem, bool IsContextMenu) : base(Page("intellectualProperty", mailItem, IsContextMenu))
        {
        }
        public AddIntellectualPropertyCaseWebFormv2(List<MailItem> items, bool IsContextMenu) : base(Page("intellectualProperty", items, IsContextMenu))
        {
        }
    }

    public class AddNewHearingWebForm : OTAWebForm
    {
        /// <summary>
        /// The three hearing classes open the same hearing page, as the two meeting classes below
        /// open the same meeting page; only the class names differ.
        /// </summary>
        public AddNewHearingWebForm() : base(Page("hearing"))
        {
        }
    }

    public class AddNewHearingWebFormV2 : OTAWebForm
    {
        public AddNewHearingWebFormV2() : base(Page("hearing"))
        {
        }
    }

    public class AddNewHearingV710 : OTAWebForm
    {
        public AddNewHearingV710() : base(Page("hearing"))
        {
        }
    }

    public class AddMeetingWebForm : OTAWebForm
    {
        public AddMeetingWebForm() : base(Page("meeting"))
        {
        }
    }

    public class AddMeetingWebFormV2 : OTAWebForm
    {
        public AddMeetingWebFormV2() : base(Page("meeting"))
        {
        }
    }

    public class AddContract : OTAWebForm
    {
        public AddContract() : base(Page("contract"))
        {
        }
        public AddContract(MailItem mailItem, bool IsContextMenu) : base(Page("contract", mailItem, IsContextMenu))
        {
        }
        public AddContract(List<MailItem> items, bool IsContextMenu) : base(Page("contract", items, IsContextMenu))
        {
        }
    }

    public class AddContact : OTAWebForm
    {
        /// <summary>
        /// AddContact and AddContactV8 open the same contact page.
        /// </summary>
        public AddContact() : base(Page("contact"))
        {
        }
    }

    public class AddContactV8 : OTAWebForm
    {
        public AddContactV8() : base(Page("contact"))
        {
        }
    }

    public class AddCompanySupportMultiAddress : OTAWebForm
    {
        public AddCompanySupportMultiAddress() : base(Page("company"))
        {
        }
    }

    public class SetupWebForm : OTAWebForm
    {
        /// <summary>
        /// Opens the login page; Helpers.logOutFromCurrentUser shows this form after clearing the
        /// stored credentials.
        /// </summary>
        public SetupWebForm() : base(Page("login"))
        {
        }
    }

    public class Settings : OTAWebForm
    {
        public Settings() : base(Page("settings"))
        {
        }
    }

    public class syncContacts : OTAWebForm
    {
        public syncContacts() : base(Page("syncContacts"))
        {
        }
    }

    /// <summary>
    /// The activities of the selected mail, as the task pane's "activities" page. The page reads
    /// the linked cases from the mail itself; Cases (null for a mail with none) is only logged.
    /// </summary>
    public class LinkedCasesListWeb : OTAWebForm
    {
        /// <summary>
        /// Whatever GetParams returns for "activities" is appended straight after the path, with no
        /// separator added here.
        /// </summary>
        public LinkedCasesListWeb(App4legal.Model.Classes.Cases Cases) : base(Page("activities" + DomManipulationDotnetInterop.GetParams("activities")))
        {
            // A null Cases is logged as a count of 0 instead of throwing.
            CLogger.WriteLog(ELogLevel.INFO, "LinkedCasesListWeb - linked cases: " + (Cases == null ? 0 : Cases.data.Count));
        }
    }
}
