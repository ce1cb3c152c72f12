// Stand-in for the framework's progress window and start-up forms, as plain WinForms forms.
using System;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.DialogForms
{
    public enum ProgressColorKind { Current, Error, Success }
    public enum ProgressDisplayMode { Single, Multiple, Completed }
    public enum UIProgressState { NoProgress, Normal, Error, Paused }

    /// <summary>One line of the progress window.</summary>
    public class ProcessingString
    {
        public enum StringKind { Normal, InProgress, Success }

        public ProcessingString(string text, Color color) { Text = text; Color = color; }
        public ProcessingString(string text, Icon icon, string message, Color color) : this(string.IsNullOrEmpty(message) ? text : text + "  " + message, color) { Icon = icon; }

        public ProcessingString(StringKind kind)
        {
            Kind = kind;
            Text = kind == StringKind.Success ? CommonData.ConversionCompleted : kind == StringKind.InProgress ? "..." : "";
            Color = kind == StringKind.Success ? Color.Green : SystemColors.GrayText;
        }

        public StringKind Kind { get; private set; }
        public string Text { get; private set; }
        public Icon Icon { get; private set; }
        public Color Color { get; private set; }
    }

    /// <summary>The conversion's progress: one line an item, the item and total bars, and Stop (Close once completed).</summary>
    public class FormProgress : LocalizableForm, IProgressDlg
    {
        public delegate void StopProgressHandler();
        public enum PropId { AccelerationPropId }
        public enum CommonIcons { Info, Error, Warning }

        private readonly StopProgressHandler stop;
        private readonly Form owner;
        private readonly ListView lines = new ListView { View = View.Details, HeaderStyle = ColumnHeaderStyle.None, FullRowSelect = true, Dock = DockStyle.Top, Height = 160, SmallImageList = new ImageList() };
        private readonly ProgressBar itemBar = new ProgressBar { Dock = DockStyle.Top }, totalBar = new ProgressBar { Dock = DockStyle.Top };
        private readonly Label folderLabel = new Label { Dock = DockStyle.Top, AutoEllipsis = true };
        private readonly Button stopButton = new Button { Text = CommonData.Stop, Dock = DockStyle.Bottom };
        private ProgressDisplayMode displayMode;
        private int acceleration;

        public FormProgress(StopProgressHandler stop, Form owner, Logger log)
        {
            this.stop = stop;
            this.owner = owner;
            Text = CommonData.ConversionProgress;
            ClientSize = new Size(460, 250);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            lines.Columns.Add("", 430);
            Controls.AddRange(new Control[] { stopButton, totalBar, itemBar, folderLabel, lines });
            stopButton.Click += delegate
            {
                if (displayMode == ProgressDisplayMode.Completed) HideAndClear();
                else if (this.stop != null) this.stop();
            };
            FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; stopButton.PerformClick(); } };
        }

        public bool ShowProgressInCaption { get; set; }

        public ProgressDisplayMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                totalBar.Visible = value != ProgressDisplayMode.Single;
                stopButton.Text = value == ProgressDisplayMode.Completed ? "Close" : CommonData.Stop;
                if (value == ProgressDisplayMode.Completed) { itemBar.Value = 100; totalBar.Value = 100; }
            }
        }

        public int ProgressValue { get { return itemBar.Value; } }
        public int TotalProgressValue { get { return totalBar.Value; } }

        /// <summary>The texts of the lines, top to bottom.</summary>
        public string[] Lines
        {
            get { var result = new string[lines.Items.Count]; for (int i = 0; i < result.Length; i++) result[i] = lines.Items[i].Text; return result; }
        }

        public void SetProperty(PropId id, int value) { acceleration = value; }
        public void SetCaptionBase(string caption, bool withProgress) { Text = caption; }

        public void ShowProgressForm(string outputFolder, bool modal)
        {
            folderLabel.Text = outputFolder;
            if (modal) ShowDialog(owner);
            else if (!Visible) Show(owner);
        }

        public void HideAndClear()
        {
            Hide();
            lines.Items.Clear();
            itemBar.Value = 0;
            totalBar.Value = 0;
        }

        public void SetProgress(int value) { itemBar.Value = Math.Max(0, Math.Min(100, value)); }
        public void SetTotalProgress(int value) { totalBar.Value = Math.Max(0, Math.Min(100, value)); }

        public void RemoveLastProcessString()
        {
            if (lines.Items.Count > 0)
                lines.Items.RemoveAt(lines.Items.Count - 1);
        }

        public void AddProcessString(ProcessingString line, bool current)
        {
            var item = lines.Items.Add(line.Text);
            item.ForeColor = line.Color;
            if (line.Icon != null)
            {
                lines.SmallImageList.Images.Add(line.Icon);
                item.ImageIndex = lines.SmallImageList.Images.Count - 1;
            }
            item.EnsureVisible();
        }

        public void AddProcessString(string text, CommonIcons icon, Color color)
        {
            AddProcessString(new ProcessingString(text, icon == CommonIcons.Error ? SystemIcons.Error : icon == CommonIcons.Warning ? SystemIcons.Warning : SystemIcons.Information, "", color), false);
        }

        public Color GetColor(ProgressColorKind kind)
        {
            return kind == ProgressColorKind.Error ? Color.Red : kind == ProgressColorKind.Success ? Color.Green : SystemColors.ControlText;
        }
    }

    /// <summary>The start-up picture, closed by the main window once it is shown.</summary>
    public class Splash : Form
    {
        public static Splash ShowSplash(string appName, Bitmap image)
        {
            var splash = new Splash
            {
                FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false,
                BackgroundImage = image, ClientSize = image.Size, Text = appName,
            };
            splash.Show();
            splash.Update();
            return splash;
        }
    }

    /// <summary>Tells why the program could not start, with a link to its page.</summary>
    public class ShowRetCodeForm : Form
    {
        private readonly LinkLabel link = new LinkLabel { Dock = DockStyle.Bottom, Text = DvsUrls.CompanyRootUrl };

        public ShowRetCodeForm(string appName, string message)
        {
            Text = appName;
            ClientSize = new Size(400, 140);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = message, Padding = new Padding(10) });
            Controls.Add(link);
            link.LinkClicked += delegate { System.Diagnostics.Process.Start(link.Text); };
        }

        public string ProgramPageUrlSubstring
        {
            get { return link.Text.Substring(DvsUrls.CompanyRootUrl.Length); }
            set { link.Text = DvsUrls.CompanyRootUrl + value; }
        }

        public DialogResult ShowModal(IWin32Window owner) { return ShowDialog(owner); }
    }

    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return MessageBox.Show(owner, text, caption);
        }
    }
}
