// Stand-in for Microsoft Office's shared object model (Microsoft.Office.Core): the ribbon
// interfaces an add-in implements and receives. StandInRibbonControl and StandInRibbonUI are what
// the host (doing Office's part) hands to the ribbon callbacks.
using System;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility { string GetCustomUI(string RibbonID); }

    public interface IRibbonControl
    {
        /// <summary>The window the control lives in: an Explorer, an Inspector, or a Selection for a context menu.</summary>
        dynamic Context { get; }
        string Id { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>A ribbon control as Office passes it to a callback.</summary>
    public class StandInRibbonControl : IRibbonControl
    {
        public StandInRibbonControl(string id, string tag = null, object context = null) { Id = id; Tag = tag; Context = context; }
        public dynamic Context { get; }
        public string Id { get; }
        public string Tag { get; }
    }

    /// <summary>The ribbon handle given to onLoad; records invalidations (a null id means the whole ribbon).</summary>
    public class StandInRibbonUI : IRibbonUI
    {
        public event Action<string> Invalidated;
        public int InvalidationCount { get; private set; }
        public void Invalidate() { InvalidationCount++; Invalidated?.Invoke(null); }
        public void InvalidateControl(string ControlID) { InvalidationCount++; Invalidated?.Invoke(ControlID); }
    }
}
