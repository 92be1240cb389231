// Stand-in for the Windows API Code Pack task dialog (Microsoft.WindowsAPICodePack.Dialogs, not served here):
// a Windows Forms dialog with the instruction, the text, one button per command link and the footer links.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum TaskDialogResult
    {
        Yes,
        No,
        Cancel,
        Close
    }

    public enum TaskDialogStandardIcon
    {
        Information
    }

    public class TaskDialogHyperlinkClickedEventArgs : EventArgs
    {
        public TaskDialogHyperlinkClickedEventArgs(string linkText)
        {
            LinkText = linkText;
        }

        public string LinkText { get; }
    }

    public class TaskDialogCommandLink
    {
        /// <summary>
        /// The name is ignored in this stub; the Code Pack gives it to the link as its control
        /// name.
        /// </summary>
        public TaskDialogCommandLink(string name, string text)
        {
            Text = text;
        }

        public string Text { get; }
        public string Instruction { get; set; }
        public bool Default { get; set; }

        public event EventHandler Click;

        internal void OnClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class TaskDialog
    {
        private Form _form;
        private TaskDialogResult _result = TaskDialogResult.Close;

        public string Caption { get; set; }
        public string InstructionText { get; set; }
        public string Text { get; set; }
        public string FooterText { get; set; }
        /// <summary>
        /// Icon and FooterIcon are stored but never drawn in this stub, whereas the Code Pack
        /// dialog shows the standard icon.
        /// </summary>
        public TaskDialogStandardIcon Icon { get; set; }
        public TaskDialogStandardIcon FooterIcon { get; set; }
        public bool HyperlinksEnabled { get; set; }
        public List<TaskDialogCommandLink> Controls { get; } = new List<TaskDialogCommandLink>();

        public event EventHandler<TaskDialogHyperlinkClickedEventArgs> HyperlinkClick;

        public TaskDialogResult Show()
        {
            using (_form = new Form { Text = Caption, Width = 520, AutoSize = true, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                panel.Controls.Add(new Label { Text = InstructionText, AutoSize = true, MaximumSize = new Size(480, 0), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) });
                panel.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(480, 0) });
                foreach (var link in Controls)
                {
                    var button = new Button { Text = link.Text + Environment.NewLine + link.Instruction, Width = 480, Height = 48 };
                    button.Click += (s, e) => link.OnClick();
                    panel.Controls.Add(button);
                    if (link.Default)
                        _form.AcceptButton = button;
                }
                if (!string.IsNullOrEmpty(FooterText))
                {
                    // Footer text marks links as <a href="...">...</a>.
                    var footer = new LinkLabel { Text = Regex.Replace(FooterText, "<[^>]+>", string.Empty), AutoSize = true, MaximumSize = new Size(480, 0) };
                    // Only the first href is taken, and clicking anywhere on the footer reports
                    // it; the Code Pack dialog reports the href of the link that was clicked.
                    var href = Regex.Match(FooterText, "href=\"([^\"]+)\"");
                    if (HyperlinksEnabled && href.Success)
                        footer.LinkClicked += (s, e) => HyperlinkClick?.Invoke(this, new TaskDialogHyperlinkClickedEventArgs(href.Groups[1].Value));
                    panel.Controls.Add(footer);
                }
                _form.Controls.Add(panel);
                _form.ShowDialog();
            }
            return _result;
        }

        public void Close(TaskDialogResult result)
        {
            _result = result;
            _form?.Close();
        }
    }
}
