using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace Jira
{
    /// <summary>
    /// A very simple class that creates a wait screen in a separate thread for as long as needed 
    /// </summary>
    /// <example>
    /// Call 'Show' to display the wait screen and 'Close' to destroy it as soon as possible.
    /// 
    ///  //this closes any previous wait screen that might not have been disposed of correctly
    ///  //if the caller only wants one instance of waitScreen...
    ///  waitScreen.Close()
    ///  waitScreen.Show()
    ///  try
    ///  {
    ///     //do work
    ///  }
    ///  finally
    ///  {
    ///     waitScreen.Close()
    ///  }
    /// </example>
    public class WaitScreen
    {
        private Form waitScreen;

        /// <summary>
        /// Hides and frees up the display.
        /// </summary>
        /// <remarks>
        /// Only one instance of the wait screen is created, any subsequent calls to Show
        /// cause it to be redisplayed. As a result, if you may have multiple wait screens
        /// shown to the user, call Close before each call to Show, or your users will
        /// only ever see one screen.
        /// </remarks>
        public void Close()
        {
            lock (lockObject)
            {
                //kill it, if it's displayed.
                if (IsShowing)
                {
                    try
                    {
                        // The form belongs to the worker thread, so disposal runs there through
                        // Invoke. Disposing it ends Application.Run, which lets that thread exit.
                        waitScreen.Invoke(new MethodInvoker(CloseWindow));
                    }
                    catch (NullReferenceException)
                    {
                        //happens if the show wasn't complete...
                    }
                    waitScreen = null;
                }
            }
        }

        private void CloseWindow()
        {
            waitScreen.Dispose();
        }

        /// <summary>
        /// Presents a wait screen to the user in a separate thread.
        /// </summary>
        /// <param name="message">Message displayed on the wait screen</param>
        public void Show(string message)
        {
            if (IsShowing)
            {
                // Closing first means the field only ever refers to one form.
                Close();
            }

            if (!string.IsNullOrEmpty(message))
            {
                // A null or empty message keeps the previous text, which starts as "Please
                // Wait...".
                this.message = message;
            }

            //set up the event to ensure that everything has been fully shown
            //to avoid multiple screens displaying on top of each other
            using (ManualResetEvent initialized = new ManualResetEvent(false))
            {
                Thread thread = new Thread(new ParameterizedThreadStart(ThreadStart));
                // Windows Forms UI threads need a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start(initialized);

                // Blocks until the Shown handler signals, so waitScreen is already set when Show
                // returns and a following Close sees it.
                initialized.WaitOne(); //wait for it to be displayed...
            }
        }


        private void ThreadStart(object parameter)
        {
            // Exceptions on this thread propagate instead of going to a ThreadException handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            ManualResetEvent initialized = (ManualResetEvent)parameter;

            Application.EnableVisualStyles();

            waitScreen = new Form();
            // Shown only hands over the form as sender, so the event is carried in Tag and cleared
            // once it has been signalled.
            waitScreen.Tag = initialized; //to see it once shown...
            waitScreen.ShowIcon = false;
            waitScreen.ShowInTaskbar = false;
            waitScreen.AutoSize = true;
            waitScreen.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            waitScreen.BackColor = SystemColors.Window;
            waitScreen.ControlBox = false;
            waitScreen.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            waitScreen.StartPosition = FormStartPosition.CenterScreen;
            waitScreen.Cursor = Cursors.WaitCursor;
            waitScreen.Text = "";
            waitScreen.FormClosing += new FormClosingEventHandler(WaitScreenClosing);
            waitScreen.Shown += new EventHandler(WaitScreenShown);

            Label label = new Label();
            label.Text = message;
            label.AutoSize = true;
            label.Padding = new Padding(20, 40, 20, 30);

            waitScreen.Controls.Add(label);
            Application.Run(waitScreen);
            Application.ExitThread();
        }


        private void WaitScreenClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only user-initiated closes are cancelled, so the user can't dismiss the screen.
                // Closes for other reasons go ahead.
                e.Cancel = true;
            }
        }

        private void WaitScreenShown(object sender, EventArgs e)
        {
            Form f = (Form)sender;
            f.Shown -= new EventHandler(WaitScreenShown);
            ManualResetEvent initialized = (ManualResetEvent)f.Tag;
            // Show's using block disposes the event right after WaitOne returns, so no reference
            // to it is left on the form.
            f.Tag = null;
            initialized.Set(); //allows the main show command for the wait screen to complete...
        }



        /// <summary>
        /// Returns true if the window is currently shown
        /// </summary>
        public bool IsShowing
        {
            // This is true as soon as the worker thread creates the form, before the form is
            // visible.
            get { return (waitScreen != null); }
        }


        private object lockObject = new object();
        private string message = "Please Wait...";
    }
}
