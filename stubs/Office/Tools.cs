// Stand-in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools): custom task
// panes and the Outlook add-in base class. The host creates the add-in, calls RunStartup and
// RunShutdown, asks GetRibbonExtensibility for the ribbon and shows the task panes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        internal CustomTaskPane(UserControl control, string title) { Control = control; Title = title; }
        public UserControl Control { get; }
        public string Title { get; }
        public bool Visible { get; set; }
        public int Width { get; set; } = 200;
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();
        public int Count => panes.Count;
        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            panes.Add(pane);
            return pane;
        }
        public void Remove(CustomTaskPane customTaskPane) => panes.Remove(customTaskPane);
        public IEnumerator<CustomTaskPane> GetEnumerator() => panes.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    /// <summary>What an Outlook add-in's ThisAddIn derives from.</summary>
    public abstract class OutlookAddInBase
    {
        protected OutlookAddInBase()
        {
            Application = new Microsoft.Office.Interop.Outlook.Application();
            CustomTaskPanes = new CustomTaskPaneCollection();
        }

        public Microsoft.Office.Interop.Outlook.Application Application { get; protected set; }
        public CustomTaskPaneCollection CustomTaskPanes { get; }
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>Outlook has loaded the add-in: raises Startup.</summary>
        public void RunStartup() => Startup?.Invoke(this, EventArgs.Empty);
        /// <summary>Outlook is closing: raises Shutdown.</summary>
        public void RunShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        /// <summary>The ribbon object Office asks the add-in for.</summary>
        public IRibbonExtensibility GetRibbonExtensibility() => CreateRibbonExtensibilityObject();
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;
    }
}
