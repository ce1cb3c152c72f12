// Stand-in for the framework's media data: conversion items, tags, tracks, CUE sheets, formats and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;

namespace DVDVideoSoft.Utils
{
    public enum ArtworkType { None, FromLocalFile, Original, FromYoutube, FrameAsArtwork }

    public class Artworks
    {
        public Artworks() { Items = new Dictionary<ArtworkType, string>(); }
        public Artworks(Artworks other) { Items = new Dictionary<ArtworkType, string>(other.Items); UsableArtwork = other.UsableArtwork; }

        public IDictionary<ArtworkType, string> Items { get; private set; }
        public ArtworkType UsableArtwork { get; set; }

        public void Add(ArtworkType type, string file) { Items[type] = file; }

        public string GetUsableArtworkFile()
        {
            string file;
            return Items.TryGetValue(UsableArtwork, out file) ? file : null;
        }
    }

    public class TagsInfo
    {
        public TagsInfo() { Artworks = new Artworks(); }

        public TagsInfo(TagsInfo other)
        {
            Title = other.Title; Track = other.Track; Artist = other.Artist; Album = other.Album; Year = other.Year;
            Genre = other.Genre; Comment = other.Comment; ArtworkFileName = other.ArtworkFileName;
            AttachPicture = other.AttachPicture; Artworks = new Artworks(other.Artworks);
        }

        public string Title { get; set; }
        public int Track { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Year { get; set; }
        public string Genre { get; set; }
        public string Comment { get; set; }
        public string ArtworkFileName { get; set; }
        public bool AttachPicture { get; set; }
        public Artworks Artworks { get; set; }
    }

    /// <summary>Track ids; setting an index past the end extends the list.</summary>
    public class TrackIdList : List<int>
    {
        public int Length { get { return Count; } }

        public new int this[int index]
        {
            get { return base[index]; }
            set { while (Count <= index) Add(0); base[index] = value; }
        }
    }

    /// <summary>What the converter needs to know of one row besides its paths: the probe's results, the trim range and the tags.</summary>
    public class ConversionInfo : TagsInfo
    {
        public ConversionInfo() { SelectedAudioTrackIds = new TrackIdList(); }

        public bool Trim { get; set; }
        public double StartTrimPos { get; set; }
        public double EndTrimPos { get; set; }
        public double Duration { get; set; }
        public double OriginalFrameRate { get; set; }
        public int SelectedVideoTrackId { get; set; }
        public int OriginalVideoWidth { get; set; }
        public int OriginalVideoHeight { get; set; }
        public TrackIdList SelectedAudioTrackIds { get; private set; }
    }

    public class ConversionItem
    {
        public ConversionItem(string inputFilePath, string outFilePath, string fileName, ConversionInfo info, TrackSet trackSet)
        {
            InputFilePath = inputFilePath; OutFilePath = outFilePath; FileName = fileName; Info = info; TrackSet = trackSet;
        }

        public string InputFilePath { get; private set; }
        public string OutFilePath { get; set; }
        /// <summary>The base name that output names are made from.</summary>
        public string FileName { get; private set; }
        public ConversionInfo Info { get; set; }
        public TrackSet TrackSet { get; private set; }
    }

    public class TrackSet
    {
        public TrackSet() { Tracks = new List<BasicTrackInfo>(); }
        public IList<BasicTrackInfo> Tracks { get; private set; }

        public class BasicTrackInfo
        {
            public string Name { get; set; }
            public int InternalIndex { get; set; }
        }
    }

    /// <summary>One track of a CUE sheet; times in seconds, an end of 0 runs to the end of the file.</summary>
    public class Track
    {
        public int nNumber;
        public string mediaFileName, strTitle, strPerformer, strTrackName, strTrackOutputFileName;
        public double dblStartTime, dblEndTime, dblDuration;
        public double[] tinIndexes;
    }

    public class cueParser
    {
        public Track[] trTracks;
        public string[] WrongFiles;

