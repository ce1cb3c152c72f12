// Stand-in for the framework's preset editor: edits the current preset's fields or adds a new preset.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.PresetEditor
{
    public interface IPresetEditor
    {
        string Capability_PN { get; }
        string AppExtender_PN { get; }
        void SetIcon(Icon icon);
        void Init(PresetCollection presets);
        bool ShowModal(Form owner, PropsProvider props, Preset current, out Preset preset);
        PresetCollection GetPresetCollection();
    }

    public class PresetEditor : DialogBase, IPresetEditor
    {
        private PresetCollection presets;
        private readonly ComboBox category, extension;
        private readonly TextBox name, description;
        private readonly NumericUpDown audioBitrate, videoBitrate, width, height;
        private readonly CheckBox asNew;

        public PresetEditor()
        {
            Text = CommonData.PresetEditor;
            ClientSize = new Size(400, 330);
            category = AddRow("Category", new ComboBox());
            name = AddRow("Name", new TextBox());
            description = AddRow("Description", new TextBox());
            extension = AddRow("Extension", new ComboBox());
            audioBitrate = AddRow("Audio kbit/s", new NumericUpDown { Maximum = 10000 });
            videoBitrate = AddRow("Video kbit/s", new NumericUpDown { Maximum = 100000 });
            width = AddRow("Width", new NumericUpDown { Maximum = 8192 });
            height = AddRow("Height", new NumericUpDown { Maximum = 8192 });
            asNew = AddRow("", new CheckBox { Text = CommonData.AddAsNewPreset });
        }

        public string Capability_PN { get { return "Capability"; } }
        public string AppExtender_PN { get { return "AppExtender"; } }

        public void SetIcon(Icon icon) { Icon = icon; }
        public void Init(PresetCollection presets) { this.presets = presets; }
        public PresetCollection GetPresetCollection() { return presets; }

        /// <summary>OK edits current when it is one of the collection's presets and "add as new" is off; else adds a new preset.</summary>
        public bool ShowModal(Form owner, PropsProvider props, Preset current, out Preset preset)
        {
            var capability = props.get<ConverterCapability>(Capability_PN, null) ?? new ConverterCapability();
            category.Items.Clear();
            category.Items.AddRange(presets.Categories.Cast<object>().ToArray());
            extension.Items.Clear();
            extension.Items.AddRange(capability.Extensions.Cast<object>().ToArray());
            category.Text = current.Category; name.Text = current.Name; description.Text = current.Description; extension.Text = current.Extension;
            audioBitrate.Value = current.AudioBitrate; videoBitrate.Value = current.VideoBitrate; width.Value = current.VideoWidth; height.Value = current.VideoHeight;
            asNew.Checked = !presets.Presets.Contains(current);

            preset = null;
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            preset = asNew.Checked ? new Preset { Custom = true } : current;
            preset.Category = category.Text; preset.Name = name.Text; preset.Description = description.Text; preset.Extension = extension.Text;
            preset.AudioBitrate = (int)audioBitrate.Value; preset.VideoBitrate = (int)videoBitrate.Value;
            preset.VideoWidth = (int)width.Value; preset.VideoHeight = (int)height.Value;
            if (!presets.Categories.Contains(preset.Category))
                presets.Categories.Add(preset.Category);
            if (!presets.Presets.Contains(preset))
                presets.Presets.Add(preset);
            return true;
        }
    }
}
