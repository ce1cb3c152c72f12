// Stand-in for the framework's presets: categories of output presets kept in a plain XML file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DVDVideoSoft.Presets
{
    public class Preset
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        /// <summary>The output file's extension with its dot, e.g. ".mp3".</summary>
        public string Extension { get; set; }
        /// <summary>kbit/s; 0 keeps the encoder's default.</summary>
        public int AudioBitrate { get; set; }
        public int VideoBitrate { get; set; }
        /// <summary>Frame size; 0 keeps the input's.</summary>
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        /// <summary>Made by the user in the preset editor.</summary>
        public bool Custom { get; set; }

        public Preset()
        {
            Name = ""; Description = ""; Category = ""; Extension = "";
        }

        internal static Preset FromXml(XElement e, string category)
        {
            return new Preset
            {
                Name = (string)e.Attribute("Name") ?? "", Description = (string)e.Attribute("Description") ?? "", Category = category,
                Extension = (string)e.Attribute("Extension") ?? "", AudioBitrate = (int?)e.Attribute("AudioBitrate") ?? 0,
                VideoBitrate = (int?)e.Attribute("VideoBitrate") ?? 0, VideoWidth = (int?)e.Attribute("VideoWidth") ?? 0,
                VideoHeight = (int?)e.Attribute("VideoHeight") ?? 0, Custom = (bool?)e.Attribute("Custom") ?? false,
            };
        }

        internal XElement ToXml()
        {
            return new XElement("Preset", new XAttribute("Name", Name), new XAttribute("Description", Description),
                new XAttribute("Extension", Extension), new XAttribute("AudioBitrate", AudioBitrate), new XAttribute("VideoBitrate", VideoBitrate),
                new XAttribute("VideoWidth", VideoWidth), new XAttribute("VideoHeight", VideoHeight), new XAttribute("Custom", Custom));
        }
    }

    /// <summary>&lt;Presets DefaultCategory DefaultPreset&gt;&lt;Category Name&gt;&lt;Preset …/&gt;…</summary>
    public class PresetCollection
    {
        public PresetCollection()
        {
            Categories = new List<string>();
            Presets = new List<Preset>();
            DefaultCategory = "";
        }

        public string FileName { get; private set; }
        public IList<string> Categories { get; private set; }
        public IList<Preset> Presets { get; private set; }
        public string DefaultCategory { get; set; }
        public int DefaultPreset { get; set; }
        public int Count { get { return Presets.Count; } }

        public void Load(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            Categories.Clear();
            Presets.Clear();
            foreach (XElement category in root.Elements("Category"))
            {
                string name = (string)category.Attribute("Name");
                Categories.Add(name);
                foreach (XElement preset in category.Elements("Preset"))
                    Presets.Add(Preset.FromXml(preset, name));
            }
            DefaultCategory = (string)root.Attribute("DefaultCategory") ?? (Categories.Count > 0 ? Categories[0] : "");
            DefaultPreset = (int?)root.Attribute("DefaultPreset") ?? 0;
            FileName = fileName;
        }

        public void Save()
        {
            new XElement("Presets", new XAttribute("DefaultCategory", DefaultCategory),
                new XAttribute("DefaultPreset", DefaultPreset.ToString(CultureInfo.InvariantCulture)),
                Categories.Select(c => new XElement("Category", new XAttribute("Name", c),
                    Presets.Where(p => p.Category == c).Select(p => p.ToXml())))).Save(FileName);
        }
    }

    public static class PresetHelpers
    {
        /// <summary>The user's own presets kept in an earlier installation's presets file, if there is one.</summary>
        public static IList<Preset> LoadCustomPresetsFromBackup(string fileName, out string customPath)
        {
            customPath = null;
            if (!File.Exists(fileName))
                return new List<Preset>();
            var backup = new PresetCollection();
            backup.Load(fileName);
            customPath = fileName;
            return backup.Presets.Where(p => p.Custom).ToList();
        }
    }
}
