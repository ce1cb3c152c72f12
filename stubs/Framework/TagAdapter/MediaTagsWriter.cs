// Stand-in for the framework's tag adapter: reads and writes tags through TagLibSharp.
using System;
using System.IO;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;

namespace TagAdapter
{
    public class MediaTagsWriter : IMediaTagsWriter, IMediaTagsReader
    {
        private string folder, tempPath;

        public bool Initialized { get; private set; }

        /// <summary>folder keeps the artwork taken out of files.</summary>
        public void Init(string folder)
        {
            this.folder = folder;
            Initialized = !string.IsNullOrEmpty(folder);
        }

        public void SetTempPath(string path) { tempPath = path; }

        public TagsInfo Read(string fileName)
        {
            using (TagLib.File file = TagLib.File.Create(fileName))
            {
                TagLib.Tag tag = file.Tag;
                var info = new TagsInfo
                {
                    Title = tag.Title, Track = (int)tag.Track, Artist = tag.FirstPerformer, Album = tag.Album,
                    Year = tag.Year == 0 ? null : tag.Year.ToString(), Genre = tag.FirstGenre, Comment = tag.Comment,
                };
                if (tag.Pictures.Length > 0 && folder != null)
                {
                    Directory.CreateDirectory(folder);
                    string artwork = FileUtils.AppendIndexToFileName(Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + ".jpg"));
                    File.WriteAllBytes(artwork, tag.Pictures[0].Data.Data);
                    info.Artworks.Add(ArtworkType.Original, artwork);
                    info.Artworks.UsableArtwork = ArtworkType.Original;
                    info.AttachPicture = true;
                }
                return info;
            }
        }

        /// <summary>Writes the tags where the file's format has them; a missing file or a format without tags is left alone.</summary>
        public void Write(string fileName, TagsInfo info)
        {
            if (!File.Exists(fileName))
                return;
            TagLib.File file;
            try { file = TagLib.File.Create(fileName); }
            catch (TagLib.UnsupportedFormatException) { return; }
            using (file)
            {
                TagLib.Tag tag = file.Tag;
                tag.Title = info.Title;
                tag.Track = (uint)Math.Max(0, info.Track);
                tag.Performers = string.IsNullOrEmpty(info.Artist) ? new string[0] : new[] { info.Artist };
                tag.Album = info.Album;
                uint year;
                tag.Year = uint.TryParse(info.Year, out year) ? year : 0;
                tag.Genres = string.IsNullOrEmpty(info.Genre) ? new string[0] : new[] { info.Genre };
                tag.Comment = info.Comment;
                string artwork = info.ArtworkFileName ?? info.Artworks.GetUsableArtworkFile();
                if (info.AttachPicture && File.Exists(artwork))
                    tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(artwork) };
                file.Save();
            }
        }
    }
}
