// Stand-in for the part of Microsoft Word's object model an Outlook inspector exposes as its
// WordEditor: the document, its application and the current selection's text.
namespace Microsoft.Office.Interop.Word
{
    public interface Document { Application Application { get; } }
    public interface Application { Selection Selection { get; } }
    public interface Selection { string Text { get; set; } }

    public class DocumentClass : Document { public Application Application { get; } = new ApplicationClass(); }
    public class ApplicationClass : Application { public Selection Selection { get; } = new SelectionClass(); }
    /// <summary>The selected text of the body; empty until someone selects (sets) text.</summary>
    public class SelectionClass : Selection { public string Text { get; set; } = ""; }
}
