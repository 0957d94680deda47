using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// A small window with a progress bar that does its work once shown and then closes.
    /// </summary>
    public class OTAProgressForm : Form
    {
        protected readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 24 };

        public OTAProgressForm(string message)
        {
            Text = "App4Legal";
            ClientSize = new Size(400, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Controls.Add(progress);
        }
    }

    /// <summary>
    /// Downloads the new version from the update server (OTAUpdateUrl) and starts its set-up, with
    /// the steps of HttpUpdate.WorkerMethodDownloadingFiles, run on a BackgroundWorker.
    /// </summary>
    public class httpDownloadingProgressbar : OTAProgressForm
    {
        public httpDownloadingProgressbar() : base("Downloading, Please wait.....")
        {
            progress.Style = ProgressBarStyle.Marquee;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, args) =>
            {
                CLogger.WriteLog(ELogLevel.INFO, "httpDownloadingProgressbar - download - Begin");
                string updateUrl = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", false);
                HttpUpdate update = new HttpUpdate();
                // Update only stores the server address the download step reads.
                update.Update(updateUrl.EndsWith("/") ? updateUrl : updateUrl + "/");
                update.WorkerMethodDownloadingFiles(this, null);
            };
            worker.RunWorkerCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    CLogger.WriteLog(ELogLevel.ERROR, "httpDownloadingProgressbar - Error: " + args.Error.Message);
                }
                CLogger.WriteLog(ELogLevel.INFO, "httpDownloadingProgressbar - download - End");
                Close();
            };
            worker.RunWorkerAsync();
        }
    }

    /// <summary>
    /// Downloads the new version from the FTP server with Helpers.downloadFile into the temporary
    /// folder, then shows the downloaded file.
    /// </summary>
    public class FRMProgress : OTAProgressForm
    {
        private readonly string ftpUser;
        private readonly string ftpPassword;
        private readonly string fileUrl;

        public FRMProgress(string ftpUser, string ftpPassword, string fileUrl) : base("Downloading, Please wait.....")
        {
            this.ftpUser = ftpUser;
            this.ftpPassword = ftpPassword;
            this.fileUrl = fileUrl;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string localFile = Path.Combine(ThisAddIn.temporary, Path.GetFileName(fileUrl));
            CLogger.WriteLog(ELogLevel.INFO, "FRMProgress - download " + fileUrl + " to " + localFile);
            try
            {
                Helpers.downloadFile(ftpUser, ftpPassword, fileUrl, localFile, progress);
                if (File.Exists(localFile))
                {
                    Helpers.openInExplorer(localFile);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "FRMProgress - download - Error: " + ex.Message);
            }
            Close();
        }
    }
}
