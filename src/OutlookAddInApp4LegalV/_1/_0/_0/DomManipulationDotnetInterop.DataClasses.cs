/*
 * Declares plain data holders with public get/set properties and no behavior: user and recipient
 * identities, attachment descriptions, per-mail records, and file paths paired with modification
 * times. The partial DomManipulationDotnetInterop declaration adds no members here.
 */
using App4legal.Model.Classes;
using HtmlAgilityPack;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookAddInApp4LegalV._1._0._0;
using System;
using System.Net.Http;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
    }

    public class UserEmailInfo
    {
        public string displayName { get; set; }
        public string emailAddress { get; set; }
        public string accountType { get; set; }
    }
    public class EmailAttachmentClass
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool inline { get; set; }
        public string file { get; set; }
        public string type { get; set; }
        /// <summary>
        /// hasAttachment is an int rather than a bool like inline, so any integer value can be
        /// stored.
        /// </summary>
        public int hasAttachment { get; set; }
    }

    public class MailItemApp4LegalData
    {
        /// <summary>
        /// guid and id start explicitly null, the same as a string's default, so a new instance has
        /// neither until assigned; index starts at 0.
        /// </summary>
        public string guid { get; set; } = null;
        public string id { get; set; } = null;
        public int index { get; set; }
        public string subject { get; set; }
        public string type { get; set; }
        public string modifiedOn { get; set; }
        public string priority { get; set; }
        public string date { get; set; }
        public string description { get; set; }
    }
    /// <summary>
    /// Carries the same two fields as UserEmailInfo, without accountType.
    /// </summary>
    public class EmailSMTPRecipient
    {
        public string displayName { get; set; }
        public string emailAddress { get; set; }
    }
    public class FileList
    {
        public string FilePath { get; set; }
        /// <summary>
        /// ModifiedDate stays DateTime.MinValue if never assigned.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
    }
}
