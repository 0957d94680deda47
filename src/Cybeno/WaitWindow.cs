using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using OutlookAddInApp4LegalV._1._0._0;

namespace Cybeno
{
    /// <summary>
    /// Shows a modal "please wait" window while a worker method runs on another thread.
    /// </summary>
    public class WaitWindow
    {
        private Form _Form;
        private bool _Closed;
        private bool _Returned;
        private Exception _Error;
        private readonly object _Lock = new object();
        private readonly ManualResetEvent _Ended = new ManualResetEvent(false);

        /// <summary>
        /// Runs workerMethod on a background thread behind a modal window showing message, and
        /// returns the Result the worker set. The window closes when the worker ends or calls
        /// Cancel; Show returns then, even if a cancelled worker is still running. An exception
        /// thrown by the worker is re-thrown here, or logged if Show has already returned.
        /// </summary>
        public static object Show(EventHandler<WaitWindowEventArgs> workerMethod, string message)
        {
            return new WaitWindow().Run(workerMethod, message);
        }

        private object Run(EventHandler<WaitWindowEventArgs> workerMethod, string message)
        {
            WaitWindowEventArgs e = new WaitWindowEventArgs(this, new List<object>());
            using (_Form = new Form())
            {
                _Form.Text = string.Empty;
                _Form.FormBorderStyle = FormBorderStyle.FixedDialog;
                _Form.ControlBox = false;
                _Form.ShowInTaskbar = false;
                _Form.TopMost = true;
                _Form.StartPosition = FormStartPosition.CenterScreen;
                _Form.ClientSize = new Size(280, 80);
                _Form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                // Only Cancel may close the window.
                _Form.FormClosing += (sender, args) => { args.Cancel = !_Closed; };
                // The worker starts once the window is up, so Cancel can always reach it.
                _Form.Shown += (sender, args) =>
                {
                    Thread worker = new Thread(() =>
                    {
                        try
                        {
                            workerMethod(this, e);
                        }
                        catch (Exception ex)
                        {
                            lock (_Lock)
                            {
                                if (_Returned)
                                {
                                    CLogger.WriteLog(ELogLevel.ERROR, "WaitWindow - worker - Error: " + ex.Message + ex.StackTrace);
                                }
                                _Error = ex;
                            }
                        }
                        finally
                        {
                            Cancel();
                        }
                    });
                    worker.IsBackground = true;
                    worker.Start();
                };
                try
                {
                    _Form.ShowDialog();
                }
                finally
                {
                    _Ended.Set();
                }
            }
            lock (_Lock)
            {
                _Returned = true;
                if (_Error != null)
                {
                    ExceptionDispatchInfo.Capture(_Error).Throw();
                }
            }
            return e.Result;
        }

        /// <summary>
        /// Closes the wait window; may be called from any thread, and more than once.
        /// </summary>
        public void Cancel()
        {
            lock (_Lock)
            {
                if (_Closed)
                {
                    return;
                }
                _Closed = true;
            }
            if (!_Form.InvokeRequired)
            {
                _Form.Close();
                return;
            }
            // From the worker: waits until Show's dialog has ended, so that what the worker does
            // next (for example Invoke on the form that opened the wait window) runs after it.
            _Form.BeginInvoke(new Action(_Form.Close));
            _Ended.WaitOne();
        }
    }
}
