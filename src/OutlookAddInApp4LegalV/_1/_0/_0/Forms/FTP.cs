/*
 * Edits the FTP update server's address, user name and password, which are kept as nodes in the
 * add-in's XML config file. The constructor adds one labelled text box per node, each filled from
 * that node, followed by Cancel and Save buttons. Save is the accept button, so Enter triggers it.
 * Save tests the entered values with a live connection check before writing anything. A failed
 * check leaves the config untouched and the dialog open; a passing check writes all three nodes
 * plus FTPState and closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The FTP update server settings (FTP, FTPU, FTPP). Saving checks the connection first; only
    /// a working connection is saved, and it sets FTPState to "true".
    /// </summary>
    public class FTP : OTADialog
    {
        private readonly TextBox address = new TextBox { Width = 400 };
        private readonly TextBox user = new TextBox { Width = 400 };
        private readonly TextBox password = new TextBox { Width = 400, UseSystemPasswordChar = true };

        public FTP() : base(Translate("FTP_Connection", "FTP Connection"))
        {
            ClientSize = new System.Drawing.Size(440, 260);
            AddField("FTP", "ftp_address", "FTP address", address);
            AddField("FTPU", "user_name", "User name", user);
            AddField("FTPP", "password", "Password", password);
            AddButton(Translate("cancel", "Cancel"), (sender, e) => Close());
            AcceptButton = AddButton(Translate("save", "Save"), (sender, e) => Save());
        }

        private void AddField(string node, string labelKey, string label, TextBox box)
        {
            AddText(Translate(labelKey, label)).Margin = new Padding(0);
            // The box is filled from the config when the dialog is built, so reopening it shows
            // the last saved values rather than what was typed before a cancel.
            box.Text = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, node, false);
            AddLine(box);
        }

        private void Save()
        {
            bool valid = false;
            try
            {
                valid = Web.isValidConnection(address.Text, user.Text, password.Text);
            }
            catch (Exception ex)
            {
                // An exception from the connection check is only logged, and valid keeps its false
                // default, so an error counts the same as a refused connection.
                CLogger.WriteLog(ELogLevel.ERROR, "FTP - isValidConnection - Error: " + ex.Message);
            }
            CLogger.WriteLog(ELogLevel.INFO, "FTP - Save - connection valid: " + valid);
            if (!valid)
            {
                new OTAMessageBoxWebForm(Translate("Alert_FTP_connection_failed", "The FTP server could not be reached with these settings."), MessageTypeEnum.warning).ShowDialog(this);
                return;
            }
            // These writes run only after a successful check, so FTPState is set to "true" here
            // only together with settings that just connected.
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTP", address.Text);
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPU", user.Text);
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPP", password.Text);
            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "FTPState", "true");
            Close();
        }
    }
}