        public static bool isCUEfile(string fileName)
        {
            return string.Equals(Path.GetExtension(fileName), ".cue", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads FILE, TRACK, TITLE, PERFORMER and INDEX lines; false when the sheet can't be read or holds no track.</summary>
        public bool TryParse(string cueFile, string encodingName)
        {
            string[] lines;
            try { lines = File.ReadAllLines(cueFile); }
            catch (Exception) { return false; }

            string folder = Path.GetDirectoryName(Path.GetFullPath(cueFile));
            var tracks = new List<Track>();
            var wrong = new List<string>();
            string media = null, albumPerformer = null;
            Track current = null;
            var indexes = new List<double>();
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                string word = line.Split(' ')[0].ToUpperInvariant();
                string arg = line.Length > word.Length ? line.Substring(word.Length).Trim() : "";
                if (word == "FILE")
                {
                    Match m = Regex.Match(arg, "^\"(.*)\"|^(\\S+)");
                    media = Path.Combine(folder, m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                    if (!File.Exists(media) && !wrong.Contains(media))
                        wrong.Add(media);
                }
                else if (word == "TRACK" && media != null)
                {
                    if (current != null) current.tinIndexes = indexes.ToArray();
                    indexes = new List<double>();
                    current = new Track { mediaFileName = media, strPerformer = albumPerformer };
                    int.TryParse(arg.Split(' ')[0], out current.nNumber);
                    tracks.Add(current);
                }
                else if (word == "TITLE" || word == "PERFORMER")
                {
                    string text = arg.Trim('"');
                    if (current == null) { if (word == "PERFORMER") albumPerformer = text; }
                    else if (word == "TITLE") current.strTitle = text;
                    else current.strPerformer = text;
                }
                else if (word == "INDEX" && current != null)
                {
                    string[] parts = arg.Split(' ');
                    double seconds = ParseTime(parts[parts.Length - 1]);
                    indexes.Add(seconds);
                    if (parts[0] == "01") current.dblStartTime = seconds;
                }
            }
            if (current != null) current.tinIndexes = indexes.ToArray();

            for (int i = 0; i < tracks.Count; i++)
            {
                Track t = tracks[i];
                Track next = i + 1 < tracks.Count && tracks[i + 1].mediaFileName == t.mediaFileName ? tracks[i + 1] : null;
                t.dblEndTime = next != null ? next.dblStartTime : 0;
                t.dblDuration = next != null ? t.dblEndTime - t.dblStartTime : 0;
                string title = string.IsNullOrEmpty(t.strTitle) ? "Track " + t.nNumber.ToString("00") : t.strTitle;
                t.strTrackName = string.Format("{0:00}. {1}", t.nNumber, title);
                t.strTrackOutputFileName = Path.Combine(folder, FileUtils.MakeSafeName(string.Format("{0:00} {1}", t.nNumber, title)) + Path.GetExtension(t.mediaFileName));
            }
            trTracks = tracks.ToArray();
            WrongFiles = wrong.ToArray();
            return tracks.Count > 0;
        }

        // mm:ss:ff, 75 frames a second.
        private static double ParseTime(string text)
        {
            string[] p = text.Split(':');
            return p.Length == 3 ? int.Parse(p[0]) * 60 + int.Parse(p[1]) + int.Parse(p[2]) / 75.0 : 0;
        }
    }

    public class MMOpenException : Exception
    {
        public enum EErrorCode { kCannotOpen, kFileDRMProtected }
        public MMOpenException(EErrorCode code, string message) : base(message) { ErrorCode = code; }
        public EErrorCode ErrorCode { get; private set; }
    }

    public class FileAdditionException : Exception
    {
        public enum EErrorCode { kFileAlreadyExists, kFileNotFound }
        public FileAdditionException(EErrorCode code) : base(code.ToString()) { ErrorCode = code; }
        public EErrorCode ErrorCode { get; private set; }
    }

    public class MediaConverterException : Exception
    {
        public MediaConverterException(TDVSConverterErrorCode code, string message) : base(message) { Code = (int)code; }
        public int Code { get; private set; }
    }

    public enum ConversionError { Unknown, UnsupportedCodec }

    public class ConversionException : Exception
    {
        public ConversionException(ConversionError code, string message) : base(message) { Code = code; }
        public ConversionError Code { get; private set; }
    }

    public static class FormattingFunctions
    {
        public static bool IsTrueValue(string value)
        {
            value = (value ?? "").Trim().ToLowerInvariant();
            return value == "1" || value == "true" || value == "yes";
        }

        public static bool IsFalseValue(string value)
        {
            value = (value ?? "").Trim().ToLowerInvariant();
            return value == "0" || value == "false" || value == "no";
        }

        public static string FormatTime(int seconds)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }

    public static class VideoDefs
    {
        static readonly string[] Video = { ".avi", ".mp4", ".m4v", ".mkv", ".mov", ".wmv", ".flv", ".webm", ".mpg", ".mpeg", ".3gp", ".ts", ".vob" };
        static readonly string[] Taggable = { ".mp3", ".m4a", ".mp4", ".ogg", ".flac", ".wma", ".aac" };

        public static readonly string AllVideoFormatsFileDialogFilter =
            "Media files|" + string.Join(";", Video.Concat(AudioFormat.Playable).Select(e => "*" + e)) + "|All files|*.*";

        public static bool IsVideoFormat(string fileName) { return Has(Video, fileName); }
        public static bool IsTaggableFormat(string fileName) { return Has(Taggable, fileName); }

        internal static bool Has(string[] extensions, string fileName)
        {
            return extensions.Contains((Path.GetExtension(fileName ?? "") ?? "").ToLowerInvariant());
        }
    }

    public static class AudioFormat
    {
        internal static readonly string[] Playable = { ".mp3", ".wav", ".ogg", ".flac", ".m4a", ".wma", ".aac" };

        public static string GetFormatExt(EAudioCodecType type)
        {
            switch (type)
            {
                case EAudioCodecType.DVS_AUDIO_FORMAT_AAC: return ".m4a";
                case EAudioCodecType.DVS_AUDIO_FORMAT_WAV: return ".wav";
                case EAudioCodecType.DVS_AUDIO_FORMAT_OGG: return ".ogg";
                case EAudioCodecType.DVS_AUDIO_FORMAT_FLAC: return ".flac";
                default: return ".mp3";
            }
        }

        public static bool IsPlayable(string fileName) { return VideoDefs.Has(Playable, fileName); }
    }
}
