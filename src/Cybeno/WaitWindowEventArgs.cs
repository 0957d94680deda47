using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Cybeno
{
    /// <summary>
    /// Event arguments raised by a wait window.
    /// </summary>
    public class WaitWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="WaitWindowEventArgs"/> class.
        /// </summary>
        /// <param name="GUI">Reference to the GUI window generating this event</param>
        /// <param name="args">Any arguments required for this event</param>
        public WaitWindowEventArgs(WaitWindow GUI, List<object> args)
        {
            _Window = GUI;
            // The list is kept by reference, so later changes the caller makes to it show through
            // Arguments.
            _Arguments = args;
        }

        private WaitWindow _Window;
        /// <summary>
        /// Gets a reference to the wait window that's generating this event.
        /// </summary>
        public WaitWindow Window
        {
            get { return _Window; }
        }

        private List<object> _Arguments;
        /// <summary>
        /// Gets the list of arguments the event handler feels is relevant.
        /// </summary>
        public List<object> Arguments
        {
            get { return _Arguments; }
        }

        /// <summary>
        /// Result is the only member that can change after construction, so a handler can set it
        /// while Window and Arguments stay as they were passed in.
        /// </summary>
        private object _Result;
        public object Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }
}
