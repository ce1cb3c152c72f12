// Stand-ins for the framework's dialogs, as plain WinForms forms with the controls their callers need.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.DialogForms
{
    /// <summary>A fixed dialog with OK and Cancel at its foot.</summary>
    public class DialogBase : LocalizableForm
    {
        protected readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
        protected readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
        protected readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public DialogBase()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(rows);
        }

        protected readonly TableLayoutPanel rows = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(6) };

        /// <summary>Adds a labelled row and returns its control.</summary>
        protected T AddRow<T>(string label, T control) where T : Control
        {
            control.Dock = DockStyle.Fill;
            rows.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            rows.Controls.Add(control);
            return control;
        }
    }

    /// <summary>Lists items (e.g. files not found) under a message.</summary>
    public class ListMessageForm : DialogBase
    {
        public ListMessageForm(string caption, string message, string[] items)
        {
            Text = caption;
            ClientSize = new Size(420, 240);
            cancelButton.Visible = false;
            var list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(items);
            Controls.Add(list);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = message, Height = 24 });
        }
    }

    /// <summary>Asks before the computer is shut down after a conversion.</summary>
    public class ShutDownWarningForm : DialogBase
    {
        private readonly Form owner;

        public ShutDownWarningForm(Form owner)
        {
            this.owner = owner;
            Text = CommonData.Warning;
            ClientSize = new Size(340, 100);
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = CommonData.ShutDownWarning, Padding = new Padding(10) });
        }

        public DialogResult ShowModal() { return ShowDialog(owner); }
    }

    /// <summary>The pattern that names converted files: {0} is the input's base name, {1} the date; kept in the registry under the given key.</summary>
    public class NameFormatForm : DialogBase
    {
        public const string DefaultPattern = "{0}";
        private const string PatternValue = "OutputNameFormat";
        private readonly string regKey;
        private readonly TextBox patternBox = new TextBox { Dock = DockStyle.Top };
        private readonly Label preview = new Label { Dock = DockStyle.Top, Height = 24 };

        public NameFormatForm(string title, string regKey, bool advanced)
        {
            this.regKey = regKey;
            Text = CommonData.OutputNameFormat;
            ClientSize = new Size(380, 110);
            Pattern = Regedit.ReadString(false, regKey, PatternValue, DefaultPattern);
            Controls.Add(preview);
            Controls.Add(patternBox);
            patternBox.TextChanged += delegate { preview.Text = Format(patternBox.Text, "name") + Extension; };
            patternBox.Text = Pattern;
            FormClosed += delegate
            {
                if (DialogResult == DialogResult.OK)
                    Regedit.WriteValue(false, this.regKey, PatternValue, Pattern = patternBox.Text);
                patternBox.Text = Pattern;
            };
        }

        public string Extension { get; set; }
        public string Pattern { get; private set; }

        public string MakeName(string fileName, bool withExtension)
        {
            return Format(Pattern, fileName) + (withExtension ? Extension : "");
        }

        private static string Format(string pattern, string name)
        {
            try { return string.Format(pattern, name, DateTime.Now); }
            catch (FormatException) { return name; }
        }
    }
}
