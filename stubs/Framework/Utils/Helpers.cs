// Stand-ins for the framework's helpers: files, processes, the shell, the theme, audio output and layout.
// What needs Windows or a device (shell icons, audio, shutdown, sounds, iTunes, the update server) is a
// plain stand-in that keeps its state and does nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DVDVideoSoft.Utils
{
    public static partial class FileUtils
    {
        public static string GetDvsPath(DvsFolderType type, string subFolder)
        {
            return Path.Combine(GetDvsPath(type), subFolder);
        }

        /// <summary>"a/b.mp3" becomes "a/b (1).mp3", or the next index not taken on disk; "b (1)" becomes "b (2)".</summary>
        public static string AppendIndexToFileName(string path)
        {
            string dir = Path.GetDirectoryName(path) ?? "", ext = Path.GetExtension(path);
            Match m = Regex.Match(Path.GetFileNameWithoutExtension(path), @"^(.*) \((\d+)\)$");
            string name = m.Success ? m.Groups[1].Value : Path.GetFileNameWithoutExtension(path);
            int index = m.Success ? int.Parse(m.Groups[2].Value) : 0;
            string result;
            do
                result = Path.Combine(dir, string.Format("{0} ({1}){2}", name, ++index, ext));
            while (File.Exists(result) || Directory.Exists(result));
            return result;
        }

        public static string MakeSafeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        public static string GetFilenameWithoutExtension(string path) { return Path.GetFileNameWithoutExtension(path); }

        /// <summary>Bytes for the total duration (seconds) at the bitrates (kbit/s).</summary>
        public static double GetEstimatedSize(IList<double> durations, int audioBitrate, int videoBitrate)
        {
            return durations.Sum() * (audioBitrate + videoBitrate) * 1000 / 8;
        }

        /// <summary>The mounted volume that holds the full path (the longest mount point that starts it), or null.</summary>
        public static DriveInfo GetDrive(string fullPath)
        {
            return DriveInfo.GetDrives().Where(d => fullPath.StartsWith(d.Name, StringComparison.Ordinal))
                .OrderByDescending(d => d.Name.Length).FirstOrDefault();
        }

        public static ulong GetFreeSpaceOnDriveEx(string path)
        {
            return (ulong)GetDrive(Path.GetFullPath(path)).AvailableFreeSpace;
        }

        public static bool CreateDirectoryWithAlternate(string path, string alternate)
        {
            try { Directory.CreateDirectory(path); return true; }
            catch (Exception) { return false; }
        }

        public static void SetFileNormalMode(string path) { File.SetAttributes(path, FileAttributes.Normal); }
        public static string GetMyVideoFolderPath() { return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos); }
        public static string GetInputPathLastFolderName(string path) { return Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(path))); }
        public static void OpenContainingFolder(string file) { OpenDirectory(Path.GetDirectoryName(file)); }

        /// <summary>Hands the folder to the desktop's file manager.</summary>
        public static void OpenDirectory(string folder)
        {
            try { Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true }); }
            catch (Exception) { }
        }
    }

    public static partial class Programs
    {
        /// <summary>The product id named by an exe name, or the name itself when it names none.</summary>
        public static string GetProgramID(string exeName)
        {
            ID id;
            return Enum.TryParse(exeName, true, out id) ? id.ToString() : exeName;
        }

        public static string GetHumanName(string programId)
        {
            ID id;
            return Enum.TryParse(programId, true, out id) ? GetHumanName(id) : programId;
        }

        public static string GetProgramPageUrlSubstring(ID id) { return GetProgramPageUrlSubstring(id.ToString()); }
        public static string GetProgramPageUrlSubstring(string programId) { return programId.ToLowerInvariant() + ".htm"; }
    }

    public static class Functions
    {
        public enum FinishSound { Success, Stopped }

        /// <summary>Stand-in: never powers the machine off.</summary>
        public static void Shutdown(bool force, bool powerOff) { }

        /// <summary>Stand-in for the log-report tool: opens the folder that holds the log.</summary>
        public static void RunLogReport() { FileUtils.OpenDirectory(Logger.LogFolder); }
    }

    public static partial class SystemHelper
    {
        /// <summary>Stand-in for the system proxy query: nonzero, no proxy.</summary>
        public static int GetProxySettings(out string address, out int port)
        {
            address = null; port = 0;
            return 1;
        }
    }

    public class ProxyOptions
    {
        public string m_strAddress;
        public int m_nPort;

        public ProxyOptions(string address)
        {
            if (string.IsNullOrEmpty(address)) return;
            string[] parts = address.Split(':');
            m_strAddress = parts[0];
            if (parts.Length > 1) int.TryParse(parts[1], out m_nPort);
        }

        public bool IsEmpty() { return string.IsNullOrEmpty(m_strAddress); }
    }

    public static class iTunesHelper
    {
        /// <summary>Stand-in: iTunes is not on this machine.</summary>
        public static bool IsITtunesInstalled { get { return false; } }
    }

    public static class NativeMethods
    {
        public static int IsThemeActive() { return Application.RenderWithVisualStyles ? 1 : 0; }
    }

    public static class WinComponentsUtils
    {
        /// <summary>Stand-in: the Windows disc-burning component is not here.</summary>
        public static bool CheckForImapi() { return false; }
    }

    public static class GraphicsUtils
    {
        public static Bitmap GetBitmapClip(Bitmap source, int x, int y, int width, int height)
        {
            if (source == null || width <= 0 || height <= 0) return null;
            Rectangle area = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(Point.Empty, source.Size));
            return area.IsEmpty ? null : source.Clone(area, source.PixelFormat);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
    }

    public static class WinApi
    {
        /// <summary>Stand-in for the shell's file-icon query: no icon.</summary>
        public static IntPtr SHGetFileInfo(string path, uint attributes, ref SHFILEINFO info, uint size, uint flags)
        {
            info.hIcon = IntPtr.Zero;
            return IntPtr.Zero;
        }

        public static bool DestroyIcon(IntPtr icon) { return true; }
    }

    public static class Helpers
    {
        /// <summary>The engine's licence key: this stand-in makes none.</summary>
        public static string GetPk() { return ""; }
    }

    /// <summary>Stand-in for the audio device's client: it keeps the open file and the play state; nothing sounds.</summary>
    public class AudioFilePlayer
    {
        public AudioFilePlayer(Logger log) { }
        public string FileName { get; private set; }
        public bool IsOpen { get { return FileName != null; } }
        public bool IsPlaying { get; private set; }

        public void Open(string fileName) { if (File.Exists(fileName)) FileName = fileName; }
        public void Play(bool loop) { IsPlaying = IsOpen; }
        public void Close() { FileName = null; IsPlaying = false; }
    }

    /// <summary>Stand-in for the update server's client: there is no update.</summary>
    public class UpdateChecker
    {
        public bool checkForUpdate(bool silent, bool fromMainThread)
        {
            if (!silent) MessageBox.Show("No update is available.");
            return false;
        }
    }

    /// <summary>Themes are folders under the app's Themes folder holding theme.ini (key=value); none ship.</summary>
    public class ThemeLoader
    {
        private readonly string root;
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public ThemeLoader(string root) { this.root = root; }

        public bool Loaded { get; private set; }
        public string Name { get; private set; }
        public string Folder { get { return Path.Combine(root, Name ?? ""); } }
        public bool IsBorderless { get { return Loaded && FormattingFunctions.IsTrueValue(GetProperty("Borderless")); } }

        public List<string> AvailableThemes()
        {
            return Directory.Exists(root) ? Directory.GetDirectories(root).Select(Path.GetFileName).ToList() : new List<string>();
        }

        public bool Load(string name)
        {
            string ini = Path.Combine(root, name ?? "", "theme.ini");
            if (string.IsNullOrEmpty(name) || !File.Exists(ini))
                return false;
            properties = File.ReadAllLines(ini).Where(l => l.Contains("=")).ToDictionary(l => l.Split('=')[0].Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim());
            Name = name;
            Loaded = true;
            return true;
        }

        public string GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>Keeps the designer positions and widths of a form's controls so that layout changes are made from them.</summary>
    public class LayoutAdjusterBase
    {
        protected Form form;
        protected IDictionary<string, Point> initialLocations = new Dictionary<string, Point>();
        protected IDictionary<string, int> initialDimensionsWidth = new Dictionary<string, int>();
        protected IDictionary<string, int> initialDimensionsHeight = new Dictionary<string, int>();

        public bool Initialized { get { return form != null; } }

        public virtual void Init(Form form) { this.form = form; }
        protected virtual void AdjustOnThemeChange(bool borderless) { }
        public virtual void AdjustOnDpiChange() { }

        public virtual void Adjust(bool borderless, bool themeChanged)
        {
            if (themeChanged) AdjustOnThemeChange(borderless);
            AdjustOnDpiChange();
        }
    }
}

namespace DVDVideoSoft.VideoUtils
{
    using DVDVideoSoft.Utils;

    public static class VideoFunctions
    {
        /// <summary>True when ffmpeg and ffprobe, which the converter hands on to, run here.</summary>
        public static bool CheckForAVConverter(Logger log)
        {
            return Runs("ffmpeg") && Runs("ffprobe");
        }

        static bool Runs(string tool)
        {
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo(tool, "-version") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true }))
                {
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch (Exception) { return false; }
        }
    }
}
