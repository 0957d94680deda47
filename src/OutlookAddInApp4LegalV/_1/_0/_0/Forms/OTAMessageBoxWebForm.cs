namespace OutlookAddInApp4LegalV._1._0._0
{
    public enum MessageTypeEnum
    {
        warning,
        error,
        info,
        success
    }

    /// <summary>
    /// The records a message can link to. Each name is the form name Helpers.GetCreatedRecordLink
    /// (and ShowPopUPMsg) takes.
    /// </summary>
    public enum FormNameEnum
    {
        company
    }

    /// <summary>
    /// A message, the block message when given, and for a created record a link that opens it in
    /// the web app.
    /// </summary>
    public class OTAMessageBoxWebForm : OTADialog
    {
        public OTAMessageBoxWebForm(string message, MessageTypeEnum messageType, FormNameEnum? formName = null, string id = null, string blockMsg = null)
            : base(Translate(messageType.ToString(), messageType.ToString()))
        {
            Icon = messageType == MessageTypeEnum.error ? System.Drawing.SystemIcons.Error
                : messageType == MessageTypeEnum.warning ? System.Drawing.SystemIcons.Warning : System.Drawing.SystemIcons.Information;
            AddText(message);
            if (!string.IsNullOrEmpty(blockMsg))
            {
                AddText(blockMsg);
            }
            if (formName != null && !string.IsNullOrEmpty(id))
            {
                string description;
                string link = Helpers.GetCreatedRecordLink(formName.ToString(), id, out description);
                AddLink(description + id, link);
            }
            AddCloseButton();
        }
    }
}
