/*
 * Draws a form's title bar. It has a bold title translated by key (the key itself is the fallback
 * text), a flat X button docked right that closes whatever form hosts the panel, and drag handling
 * that moves that form. Nothing happens on close or drag while the panel is not yet on a form,
 * because FindForm then returns null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// The title bar of a form: its title in the selected language, a close button, and dragging
    /// it moves the form.
    /// </summary>
    public class HeaderPanel : Panel
    {
        private Point dragStart;

        public HeaderPanel(string titleKey)
        {
            Label title = new Label { Text = OTADialog.Translate(titleKey, titleKey), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(8, 0, 0, 0) };
            title.Font = new Font(title.Font, FontStyle.Bold);
            Button close = new Button { Text = "X", Dock = DockStyle.Right, Width = 38, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Default };
            close.FlatAppearance.BorderSize = 0;
            close.Click += (sender, e) => FindForm()?.Close();
            Controls.Add(title);
            Controls.Add(close);
            // The title label fills the panel and receives the mouse events over it, so the drag
            // handlers go on both the label and the panel itself.
            foreach (Control control in new Control[] { this, title })
            {
                control.MouseDown += (sender, e) => dragStart = e.Location;
                control.MouseMove += (sender, e) =>
                {
                    Form form = FindForm();
                    if (e.Button == MouseButtons.Left && form != null)
                    {
                        // e.X and dragStart are both relative to the same control, and the control
                        // moves with the form, so their difference is the pointer's travel since
                        // the press; pressed at X 20 and moved to X 35, the form shifts 15 pixels
                        // right.
                        form.Location = new Point(form.Left + e.X - dragStart.X, form.Top + e.Y - dragStart.Y);
                    }
                };
            }
        }
    }
}
