// Stand-in for the media converter engine: it hands on to Debian's ffprobe (probing) and ffmpeg
// (converting), run as processes. There is no GPU here, so acceleration is always off.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;

namespace DVDVideoSoft.AVConverter
{
    /// <summary>What the preset editor may offer: the output containers and bitrates.</summary>
    public class ConverterCapability
    {
        public string[] Extensions = { ".mp3", ".m4a", ".ogg", ".flac", ".wav", ".mp4", ".avi", ".mkv", ".webm", ".mov", ".3gp", ".flv" };
        public int[] AudioBitrates = { 0, 64, 96, 128, 160, 192, 256, 320 };
        public int[] VideoBitrates = { 0, 500, 1000, 1500, 2000, 3000, 5000, 8000 };
    }

    public class AVConverter : IAVConverter
    {
        private readonly Logger log;
        private readonly Dictionary<int, int> properties = new Dictionary<int, int>();
        private readonly ManualResetEvent clientReady = new ManualResetEvent(false);
        private Dictionary<string, string> probe;
        private volatile bool cancelled;
        private Process running;

        public AVConverter(Logger log)
        {
            this.log = log;
            ErrorInfos = new List<BasicErrorInfo>();
        }

        public event EventHandler<EventArgs<int>> ConversionStarted;
        public event EventHandler BeforeConvert;
        public event EventHandler<RunWorkerCompletedEventArgs> Complete;
        public event EventHandler<ItemProcessedEventArgs> ItemProcessed;
        public event EventHandler<EventArgs<int>> ProceedToNextItem;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public IList<BasicErrorInfo> ErrorInfos { get; private set; }

        public void ClientIsReadyToReceiveNotifications(object sender, EventArgs e) { clientReady.Set(); }
        public void Init(string pk, bool trial) { }
        public void SetTempPath(string path) { }
        public void SetProperty(int id, int value) { properties[id] = value; }
        /// <summary>Acceleration and the GPU transcoder are always 0 here.</summary>
        public int GetProperty(int id) { return 0; }
        public object GetCapability() { return new ConverterCapability(); }

        #region Probing

        /// <summary>Probes the file with ffprobe; a file it can't read raises MMOpenException.</summary>
        public void Open(string fileName)
        {
            string output, error;
            int code = Run("ffprobe", "-v error -show_entries format=duration:stream=index,codec_type,codec_name,width,height,r_frame_rate:stream_tags=language,title -of flat "
                + Quote(fileName), null, out output, out error);
            if (code != 0)
                throw new MMOpenException(Regex.IsMatch(error, "drm|encrypt", RegexOptions.IgnoreCase)
                    ? MMOpenException.EErrorCode.kFileDRMProtected : MMOpenException.EErrorCode.kCannotOpen, error.Trim());
            probe = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(output, "^([\\w.]+)=\"?(.*?)\"?$", RegexOptions.Multiline))
                probe[m.Groups[1].Value] = m.Groups[2].Value.Trim('\r', '"');
        }

        public void Close() { probe = null; }

        private List<int> Streams(string type)
        {
            return probe.Where(p => p.Key.EndsWith(".codec_type") && p.Value == type)
                .Select(p => int.Parse(p.Key.Split('.')[2])).OrderBy(i => i).ToList();
        }

        private string Stream(int n, string field)
        {
            string value;
            return probe.TryGetValue("streams.stream." + n + "." + field, out value) ? value : null;
        }

