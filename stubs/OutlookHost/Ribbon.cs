// Part of the Outlook stand-in host: what Office does with an add-in's ribbon. It reads the XML that
// the add-in's GetCustomUI returns, calls onLoad with a StandInRibbonUI, and calls the callbacks
// named in the XML by name (by reflection, matching the parameter count) with an IRibbonControl
// carrying the control's id, tag and context, as Office does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OutlookHost
{
    /// <summary>One control of a ribbon XML and the callbacks named on it.</summary>
    public class RibbonControlInfo
    {
        public string Kind, Id, Tag, Label, GetLabel, GetEnabled, GetVisible, GetImage, OnAction;
        public RibbonControlInfo Parent;
        /// <summary>Under &lt;contextMenus&gt;: its context is the explorer's Selection.</summary>
        public bool InContextMenu;
        public int Depth => Parent == null ? 0 : Parent.Depth + 1;
        public RibbonControlInfo Root => Parent == null ? this : Parent.Root;
    }

    /// <summary>One ribbon XML loaded from the add-in (explorer or read-mail window).</summary>
    public class LoadedRibbon
    {
        static readonly string[] Kinds = { "tab", "group", "menu", "splitButton", "dynamicMenu", "button", "toggleButton", "checkBox", "contextMenu" };
        readonly object ribbonObject;
        readonly Func<object> windowContext;
        readonly Dictionary<RibbonControlInfo, bool> pressed = new Dictionary<RibbonControlInfo, bool>();

        /// <summary>Asks <paramref name="ribbonObject"/> for the XML of <paramref name="ribbonId"/>, reads it and calls its onLoad.</summary>
        public LoadedRibbon(IRibbonExtensibility ribbonObject, string ribbonId, Func<object> windowContext)
        {
            this.ribbonObject = ribbonObject;
            this.windowContext = windowContext;
            RibbonId = ribbonId;
            Xml = ribbonObject.GetCustomUI(ribbonId);
            if (string.IsNullOrEmpty(Xml)) throw new InvalidOperationException("GetCustomUI(\"" + ribbonId + "\") returned no XML.");
            XDocument document = XDocument.Parse(Xml);
            var seen = new Dictionary<XElement, RibbonControlInfo>();
            foreach (XElement e in document.Descendants().Where(x => Kinds.Contains(x.Name.LocalName)))
            {
                string A(string name) => (string)e.Attribute(name);
                var control = new RibbonControlInfo
                {
                    Kind = e.Name.LocalName, Id = A("id") ?? A("idMso") ?? A("idQ"), Tag = A("tag"), Label = A("label"),
                    GetLabel = A("getLabel"), GetEnabled = A("getEnabled"), GetVisible = A("getVisible"), GetImage = A("getImage"), OnAction = A("onAction"),
                    Parent = e.Ancestors().Where(seen.ContainsKey).Select(a => seen[a]).FirstOrDefault(),
                    InContextMenu = e.Ancestors().Any(a => a.Name.LocalName == "contextMenus"),
                };
                seen[e] = control;
                Controls.Add(control);
            }
            string onLoad = (string)document.Root.Attribute("onLoad");
            if (onLoad != null) Call(onLoad, UI);
        }

        public string RibbonId { get; }
        public string Xml { get; }
        public List<RibbonControlInfo> Controls { get; } = new List<RibbonControlInfo>();
        /// <summary>The handle given to onLoad.</summary>
        public StandInRibbonUI UI { get; } = new StandInRibbonUI();

        /// <summary>What Office passes to a callback of <paramref name="c"/>.</summary>
        public IRibbonControl ControlFor(RibbonControlInfo c)
        {
            object context = windowContext();
            if (c.InContextMenu) context = ((Microsoft.Office.Interop.Outlook.Explorer)context).Selection;
            return new StandInRibbonControl(c.Id, c.Tag, context);
        }

        public string Label(RibbonControlInfo c) => c.GetLabel != null ? (string)Call(c.GetLabel, ControlFor(c)) : c.Label;

        /// <summary>False when the control's getEnabled, or that of a menu it is in, says false.</summary>
        public bool Enabled(RibbonControlInfo c)
        {
            for (RibbonControlInfo x = c; x != null; x = x.Parent)
            {
                if (x.GetEnabled != null && !(bool)Call(x.GetEnabled, ControlFor(x))) return false;
            }
            return true;
        }

        public bool Visible(RibbonControlInfo c) => c.GetVisible == null || (bool)Call(c.GetVisible, ControlFor(c));

        public object Image(RibbonControlInfo c) => c.GetImage == null ? null : Call(c.GetImage, ControlFor(c));

        /// <summary>Calls the control's onAction; a toggleButton or checkBox also gets its new pressed state.
        /// Returns null when done, or why Office would not call it.</summary>
        public string Click(RibbonControlInfo c)
        {
            if (c.OnAction == null) return c.Id + " has no onAction";
            if (!Enabled(c)) return c.Id + " is disabled (getEnabled says false)";
            if (c.Kind == "toggleButton" || c.Kind == "checkBox")
            {
                pressed.TryGetValue(c, out bool state);
                pressed[c] = !state;
                Call(c.OnAction, ControlFor(c), !state);
            }
            else
            {
                Call(c.OnAction, ControlFor(c));
            }
            return null;
        }

        /// <summary>Calls the ribbon object's public method <paramref name="name"/> that takes these arguments.</summary>
        public object Call(string name, params object[] arguments)
        {
            MethodInfo method = ribbonObject.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments.Length)
                ?? throw new MissingMethodException(ribbonObject.GetType().Name, name);
            try
            {
                return method.Invoke(ribbonObject, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
