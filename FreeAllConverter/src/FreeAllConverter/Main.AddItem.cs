/*
 * Adds media files, or single tracks cut from them, to the conversion list, and holds the main
 * form's smaller helpers for presets, output folder, an iTunes check and disk space. AddItemToList
 * opens the file in the converter, reads duration, video size, frame rate and audio tracks into a
 * ConversionInfo, then closes the converter before reading tags. The result becomes a
 * ConversionItem kept in the new list row's Tag, and appExtender is told about the new item and
 * the new estimated output size. Reads from the converter are only valid between its Open and
 * Close calls.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Text;


using System.Windows.Forms;

using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

using DVDVideoSoft.Presets;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.AVConverter;

using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;

using DVDVideoSoft.DialogForms;

namespace FreeAllConverter
{
    public sealed partial class Main : DvsMain
    {
        public void AddItemToList(string sFileName, Track track)
        {
            // Names are matched case-insensitively against row texts, so the same path in
            // different casing counts as a duplicate and throws before anything is opened.
            foreach (ListViewItem listItem in fileList.Items)
            {
                if (string.Compare(listItem.Text, sFileName, true) == 0)
                    throw new FileAdditionException(FileAdditionException.EErrorCode.kFileAlreadyExists);

                // This check runs only while the list already holds items, and it takes totalRow
                // out before a real item is added.
                if (fileList.Items.Contains(totalRow))
                    fileList.Items.Remove(totalRow);
            }

            // The file is opened first because every converter property read below, including the
            // audio tracks, needs an open file.
            InitializeConverter().Open(sFileName);

            double duration = -1d;
            ConversionInfo info = new ConversionInfo();

            if (track != null)
            {
                info.Trim = true;
                info.StartTrimPos = track.dblStartTime;
                info.EndTrimPos = track.dblEndTime;

                // An end position of zero means the track has no end set, so it runs to the end of
                // the media. For example, a track from 30 s with end 0 in a 200 s file gets both
                // its own end and the trim end set to 200 s.
                if (info.EndTrimPos == 0d)
                {
                    track.dblEndTime = avConverter.Duration;
                    info.EndTrimPos = avConverter.Duration;
                }
            }

            // This default may be replaced further down by the value read from the file's tags.
            info.AttachPicture = VideoDefs.IsVideoFormat(sFileName);

            // Video details are read in their own try, so a file with no video track still gets
            // added without them.
            try
            {
                info.SelectedVideoTrackId = InitializeConverter().FirstVideoTrackIndex;
                info.OriginalVideoWidth = InitializeConverter().OriginalVideoWidth;
                info.OriginalVideoHeight = InitializeConverter().OriginalVideoHeight;
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("AddItemToList(): video track retrieve error (" + e + ")");
            }

            try
            {
                // A track's own nonzero length is shown in the list, while info.Duration always
                // keeps the full media length from the converter.
                if (track != null && track.dblDuration != 0)
                    duration = track.dblDuration;
                else
                    duration = avConverter.Duration;

                info.Duration = avConverter.Duration;
                info.OriginalFrameRate = avConverter.OriginalFrameRate;
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error("AddItemToList(): error in duration retrieve (" + e + ")");
            }

            string durationText;

            // -1 is left in place only when reading the duration threw. The text keeps the first
            // eight characters of the TimeSpan, so 125.5 s gives "00:02:05" with the fraction
            // dropped.
            if (duration == -1)
                durationText = "N/A";
            else
                durationText = new TimeSpan((long)(duration * TimeSpan.TicksPerSecond)).ToString().Substring(0, 8);

            if (Log.IsInfoEnabled)
            {
                StringBuilder failedFileOutputInformation = new StringBuilder();
                double fileSizeMb = new FileInfo(sFileName).Length / 1024f / 1024f;

                failedFileOutputInformation.AppendFormat("Failed to get duration for file {0} (error code = {1}), default time value to {2}",
                    sFileName, duration.ToString(), fileSizeMb);
                Log.Info(failedFileOutputInformation.ToString());
            }

            ListViewItem item;

            // Rows for a track show the track name, and item.Name keeps the source path in both
            // cases.
            if (track != null)
                item = fileList.Items.Add(track.strTrackName);
            else
                item = fileList.Items.Add(sFileName);

            item.Name = sFileName;
            item.SubItems.Add(durationText);
            GetNameFormatForm().Extension = GetPresetExtension();

            // The audio tracks must be fetched before the Close on the next line.
            TrackSet audioTracks = InitializeConverter().GetAudioTracks() as TrackSet;

            InitializeConverter().Close();

            // The first audio track is chosen by default. With no audio tracks the selection list
            // is emptied.
            if (audioTracks.Tracks.Count > 0)
                info.SelectedAudioTrackIds[0] = audioTracks.Tracks[0].InternalIndex;
            else
                info.SelectedAudioTrackIds.Clear();

            if (GetMediaTagsWriter() != null && VideoDefs.IsTaggableFormat(sFileName))
            {
                try
                {
                    TagsInfo tagsInfo = (GetMediaTagsWriter() as IMediaTagsReader).Read(sFileName);

                    if (tagsInfo != null)
                    {
                        // When the item is a track, its own title is used instead of the file's
                        // title tag, and the other tags still come from the file.
                        info.Title = track == null ? tagsInfo.Title : track.strTitle;
                        info.Track = tagsInfo.Track;
                        info.Artist = tagsInfo.Artist;
                        info.Album = tagsInfo.Album;
                        info.Year = tagsInfo.Year;
                        info.Genre = tagsInfo.Genre;
                        info.Comment = tagsInfo.Comment;
                        info.ArtworkFileName = tagsInfo.Artworks.GetUsableArtworkFile();
                        info.Artworks = tagsInfo.Artworks;
                        info.AttachPicture = tagsInfo.AttachPicture;
                    }
                }
                catch (Exception e)
                {
                    if (Log.IsErrorEnabled)
                        Log.Error("AddItemToList(): error while reading tags (" + e + ")");
                }
            }

            if (track != null)
            {
                item.Tag = new ConversionItem(sFileName, track.strTrackOutputFileName,
                    DVDVideoSoft.Utils.FileUtils.GetFilenameWithoutExtension(track.strTrackOutputFileName), info, audioTracks);
            }
            else
            {
                item.Tag = new ConversionItem(sFileName, sFileName,
                    DVDVideoSoft.Utils.FileUtils.GetFilenameWithoutExtension(sFileName), info, audioTracks);
            }

            // The new row becomes the selected index used elsewhere in the form.
            selectedIndex = item.Index;

            if (Log.IsTraceEnabled)
                Log.Trace("AddItemToList(): item added to list");

            appExtender.DoAction(Defs.ACT.AddItem, this, item.Tag, null, null);
            // The size estimate is sent after the item exists, so it includes the new file.
            appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateOutputSizeKb(), SelectedPreset, GetConversionInfos(false));
        }

        private bool CheckItunesInstalled()
        {
            // The nullable cache makes the iTunes check run at most once. It is set to false
            // first, so if the check throws, the result stays false and is not tried again.
            if (iTunesInstalledCache == null)
            {
                iTunesInstalledCache = false;

                try
                {                   
                    iTunesInstalledCache = iTunesHelper.IsITtunesInstalled;
                }
                catch
                {
                }
            }

            return (bool)iTunesInstalledCache;
        }

        private string GetPresetExtension()
        {
            // With no preset selected the extension is empty.
            Preset preset = SelectedPreset;

            if (preset != null)
                return preset.Extension;

            return "";
        }

        /// <summary>
        /// Get one item from the list, and will return null if the list is empty or it contains more than one item
        /// </summary>
        /// <returns></returns>
        private ConversionItem GetSingleSelectedItem()
        {
            // This counts the selected rows, not all rows. It returns null when no row or several
            // rows are selected.
            if (fileList.SelectedItems.Count == 1)
            {
                return (ConversionItem)fileList.SelectedItems[0].Tag;
            }
            else
            {
                return null;
            }
        }

        private void SelectPreset(Preset presetFromConversionItem)
        {
            // If the preset is not in the combo's current list, it may belong to another category.
            int index = presetCombo.IndexOf(presetFromConversionItem);

            if (index == -1)
            {
                // A preset unknown to the full preset list leaves the selection as it was.
                index = Presets.Presets.IndexOf(presetFromConversionItem);

                if (index == -1)
                    return;

                // Switching the category refills the combo, so the index is looked up again
                // afterwards.
                categoryComboBox.SelectedIndex = FindCategoryIndex(presetFromConversionItem.Category);
                index = presetCombo.IndexOf(presetFromConversionItem);
            }

            presetCombo.SelectedIndex = index;
            presetCombo.Refresh();
        }

        private void BrowseOutputFolder(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                outputFolderBox.Text = folderBrowserDialog.SelectedPath;
                outputFolderBox.Focus();
            }
        }

        private void OpenOutputFolder(object sender, EventArgs e)
        {
            string outputFolder = getOutputFolder();

            try
            {
                // CreateDirectory makes sure the folder exists before it is opened. A folder that
                // already exists is left as it is.
                Directory.CreateDirectory(outputFolder);
            }
            catch (Exception ex)
            {
                // If the folder cannot be created, the default folder replaces it in the stored
                // settings, in the text box and for this open.
                Log.Error("OpenOutputFolder(): output folder error: " + ex.ToString());
                outputFolder = defaultOutputFolder;
                GetProvider().set(Defs.PN.OutputFolder.ToString(), defaultOutputFolder);
                outputFolderBox.Text = defaultOutputFolder;
            }

            FileUtils.OpenDirectory(outputFolder);
        }

        private bool HasEnoughSpace()
        {
            List<double> durations = new List<double>();
            
            // Items with a negative duration are left out of the estimate instead of lowering the
            // total.
            foreach (var item in conversionItems)
            {
				ConversionInfo info = item.Info as ConversionInfo;
				double estimatedDuration = info.Duration;
				if (estimatedDuration >= 0)
					durations.Add(estimatedDuration);
            }
			// The estimate uses only the selected preset's audio and video bitrates and the summed
			// durations.
			ulong estimatedFileSize = (ulong)FileUtils.GetEstimatedSize(durations, SelectedPreset.AudioBitrate, SelectedPreset.VideoBitrate);

            // Only free space strictly greater than the estimate counts as enough.
            return FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder()) > estimatedFileSize;
        }
    }
}
