/*
 * Fills a tag set from a recognition answer, downloads cover art next to the output and refreshes
 * the advanced tags form. ApplyRockIdTags calls GetArtworkFileName to choose the artwork path
 * before downloading. Dispose releases the form's components.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.RockId_EXTERN;
using DVDVideoSoft.RockIdHelper;
using DVDVideoSoft.Utils;


namespace FreeAllConverter
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Each value overwrites its tag only when the answer holds it, so tags the answer lacks
		/// keep their earlier values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyRockIdTags(String filePath, DictHelper answerDict, TagsInfo tagsInfo)
		{
			// A null answer returns before anything changes, and the tags form is not refreshed
			// either.
			if (answerDict == null)
				return;

			String artist = answerDict.FindEntry(RockIdEntryIds.Artist.ToString()).GetValue();
			if (!String.IsNullOrEmpty(artist))
				tagsInfo.Artist = artist;

			String title = answerDict.FindEntry(RockIdEntryIds.Track.ToString()).GetValue();
			if (!String.IsNullOrEmpty(title))
				tagsInfo.Title = title;

			String albumName = answerDict.FindEntry(RockIdEntryIds.Release.ToString()).GetValue();
			if (!String.IsNullOrEmpty(albumName))
				tagsInfo.Album = albumName;

			String genreName = answerDict.FindEntry(RockIdEntryIds.ReleaseGenre.ToString()).GetValue();
			if (!String.IsNullOrEmpty(genreName))
				tagsInfo.Genre = genreName;

			String releaseDateStr = answerDict.FindEntry(RockIdEntryIds.ReleaseDate.ToString()).GetValue();
			if (!String.IsNullOrEmpty(releaseDateStr))
			{
				// Only the year of the parsed release date is kept.
				DateTime releaseDate = ParseDateTime(releaseDateStr);
				tagsInfo.Year = releaseDate.Year.ToString();
			}

			int trackNumber;
			// A failed parse, zero or a negative number leaves Track unchanged, so "abc" or "0"
			// keep the old value and "7" sets 7.
			if (int.TryParse(answerDict.FindEntry(RockIdEntryIds.TrackNumber.ToString()).GetValue(), out trackNumber) && trackNumber > 0)
				tagsInfo.Track = trackNumber;

			String artworkUrl = answerDict.FindEntry(RockIdEntryIds.ReleaseArtworkUrl.ToString()).GetValue();
			if (!String.IsNullOrEmpty(artworkUrl))
			{
				// The name is set before the download because DownloadFile writes to that path.
				tagsInfo.ArtworkFileName = GetArtworkFileName();
				// A successful download is still checked on disk; after a failed download, or if no
				// file is there, the name is cleared so no artwork entry points at a missing file.
				if (DownloadFile(artworkUrl, tagsInfo.ArtworkFileName, GetProxyOptions())
					&& File.Exists(tagsInfo.ArtworkFileName))
				{
					tagsInfo.Artworks.Add(ArtworkType.Original, tagsInfo.ArtworkFileName);
					tagsInfo.Artworks.UsableArtwork = ArtworkType.Original;
				}
				else
				{
					tagsInfo.ArtworkFileName = "";
				}
			}

			// This runs for every non-null answer, even one that set no tag.
			var tagsForm = GetTagsFormAdvanced();
			if (tagsForm != null)
				tagsForm.Update(tagsInfo);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetArtworkFileName()
		{
			// Folder choice falls back in order: the configured output folder, created if missing;
			// My Video if creating it throws; the roaming path if the folder is still empty or
			// absent.
			String defaultPath = GetProvider().getString(Defs.PN.OutputFolder.ToString());
			try
			{
				if (!Directory.Exists(defaultPath))
					Directory.CreateDirectory(defaultPath);
			}
			catch
			{
				defaultPath = FileUtils.GetMyVideoFolderPath();
			}

			if (String.IsNullOrEmpty(defaultPath) || !Directory.Exists(defaultPath))
				defaultPath = appRoamingPath;

			// The folder fills a resource format string, and the result passes through
			// AppendIndexToFileName.
			return FileUtils.AppendIndexToFileName(String.Format(Resources2.ResourceIds.GetString(5484), defaultPath));
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit dispose, and the base class is always
			// called.
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
	}
}
