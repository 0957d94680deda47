/*
 * Lists the relative API paths used to add mail notes, contacts and attachments to cases and
 * contracts; being const, their values are compiled into each place that uses them.
 */
namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// API paths, appended to the App4LegalURL config value (which ends with "/").
    /// </summary>
    public static class App4Legal_API_Reference
    {
        public const string NewAddNoteApi = "modules/api/cases/add_note";
        public const string addEmailContractNoteApi = "modules/api/contracts/add_email_note";
        public const string addContactApi = "modules/api/contacts/add";
        public const string bulkContactsAddApi = "modules/api/contacts/bulk_add";
        public const string caseAttachmentAdd = "modules/api/cases/add_attachment";
        /// <summary>
        /// Contract files go through the documents module, while case attachments use the cases
        /// module.
        /// </summary>
        public const string contractUploadFile = "modules/api/documents/contract_upload_file";
    }
}