        /// <summary>Seconds; throws when the file has no known duration.</summary>
        public double Duration
        {
            get
            {
                string text;
                double value;
                if (probe == null || !probe.TryGetValue("format.duration", out text) || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    throw new InvalidOperationException("The duration is unknown.");
                return value;
            }
        }

        public int FirstVideoTrackIndex { get { var v = Streams("video"); return v.Count > 0 ? v[0] : -1; } }
        public int OriginalVideoWidth { get { return VideoInt("width"); } }
        public int OriginalVideoHeight { get { return VideoInt("height"); } }

        private int VideoInt(string field)
        {
            int value;
            return FirstVideoTrackIndex >= 0 && int.TryParse(Stream(FirstVideoTrackIndex, field), out value) ? value : 0;
        }

        public double OriginalFrameRate
        {
            get
            {
                string[] rate = (FirstVideoTrackIndex >= 0 ? Stream(FirstVideoTrackIndex, "r_frame_rate") ?? "0/1" : "0/1").Split('/');
                double num = double.Parse(rate[0], CultureInfo.InvariantCulture), den = rate.Length > 1 ? double.Parse(rate[1], CultureInfo.InvariantCulture) : 1;
                return den == 0 ? 0 : num / den;
            }
        }

        /// <summary>A TrackSet of the audio streams; InternalIndex is the stream's place among the audio streams.</summary>
        public object GetAudioTracks()
        {
            var set = new TrackSet();
            List<int> audio = Streams("audio");
            for (int i = 0; i < audio.Count; i++)
            {
                string name = string.Join(", ", new[] { Stream(audio[i], "tags.title"), Stream(audio[i], "tags.language"), Stream(audio[i], "codec_name") }
                    .Where(s => !string.IsNullOrEmpty(s)));
                set.Tracks.Add(new TrackSet.BasicTrackInfo { Name = string.Format("{0} ({1})", i + 1, name), InternalIndex = i });
            }
            return set;
        }

        #endregion

        #region Converting

        /// <summary>Converts the items one after another on a worker; events as the caller hooks them, Complete on the caller's thread.</summary>
        public void Convert(IList<ConversionItem> items, Preset preset, bool createPlaylist)
        {
            cancelled = false;
            ErrorInfos = new List<BasicErrorInfo>();
            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => Work(items, preset, e);
            worker.RunWorkerCompleted += (s, e) => { if (Complete != null) Complete(this, e); };
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            cancelled = true;
            clientReady.Set();
            try { if (running != null && !running.HasExited) running.Kill(); }
            catch (Exception) { }
        }

        private void Work(IList<ConversionItem> items, Preset preset, DoWorkEventArgs e)
        {
            clientReady.WaitOne();
            Raise(ConversionStarted, new EventArgs<int>(items.Count));
            if (BeforeConvert != null) BeforeConvert(this, EventArgs.Empty);
            for (int i = 0; i < items.Count && !cancelled; i++)
            {
                Raise(ProceedToNextItem, new EventArgs<int>(i));
                Exception error = ConvertOne(items[i], preset, i, items.Count);
                if (cancelled)
                    break;
                BasicErrorInfo info = error == null ? null : new BasicErrorInfo(error);
                if (info != null) ErrorInfos.Add(info);
                if (ItemProcessed != null) ItemProcessed(items[i], new ItemProcessedEventArgs(i, info));
            }
            e.Cancel = cancelled;
        }

        private void Raise<T>(EventHandler<T> handler, T args) { if (handler != null) handler(this, args); }

        private void Report(double percent, bool total)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new ProgressChangedEventArgs((int)percent, new ProgressState(Math.Min(100, percent), total)));
        }

        private Exception ConvertOne(ConversionItem item, Preset preset, int index, int count)
        {
            ConversionInfo info = item.Info;
            bool video = !AudioFormat.IsPlayable("x" + preset.Extension);
            var args = new StringBuilder("-y -hide_banner -nostats -progress pipe:1 ");
            double length = info == null ? 0 : info.Duration;
            if (info != null && info.Trim && info.EndTrimPos > info.StartTrimPos)
            {
                args.AppendFormat(CultureInfo.InvariantCulture, "-ss {0} -to {1} ", info.StartTrimPos, info.EndTrimPos);
                length = info.EndTrimPos - info.StartTrimPos;
            }
            args.Append("-i ").Append(Quote(item.InputFilePath)).Append(' ');
            args.Append(video ? "-map 0:v:0? " : "-vn ");
            args.Append(info != null && info.SelectedAudioTrackIds.Length > 0 ? "-map 0:a:" + info.SelectedAudioTrackIds[0] + "? " : video ? "" : "-map 0:a? ");
            if (preset.AudioBitrate > 0) args.AppendFormat("-b:a {0}k ", preset.AudioBitrate);
            if (video && preset.VideoBitrate > 0) args.AppendFormat("-b:v {0}k ", preset.VideoBitrate);
            if (video && preset.VideoWidth > 0 && preset.VideoHeight > 0) args.AppendFormat("-s {0}x{1} ", preset.VideoWidth, preset.VideoHeight);
            args.Append(Quote(item.OutFilePath));

            Report(0, false);
            string output, error;
            int code = Run("ffmpeg", args.ToString(), line =>
            {
                Match m = Regex.Match(line, "^out_time_us=(\\d+)");
                if (m.Success && length > 0)
                {
                    double part = Math.Min(1, long.Parse(m.Groups[1].Value) / 1e6 / length);
                    Report(part * 100, false);
                    Report((index + part) * 100 / count, true);
                }
            }, out output, out error);
            if (code == 0 && !cancelled)
            {
                Report(100, false);
                Report((index + 1) * 100.0 / count, true);
                return null;
            }
            try { File.Delete(item.OutFilePath); } catch (Exception) { }
            if (log != null) log.Error("ffmpeg " + args + ": " + error);
            if (Regex.IsMatch(error, "Unknown encoder|Encoder not found|Requested output format .* not"))
                return new MediaConverterException(TDVSConverterErrorCode.DVS_CONVERTER_ERROR_CODEC_MISSING, error);
            if (Regex.IsMatch(error, "Decoder .* not found|Invalid data found|could not find codec", RegexOptions.IgnoreCase))
                return new ConversionException(ConversionError.UnsupportedCodec, error);
            return new MediaConverterException(TDVSConverterErrorCode.DVS_CONVERTER_ERROR_FAILED, error);
        }

        #endregion

        private static string Quote(string path) { return "\"" + path.Replace("\"", "\\\"") + "\""; }

        private int Run(string tool, string arguments, Action<string> onLine, out string output, out string error)
        {
            var psi = new ProcessStartInfo(tool, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, CreateNoWindow = true,
            };
            var outText = new StringBuilder();
            using (Process p = Process.Start(psi))
            {
                running = p;
                var errTask = p.StandardError.ReadToEndAsync();
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    outText.AppendLine(line);
                    if (onLine != null) onLine(line);
                }
                p.WaitForExit();
                running = null;
                error = errTask.Result;
                output = outText.ToString();
                return p.ExitCode;
            }
        }
    }
}
