// Stand-ins for the framework's settings and tag dialogs, as plain WinForms forms over the values their callers pass.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.DialogForms
{
    /// <summary>The preferences over the settings provider; OK writes the shown values into it.</summary>
    public class OptionsForm : DialogBase
    {
        public static readonly string ITunesInstalled_PN = "ITunesInstalled";

        public event VoidStringDelegate CultureChanged;
        public event VoidStringDelegate AppThemeChanged;
        public event EventHandler<EventArgs> CheckUpdatesClicked;

        private readonly TextBox outputFolder;
        private readonly Dictionary<Defs.PN, CheckBox> flags = new Dictionary<Defs.PN, CheckBox>();
        private readonly ComboBox culture, theme;
        private readonly NumericUpDown logLevel;

        public OptionsForm(Form main)
        {
            Text = CommonData.Options;
            ClientSize = new Size(440, 352);
            outputFolder = AddRow(CommonData.OutputFolder, new TextBox());
            foreach (Defs.PN name in new[] { Defs.PN.ShutDown, Defs.PN.AddInputFolderName, Defs.PN.SaveInInputFolder, Defs.PN.EnableSounds, Defs.PN.AccelerateEncoding, Defs.PN.CreateITunesPlaylist })
                flags[name] = AddRow("", new CheckBox { Text = name.ToString() });
            culture = AddRow(CommonData.Language, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            theme = AddRow(CommonData.Theme, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            logLevel = AddRow(Defs.PN.LogLevel.ToString(), new NumericUpDown { Minimum = 0, Maximum = 5 });
            var updates = AddRow("", new Button { Text = CommonData.CheckForUpdates, AutoSize = true });
            updates.Dock = DockStyle.None;
            updates.Click += delegate { if (CheckUpdatesClicked != null) CheckUpdatesClicked(this, EventArgs.Empty); };
        }

        /// <summary>The cultures the app has: English and each satellite-resource folder beside the exe.</summary>
        public static IList<string> AvailableCultures()
        {
            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            return new[] { "en-US" }.Concat(Directory.GetDirectories(folder).Select(Path.GetFileName)
                .Where(n => LocaleUtils.IsSupportedCulture(n) && Directory.GetFiles(Path.Combine(folder, n), "*.resources.dll").Length > 0)).ToList();
        }

        public DialogResult ShowModal(PropsProvider provider)
        {
            outputFolder.Text = provider.getString(Defs.PN.OutputFolder.ToString());
            foreach (var flag in flags)
                flag.Value.Checked = provider.get(flag.Key.ToString(), false);
            flags[Defs.PN.CreateITunesPlaylist].Visible = provider.get(ITunesInstalled_PN, false);
            string oldCulture = provider.getString(Defs.PN.CurrentCulture.ToString()), oldTheme = provider.getString(Defs.PN.CurrentTheme.ToString());
            culture.Items.Clear();
            culture.Items.AddRange(AvailableCultures().Cast<object>().ToArray());
            culture.SelectedItem = culture.Items.Cast<string>().FirstOrDefault(c => c == oldCulture) ?? culture.Items[0];
            theme.Items.Clear();
            theme.Items.AddRange(provider.get<List<string>>(Defs.PN.AvailableThemes.ToString(), new List<string>()).Cast<object>().ToArray());
            theme.SelectedItem = oldTheme;
            logLevel.Value = Math.Max(0, Math.Min(5, provider.get(Defs.PN.LogLevel.ToString(), 4)));

            DialogResult result = ShowDialog(Owner);
            if (result != DialogResult.OK)
                return result;
            provider.set(Defs.PN.OutputFolder.ToString(), outputFolder.Text);
            foreach (var flag in flags)
                provider.set(flag.Key.ToString(), flag.Value.Checked);
            provider.set(Defs.PN.LogLevel.ToString(), (int)logLevel.Value);
            provider.set(Defs.PN.CurrentTheme.ToString(), (string)theme.SelectedItem ?? oldTheme);
            Regedit.WriteValue(false, Path.Combine(Programs.DVS_REG_ROOT, Defs.PN.Logger.ToString()), Defs.PN.LogLevel.ToString(), (int)logLevel.Value);
            if ((string)culture.SelectedItem != oldCulture && CultureChanged != null)
                CultureChanged((string)culture.SelectedItem);
            if (theme.SelectedItem != null && (string)theme.SelectedItem != oldTheme && AppThemeChanged != null)
                AppThemeChanged((string)theme.SelectedItem);
            return result;
        }
    }

    /// <summary>Edits the fields the selected rows share; OK writes the changed fields into every row's tags.</summary>
    public class TagsForm : DialogBase
    {
        protected readonly TextBox title, artist, album, year, genre, comment, track;
        protected IList<ConversionInfo> infos;

        public TagsForm()
        {
            Text = CommonData.Tags;
            ClientSize = new Size(400, 300);
            title = AddRow("Title", new TextBox());
            artist = AddRow("Artist", new TextBox());
            album = AddRow("Album", new TextBox());
            year = AddRow("Year", new TextBox());
            genre = AddRow("Genre", new TextBox());
            track = AddRow("Track", new TextBox());
            comment = AddRow("Comment", new TextBox());
        }

        private IEnumerable<KeyValuePair<TextBox, Func<TagsInfo, string>>> Fields()
        {
            yield return Field(title, t => t.Title);
            yield return Field(artist, t => t.Artist);
            yield return Field(album, t => t.Album);
            yield return Field(year, t => t.Year);
            yield return Field(genre, t => t.Genre);
            yield return Field(track, t => t.Track > 0 ? t.Track.ToString() : "");
            yield return Field(comment, t => t.Comment);
        }

        private static KeyValuePair<TextBox, Func<TagsInfo, string>> Field(TextBox box, Func<TagsInfo, string> read)
        {
            return new KeyValuePair<TextBox, Func<TagsInfo, string>>(box, read);
        }

        /// <summary>Shows the tags: a field the rows share shows its value, others stay empty.</summary>
        public void Update(TagsInfo tags)
        {
            foreach (var f in Fields())
                f.Key.Text = f.Value(tags) ?? "";
        }

        public bool ShowModal(Form owner, IList<ConversionInfo> infos)
        {
            this.infos = infos;
            foreach (var f in Fields())
            {
                string[] values = infos.Select(i => f.Value(i) ?? "").Distinct().ToArray();
                f.Key.Text = values.Length == 1 ? values[0] : "";
                f.Key.Tag = f.Key.Text;
            }
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            foreach (ConversionInfo info in infos)
            {
                if (title.Text != (string)title.Tag) info.Title = title.Text;
                if (artist.Text != (string)artist.Tag) info.Artist = artist.Text;
                if (album.Text != (string)album.Tag) info.Album = album.Text;
                if (year.Text != (string)year.Tag) info.Year = year.Text;
                if (genre.Text != (string)genre.Tag) info.Genre = genre.Text;
                if (comment.Text != (string)comment.Tag) info.Comment = comment.Text;
                int number;
                if (track.Text != (string)track.Tag && int.TryParse(track.Text, out number)) info.Track = number;
            }
            return true;
        }
    }

    /// <summary>The tag editor with the artwork and an auto-tags button.</summary>
    public class TagsFormAdvanced : TagsForm
    {
        public event Action AutoTagsClicked;
        private readonly PictureBox artwork = new PictureBox { Height = 96, SizeMode = PictureBoxSizeMode.Zoom };

        public TagsFormAdvanced()
        {
            ClientSize = new Size(400, 420);
            AddRow("", artwork);
            var auto = AddRow("", new Button { Text = CommonData.AutoTags });
            auto.Click += delegate { if (AutoTagsClicked != null) AutoTagsClicked(); };
        }

        public bool ShowModal(Form owner, IList<ConversionInfo> infos, bool autoStart)
        {
            string file = infos.Count > 0 ? infos[0].ArtworkFileName ?? infos[0].Artworks.GetUsableArtworkFile() : null;
            artwork.ImageLocation = File.Exists(file) ? file : null;
            if (autoStart)
                Shown += StartAuto;
            return ShowModal(owner, infos);
        }

        private void StartAuto(object sender, EventArgs e)
        {
            Shown -= StartAuto;
            if (AutoTagsClicked != null) AutoTagsClicked();
        }
    }

    /// <summary>Shown while the tags of a file are looked up; CloseForm ends it from any thread.</summary>
    public class GettingTagsForm : Form
    {
        private readonly Form owner;
        private bool closeRequested;

        public GettingTagsForm(Form owner)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 60);
            ControlBox = false;
            Shown += delegate { if (closeRequested) Close(); };
        }

        public void ShowModal(string fileName)
        {
            Text = CommonData.GettingTags;
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = fileName, TextAlign = ContentAlignment.MiddleCenter });
            if (!closeRequested)
                ShowDialog(owner != null && owner.Visible ? owner : null);
        }

        public void CloseForm()
        {
            if (InvokeRequired) { Invoke((Action)CloseForm); return; }
            closeRequested = true;
            if (Visible) Close();
        }
    }
}
