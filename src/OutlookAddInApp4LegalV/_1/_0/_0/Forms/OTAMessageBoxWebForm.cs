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
    /// The records a message can link to. Each name is the form name Helpers.ShowPopUPMsg takes.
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
            if (formName == FormNameEnum.company && !string.IsNullOrEmpty(id))
            {
                AddLink("Company ID is " + id, XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "companies/tab_company/" + id.Replace("COM", ""));
            }
            AddCloseButton();
        }
    }
}
