// Part of the Outlook stand-in host: Outlook's part in running the add-in, and no more. It creates
// ThisAddIn on the stand-in Outlook and runs its start-up, loads its ribbons (Ribbon.cs), shows its
// task panes as windows, and takes typed commands that do what a user, Outlook or the task pane
// page would do (help lists them).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Newtonsoft.Json;
using OutlookAddInApp4LegalV._1._0._0;
using OutlookAddInApp4LegalV._1._0._0.Forms;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookHost
{
    public class Host
    {
        const string Help = @"Commands (quote values with spaces, \"" for a quote inside ""...""; a JSON argument may be written as it is):
  addmail from=ADDR to=A;B cc=A;B subject=TEXT body=TEXT html=HTML attach=FILE;FILE
                        put a mail into the Inbox (ADDR is ""Name <a@x>"" or a@x)
  newmail ...           the same, delivered as new mail (Inbox ItemAdd, then NewMailEx)
  addcontact first=TEXT last=TEXT email=ADDR mobile=TEL phone=TEL company=TEXT job=TEXT
             city=TEXT street=TEXT birthday=YYYY-MM-DD
                        save a contact into the Contacts folder
  list                  the Inbox, numbered (* = selected)
  select N [N...]       select Inbox mails in the explorer
  ribbon                the current ribbon: each control, its label and enabled state
  click ID              call the onAction of a control of the current ribbon
  context TAG           call a context-menu entry (tag or id) for the selected mails
  open N                open Inbox mail N in an inspector: its read-mail ribbon becomes current
  compose               open a new mail in an inspector: the compose ribbon becomes current
  reply N               select Inbox mail N and start an inline reply to it in the reading pane
  seltext TEXT          select TEXT in the Word editor of the open inspector or inline reply
  close                 close the inspector (else the inline reply): the explorer ribbon becomes current
  panes                 the add-in's custom task panes and their page addresses
  windows               the windows that are open, with caption and texts (a message box's too)
  dismiss               close the window the add-in shows with ShowDialog (as the user would);
                        a window that the command then shows is announced as the first was
  page [METHOD [ARGS]]  call a DomManipulationDotnetInterop method as the page does (no METHOD: list them)
  message JSON          hand the task pane a message as the page posts it
  quit                  run the add-in's shut-down and end";

        static readonly Type[] PageTypes = { typeof(string), typeof(bool), typeof(int) };
        readonly TextWriter output;
        readonly Dictionary<CustomTaskPane, Form> paneWindows = new Dictionary<CustomTaskPane, Form>();
        DomManipulationDotnetInterop page;
        MyUserControl signInPane;
        LoadedRibbon inspectorRibbon;

        public Host(TextWriter output)
        {
            this.output = output;
        }

        public ThisAddIn AddIn { get; private set; }
        public Microsoft.Office.Core.IRibbonExtensibility RibbonObject { get; private set; }
        public LoadedRibbon ExplorerRibbon { get; private set; }
        public LoadedRibbon ReadMailRibbon { get; private set; }
        public LoadedRibbon ComposeRibbon { get; private set; }
        /// <summary>The ribbon of the open inspector (read-mail or compose), else the explorer ribbon.</summary>
        public LoadedRibbon CurrentRibbon => Outlook.ActiveInspector != null && inspectorRibbon != null ? inspectorRibbon : ExplorerRibbon;
        static OutlookStandIn Outlook => OutlookStandIn.Current;

        /// <summary>Registers the CLSIDs, starts the add-in and loads the explorer ribbon, as Outlook does at start.</summary>
        public void Start()
        {
            StandInCom.Register();
            AddIn = new ThisAddIn();
            // The add-in's start-up runs here before its ribbon object is asked for, so that
            // object is created after start-up has finished. Outlook does it the other way round:
            // it asks a VSTO add-in for its ribbon extensibility object before the Startup event
            // handler runs.
            AddIn.RunStartup();
            output.WriteLine("ThisAddIn started (signed in: " + ThisAddIn.Stat + ", licensed: " + ThisAddIn.isLicenced + ")");
            RibbonObject = AddIn.GetRibbonExtensibility();
            ExplorerRibbon = new LoadedRibbon(RibbonObject, "Microsoft.Outlook.Explorer", () => AddIn.Application.ActiveExplorer());
            output.WriteLine("explorer ribbon loaded: " + ExplorerRibbon.Controls.Count + " controls, onLoad called");
            ShowPanes();
        }

        /// <summary>Runs one command line; false after quit.</summary>
        public bool Execute(string line)
        {
            List<string> words = Words(line);
            if (words.Count == 0) return true;
            string command = words[0].ToLowerInvariant();
            List<string> args = words.Skip(1).ToList();
            var formsBefore = new HashSet<Form>(System.Windows.Forms.Application.OpenForms.Cast<Form>());
            try
            {
                switch (command)
                {
                    case "help": output.WriteLine(Help); break;
                    case "addmail": case "newmail": AddMail(command == "newmail", args); break;
                    case "addcontact": AddContact(args); break;
                    case "list": List(); break;
                    case "select": Select(args); break;
                    case "ribbon": PrintRibbon(); break;
                    case "click": Click(args.FirstOrDefault(), false); break;
                    case "context": Click(args.FirstOrDefault(), true); break;
                    case "open": Open(args); break;
                    case "compose": Compose(); break;
                    case "reply": Reply(args); break;
                    case "seltext": SelText(string.Join(" ", args)); break;
                    case "close": Close(); break;
                    case "panes": Panes(); break;
                    case "windows": Windows(System.Windows.Forms.Application.OpenForms.Cast<Form>()); break;
                    case "dismiss": Dismiss(); break;
                    case "page": Page(args); break;
                    case "message": Message(line.Trim().Substring(command.Length).Trim()); break;
                    case "quit": Quit(); return false;
                    default: output.WriteLine("unknown command " + words[0] + " (help lists them)"); break;
                }
            }
            catch (System.Exception e)
            {
                output.WriteLine("error: " + (e is ArgumentException || e is InvalidOperationException ? "" : e.GetType().Name + ": ") + e.Message);
            }
            ShowPanes();
            Windows(System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => !formsBefore.Contains(f) && !paneWindows.ContainsValue(f)), "new window: ");
            return true;
        }

        static List<MailItem> Inbox() =>
            Outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Cast<object>().OfType<MailItem>().ToList();

        MailItem InboxMail(string number)
        {
            List<MailItem> inbox = Inbox();
            if (!int.TryParse(number, out int n) || n < 1 || n > inbox.Count) throw new ArgumentException("no Inbox mail " + number + " (list shows 1.." + inbox.Count + ")");
            return inbox[n - 1];
        }

        static Dictionary<string, string> Fields(List<string> args, params string[] names)
        {
            var values = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].ToLowerInvariant(), p => p.Length > 1 ? p[1] : "");
            string unknown = values.Keys.FirstOrDefault(k => !names.Contains(k));
            if (unknown != null) throw new ArgumentException("unknown field " + unknown + " (help shows them)");
            return values;
        }

        void AddMail(bool deliver, List<string> args)
        {
            var values = Fields(args, "from", "to", "cc", "subject", "body", "html", "attach");
            string V(string key) => values.TryGetValue(key, out string v) ? v : null;
            string[] files = (V("attach") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();
            string body = V("body") ?? (V("html") == null ? "" : null);
            MailItem mail = deliver
                ? Outlook.DeliverNewMail(V("from") ?? "", V("to") ?? "", V("subject") ?? "", body, V("html"), V("cc"), null, files)
                : Outlook.AddInboxMail(V("from") ?? "", V("to") ?? "", V("subject") ?? "", body, V("html"), V("cc"), null, files);
            output.WriteLine("mail " + Inbox().Count + (deliver ? " delivered" : " added") + ": " + mail.Subject);
        }

        void AddContact(List<string> args)
        {
            var values = Fields(args, "first", "last", "email", "mobile", "phone", "company", "job", "city", "street", "birthday");
            string V(string key) => values.TryGetValue(key, out string v) ? v : "";
            var contact = (ContactItemClass)AddIn.Application.CreateItem(OlItemType.olContactItem);
            contact.FirstName = V("first");
            contact.LastName = V("last");
            contact.Email1Address = V("email");
            contact.MobileTelephoneNumber = V("mobile");
            contact.BusinessTelephoneNumber = V("phone");
            contact.CompanyName = V("company");
            contact.JobTitle = V("job");
            contact.BusinessAddressCity = V("city");
            contact.BusinessAddressStreet = V("street");
            if (V("birthday") != "") contact.Birthday = DateTime.ParseExact(V("birthday"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            contact.Save();
            output.WriteLine("contact " + Outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.Count + " added: " + contact.FullName);
        }

        void List()
        {
            List<MailItem> inbox = Inbox();
            List<object> selected = Outlook.Explorer.Selection.Cast<object>().ToList();
            for (int i = 0; i < inbox.Count; i++)
            {
                MailItem m = inbox[i];
                string from = m.SenderName == m.SenderEmailAddress ? m.SenderEmailAddress : m.SenderName + " <" + m.SenderEmailAddress + ">";
                output.WriteLine((selected.Contains(m) ? "*" : " ") + (i + 1) + ". " + from + "  " + m.Subject
                    + (m.Attachments.Count > 0 ? "  (attachments: " + m.Attachments.Count + ")" : ""));
            }
            if (inbox.Count == 0) output.WriteLine("the Inbox is empty");
        }

        void Select(List<string> args)
        {
            Outlook.Select(args.Select(InboxMail).Cast<object>().ToArray());
            output.WriteLine("selected: " + Outlook.Explorer.Selection.Count + " mail(s)");
        }

        void PrintRibbon()
        {
            LoadedRibbon ribbon = CurrentRibbon;
            output.WriteLine(ribbon.RibbonId + ":");
            foreach (RibbonControlInfo c in ribbon.Controls)
            {
                string text = new string(' ', 2 * c.Depth + 2) + c.Kind + " " + c.Id + (c.Tag != null && c.Tag != c.Id ? " (tag " + c.Tag + ")" : "");
                if (c.Kind == "contextMenu")
                {
                    output.WriteLine(text);
                    continue;
                }
                text += " \"" + Try(() => ribbon.Label(c)) + "\" " + Try(() => ribbon.Enabled(c) ? "enabled" : "disabled");
                if (c.GetVisible != null && !ribbon.Visible(c)) text += " hidden";
                if (c.GetImage != null && !(Try(() => ribbon.Image(c)) is Image)) text += " (no image)";
                output.WriteLine(text + (c.OnAction != null ? " -> " + c.OnAction : ""));
            }
        }

        static object Try(Func<object> callback)
        {
            try
            {
                return callback();
            }
            catch (System.Exception e)
            {
                return "(callback failed: " + e.Message + ")";
            }
        }

        /// <summary>A ribbon control by id, or a context-menu entry by tag or id (of the menu Outlook shows for one or several mails).</summary>
        void Click(string name, bool contextMenu)
        {
            LoadedRibbon ribbon = contextMenu ? ExplorerRibbon : CurrentRibbon;
            int selected = Outlook.Explorer.Selection.Count;
            if (contextMenu && selected == 0) throw new InvalidOperationException("select a mail first: the mail context menu is for the selected mails");
            string menu = selected == 1 ? "ContextMenuMailItem" : "ContextMenuMultipleItems";
            RibbonControlInfo control = ribbon.Controls
                .Where(c => c.InContextMenu == contextMenu && c.OnAction != null && (c.Id == name || contextMenu && c.Tag == name))
                .OrderBy(c => c.Root.Id == menu ? 0 : 1).FirstOrDefault()
                ?? throw new ArgumentException("no " + (contextMenu ? "context-menu entry" : "control with onAction") + " " + name + " in " + ribbon.RibbonId);
            string refused = ribbon.Click(control);
            output.WriteLine(refused != null ? "refused: " + refused : "called " + control.OnAction + "(" + control.Id + ")");
        }

        void Open(List<string> args)
        {
            MailItem mail = InboxMail(args.FirstOrDefault());
            Outlook.OpenInspector(mail);
            inspectorRibbon = ReadMailRibbon = ReadMailRibbon ?? InspectorRibbon("Microsoft.Outlook.Mail.Read", "read-mail");
            output.WriteLine("opened \"" + mail.Subject + "\" in an inspector; the read-mail ribbon is current (close returns to the explorer)");
        }

        void Compose()
        {
            Outlook.OpenInspector(AddIn.Application.CreateItem(OlItemType.olMailItem));
            inspectorRibbon = ComposeRibbon = ComposeRibbon ?? InspectorRibbon("Microsoft.Outlook.Mail.Compose", "compose");
            output.WriteLine("new mail opened in an inspector; the compose ribbon is current (close ends it)");
        }

        LoadedRibbon InspectorRibbon(string ribbonId, string name)
        {
            var ribbon = new LoadedRibbon(RibbonObject, ribbonId, () => AddIn.Application.ActiveInspector());
            output.WriteLine(name + " ribbon loaded: " + ribbon.Controls.Count + " controls, onLoad called");
            return ribbon;
        }

        void Reply(List<string> args)
        {
            MailItem mail = InboxMail(args.FirstOrDefault());
            // The reply is built by hand and gets only a "RE: " subject and the sender as its To.
            // Outlook's own reply to a mail also puts the quoted original text into the body.
            var reply = (MailItem)AddIn.Application.CreateItem(OlItemType.olMailItem);
            reply.Subject = "RE: " + mail.Subject;
            reply.To = mail.SenderEmailAddress;
            Outlook.Select(mail);
            ((ExplorerClass)Outlook.Explorer).ActiveInlineResponse = reply;
            output.WriteLine("inline reply \"" + reply.Subject + "\" started in the reading pane of mail " + args[0] + " (close ends it)");
        }

        /// <summary>Sets Word's selected text in the open inspector, else in the reading pane that holds the
        /// inline reply (its Word editor is reached through the mail shown there, as the add-in reaches it).</summary>
        void SelText(string text)
        {
            object editor = Outlook.ActiveInspector?.WordEditor
                ?? (Outlook.Explorer.ActiveInlineResponse != null ? ((MailItem)Outlook.Explorer.Selection[1]).GetInspector.WordEditor : null)
                ?? throw new InvalidOperationException("no inspector or inline reply is open (open N, compose or reply N first)");
            ((Word.Document)editor).Application.Selection.Text = text;
            output.WriteLine("selected in the Word editor: " + text);
        }

        void Close()
        {
            var mail = (MailItem)(Outlook.ActiveInspector?.CurrentItem ?? Outlook.Explorer.ActiveInlineResponse)
                ?? throw new InvalidOperationException("no inspector or inline reply is open");
            string what = (Outlook.ActiveInspector != null ? "inspector" : "inline reply") + " closed: \"" + mail.Subject + "\""
                + (mail.Attachments.Count > 0 ? " (attachments: " + string.Join(", ", mail.Attachments.Cast<Attachment>().Select(a => a.FileName)) + ")" : "");
            if (Outlook.ActiveInspector != null) Outlook.CloseInspector();
            else ((ExplorerClass)Outlook.Explorer).ActiveInlineResponse = null;
            output.WriteLine(what + "; the explorer ribbon is current");
        }

        void Panes()
        {
            int n = 0;
            foreach (CustomTaskPane pane in AddIn.CustomTaskPanes)
            {
                string address = (pane.Control as MyUserControl)?.Address;
                output.WriteLine(++n + ". \"" + pane.Title + "\" " + (pane.Visible ? "visible" : "hidden") + ", width " + pane.Width + ", page " + (address ?? pane.Control.GetType().Name));
            }
            if (n == 0) output.WriteLine("no task panes");
        }

        /// <summary>Shows each visible task pane in a window of its own, and closes the windows of panes removed or hidden.</summary>
        void ShowPanes()
        {
            foreach (CustomTaskPane pane in AddIn.CustomTaskPanes.Where(p => p.Visible && !paneWindows.ContainsKey(p)))
            {
                // Each visible pane gets a separate top-level window, sized to the pane's width
                // and a fixed height of 600. Outlook instead docks a custom task pane inside its
                // explorer or inspector window and sizes its height to that window.
                var window = new Form { Text = pane.Title, ClientSize = new Size(pane.Width, 600) };
                pane.Control.Dock = DockStyle.Fill;
                window.Controls.Add(pane.Control);
                window.Show();
                paneWindows[pane] = window;
                output.WriteLine("task pane shown: \"" + pane.Title + "\"");
            }
            foreach (CustomTaskPane pane in paneWindows.Keys.Where(p => !p.Visible || !AddIn.CustomTaskPanes.Contains(p)).ToList())
            {
                paneWindows[pane].Controls.Remove(pane.Control); // the control stays the add-in's
                paneWindows[pane].Close();
                paneWindows.Remove(pane);
            }
        }

        void Windows(IEnumerable<Form> forms, string prefix = "")
        {
            foreach (Form form in forms.ToList()) output.WriteLine(prefix + Describe(form));
        }

        /// <summary>The window's type, caption and texts: those of its labels, or the text that Mono's
        /// MessageBox form draws itself (kept in its private field msgbox_text).</summary>
        public static string Describe(Form form)
        {
            var texts = new List<string>();
            void Collect(Control parent)
            {
                foreach (Control c in parent.Controls)
                {
                    if (c is Label && !string.IsNullOrWhiteSpace(c.Text)) texts.Add(c.Text.Trim());
                    Collect(c);
                }
            }
            Collect(form);
            if (form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) is string text && text.Trim() != "") texts.Add(text.Trim());
            return form.GetType().Name + " \"" + form.Text + "\"" + (texts.Count > 0 ? ": " + string.Join(" | ", texts) : "");
        }

        /// <summary>The last window shown with ShowDialog that is still open, or null.</summary>
        public Form ModalWindow() => System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);

        void Dismiss()
        {
            Form form = ModalWindow() ?? throw new InvalidOperationException("no window is open with ShowDialog");
            Windows(new[] { form }, "closing: ");
            form.Invoke(new Action(form.Close)); // on the thread that shows it (the licence check shows its message box on a worker thread)
        }

        /// <summary>Calls a public method of the page's DomManipulationDotnetInterop by name and argument count.</summary>
        void Page(List<string> args)
        {
            page = page ?? new DomManipulationDotnetInterop();
            IEnumerable<MethodInfo> methods = typeof(DomManipulationDotnetInterop).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName && m.GetParameters().All(p => p.IsOptional || PageTypes.Contains(p.ParameterType)));
            if (args.Count == 0)
            {
                foreach (MethodInfo m in methods.OrderBy(m => m.Name))
                {
                    output.WriteLine("  " + m.Name + "(" + string.Join(", ", m.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name + (p.IsOptional ? "?" : ""))) + ")");
                }
                return;
            }
            List<string> given = args.Skip(1).ToList();
            MethodInfo method = methods.FirstOrDefault(m => m.Name == args[0] && given.Count <= m.GetParameters().Length && given.Count >= m.GetParameters().Count(p => !p.IsOptional))
                ?? throw new ArgumentException("DomManipulationDotnetInterop has no public method " + args[0] + " taking " + given.Count + " argument(s) (page lists them)");
            object[] values = method.GetParameters()
                .Select((p, i) => i < given.Count ? Convert.ChangeType(given[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
            object result;
            try
            {
                result = method.Invoke(page, values);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            output.WriteLine(method.ReturnType == typeof(void) ? "(done)" : result as string ?? JsonConvert.SerializeObject(result));
        }

        /// <summary>Hands a page message to the visible task pane. With no pane open (the add-in opens
        /// none where WebView2 cannot start) the message goes to a sign-in pane, the control the add-in
        /// opens for its "login" page, so that the page's sign-in can still be done.</summary>
        void Message(string json)
        {
            var pane = AddIn.CustomTaskPanes.FirstOrDefault(p => p.Visible && p.Control is MyUserControl);
            MyUserControl control = pane?.Control as MyUserControl;
            if (control == null)
            {
                signInPane = signInPane ?? new MyUserControl("login");
                control = signInPane;
                output.WriteLine("no task pane is open: the message goes to a sign-in pane (MyUserControl \"login\")");
            }
            control.ReceiveWebMessage(json);
            output.WriteLine("message handed over (signed in: " + ThisAddIn.Stat + ", licensed: " + ThisAddIn.isLicenced + ")");
        }

        /// <summary>Runs the shut-down and closes the windows still open, as Outlook does when it closes.</summary>
        void Quit()
        {
            AddIn.RunShutdown();
            foreach (Form window in System.Windows.Forms.Application.OpenForms.Cast<Form>().Reverse().ToList()) window.Close();
            paneWindows.Clear();
            output.WriteLine("ThisAddIn shut down");
        }

        /// <summary>Splits a command line into words: quotes ("..." or '...', \" for a quote inside "...") group
        /// words with spaces, and a word starting with { or [ runs to its closing bracket, as a JSON value.</summary>
        public static List<string> Words(string line)
        {
            var words = new List<string>();
            int i = 0;
            while (true)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) return words;
                if (line[i] == '{' || line[i] == '[')
                {
                    int start = i, depth = 0;
                    bool inString = false;
                    for (; i < line.Length; i++)
                    {
                        char c = line[i];
                        if (inString) { if (c == '\\') i++; else if (c == '"') inString = false; }
                        else if (c == '"') inString = true;
                        else if (c == '{' || c == '[') depth++;
                        else if ((c == '}' || c == ']') && --depth == 0) { i++; break; }
                    }
                    words.Add(line.Substring(start, Math.Min(i, line.Length) - start));
                    continue;
                }
                var word = new StringBuilder();
                while (i < line.Length && !char.IsWhiteSpace(line[i]))
                {
                    char c = line[i++];
                    if (c != '"' && c != '\'')
                    {
                        word.Append(c);
                        continue;
                    }
                    for (; i < line.Length && line[i] != c; i++)
                    {
                        if (c == '"' && line[i] == '\\' && i + 1 < line.Length && line[i + 1] == '"') i++;
                        word.Append(line[i]);
                    }
                    i++;
                }
                words.Add(word.ToString());
            }
        }
    }
}
