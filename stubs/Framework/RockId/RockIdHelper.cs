// Stand-in for the music-recognition web service's client. No network: it answers from the tags
// already in the file, and with the not-found code (1287) when there are none.
using System.Collections.Generic;
using DVDVideoSoft.RockId_EXTERN;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.RockId_EXTERN
{
    public enum RockIdEntryIds { Artist, Track, Release, ReleaseGenre, ReleaseDate, TrackNumber, ReleaseArtworkUrl }
}

namespace DVDVideoSoft.RockIdHelper
{
    public class DictEntry
    {
        private readonly string value;
        public DictEntry(string value) { this.value = value; }
        public string GetValue() { return value; }
    }

    /// <summary>The service's answer: entries by RockIdEntryIds name; a missing one reads as null.</summary>
    public class DictHelper
    {
        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public void SetEntry(string name, string value) { entries[name] = value; }

        public DictEntry FindEntry(string name)
        {
            string value;
            return new DictEntry(entries.TryGetValue(name, out value) ? value : null);
        }
    }

    public class RockIdHelper
    {
        public const int NotFound = 1287;

        /// <summary>0 with the entries filled, or NotFound.</summary>
        public int Analyze(string fileName, DictHelper answer)
        {
            TagsInfo tags;
            try { tags = new TagAdapter.MediaTagsWriter().Read(fileName); }
            catch (System.Exception) { return NotFound; }
            if (string.IsNullOrEmpty(tags.Artist) && string.IsNullOrEmpty(tags.Title) && string.IsNullOrEmpty(tags.Album))
                return NotFound;
            answer.SetEntry(RockIdEntryIds.Artist.ToString(), tags.Artist);
            answer.SetEntry(RockIdEntryIds.Track.ToString(), tags.Title);
            answer.SetEntry(RockIdEntryIds.Release.ToString(), tags.Album);
            answer.SetEntry(RockIdEntryIds.ReleaseGenre.ToString(), tags.Genre);
            answer.SetEntry(RockIdEntryIds.ReleaseDate.ToString(), tags.Year == null ? null : tags.Year + "-01-01");
            answer.SetEntry(RockIdEntryIds.TrackNumber.ToString(), tags.Track.ToString());
            return 0;
        }
    }
}
