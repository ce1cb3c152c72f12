/*
 * Handles events from a converter that runs off the UI thread; each handler that touches the UI
 * first re-invokes itself on the UI thread. OnCurrentItemStarted stores currentItemIndex, and
 * OnProgressChanged reads it to scale progress: when AppExtenderNeeded() is true, even and odd
 * indexes share one file's bar, each filling one half. OnCurrentItemStarted adds a file line and
 * an in-progress line to progressDialog; OnItemProcessed writes tags, clears temporary artwork,
 * notifies appExtender, and on error swaps those two lines for an error line. The form getters
 * create their dialogs once and cache them in fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using ItemProcessedEventArgs = DVDVideoSoft.AppFxApi.ItemProcessedEventArgs;

namespace FreeAllConverter
{
    public sealed partial class Main : DVDVideoSoft.AppFx.DvsMain
    {
        #region Private

        private bool NoItemsTaggable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns true when the list is empty or when no output path has a taggable
                // format. The total row has no Tag and is skipped.
                bool anyTaggable = false;
                foreach (ListViewItem item in fileList.Items)
                    if (item.Tag != null)
                        anyTaggable |= VideoDefs.IsTaggableFormat((item.Tag as ConversionItem).OutFilePath);
                return !anyTaggable;
            }
        }

        /// <summary>
        /// Creates the dialog on first call and returns the cached one after that, so
        /// EditSelectedTags is subscribed once and the form is added to locMgr once. First creation
        /// also replaces propsProvider with one that reads appRegKey, as GetTagsForm does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TagsFormAdvanced GetTagsFormAdvanced()
        {
            if (tagsFormAdvanced == null)
            {
                tagsFormAdvanced = new TagsFormAdvanced();
                tagsFormAdvanced.Icon = Icon;
                tagsFormAdvanced.AutoTagsClicked += EditSelectedTags;
                locMgr.Add(tagsFormAdvanced);
                propsProvider = new PropsProvider( new RegistryPropsReader(appRegKey));
            }

            return tagsFormAdvanced;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TagsForm GetTagsForm()
        {
            if (tagsForm == null)
            {
                tagsForm = new TagsForm();
                tagsForm.Icon = Icon;
                locMgr.Add(tagsForm);
                propsProvider = new PropsProvider( new RegistryPropsReader(appRegKey));
            }

            return tagsForm;
        }

        /// <summary>
        /// Cached like the other form getters, but creating this form leaves propsProvider
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NameFormatForm GetNameFormatForm()
        {
            if (nameFormatForm == null)
            {
                nameFormatForm = new NameFormatForm(@"DLG_REMOVE_TAGS|Remove tags and move files deleted from the list,if you do not pay on purchase", appRegKey, false);
                nameFormatForm.Icon = Icon;
                locMgr.Add(nameFormatForm);
            }

            return nameFormatForm;
        }

        /// <summary>
        /// Null when the combo has no selection; the as-cast on Object also gives null when the
        /// selected row does not hold a Preset.
        /// </summary>
        private Preset SelectedPreset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return presetCombo.SelectedItem==null ? null : (presetCombo.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset;
            }
        }

        /// <summary>
        /// Returns 0 when no preset is selected. Otherwise it collects every conversion's duration,
        /// passes them with the preset's audio and video bitrates to FileUtils.GetEstimatedSize,
        /// and divides that result by 1024.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float EstimateOutputSizeKb()
        {
            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Trace("Conversion list is empty");
            if (SelectedPreset == null)
                return 0;
            IList<double> durations = new List<double>();
            foreach (ConversionInfo x in GetConversionInfos(false))
                durations.Add(x.Duration);
            return (float) (FileUtils.GetEstimatedSize(durations, SelectedPreset.AudioBitrate, SelectedPreset.VideoBitrate) /
                            1024d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke((EventHandler<ProgressChangedEventArgs>) OnProgressChanged, sender, e);
                return;
            }

            var state = e.UserState as ProgressState;
            // Number of file rows in the list, which decides below whether displayProgress is
            // called.
            int index;

            // The trailing total row is not a file, so it is left out of the count of items being
            // converted.
            if (fileList.Items.Contains(totalRow))
                index = fileList.Items.Count - 1;
            else
                index = fileList.Items.Count;

            int slotParity;

            // slotParity is 0 for an even currentItemIndex and 1 for an odd one.
            Math.DivRem(currentItemIndex, 2, out slotParity);

            double realProgress = state.Value;
            // With the extender, each index covers half of a file's progress. Example: index 3 at
            // 40 gives 50 + 20 = 70; index 2 at 40 gives 20. Total progress is not rescaled.
            if (!state.IsTotal && AppExtenderNeeded())
            {
                if (slotParity == 0)
                    realProgress = state.Value / 2.0;
                else
                    realProgress = 50 + state.Value / 2.0;
            }

            // displayProgress runs for total updates, or for item updates when the list holds
            // exactly one file. Paired slots map to one file number; indexes 2 and 3 both become
            // 1.
            if (state.IsTotal || index == 1)
            {
                displayProgress((float) realProgress, (AppExtenderNeeded() ? currentItemIndex / 2 : currentItemIndex), index);
            }

            // The cast to int truncates, so 70.6 is shown as 70.
            if (state.IsTotal)
                progressDialog.SetTotalProgress((int) realProgress);
            else
                progressDialog.SetProgress((int) realProgress);
        }

        /// <summary>
        /// Not marshalled to the UI thread; it passes this form to the extender's BeforeConvert
        /// action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBeforeConvert(object sender, EventArgs e)
        {
            appExtender.DoAction(Defs.ACT.BeforeConvert, this, null, null, null);
        }

        /// <summary>
        /// Reads converter property 3 as a GPU transcoder kind and passes it to the progress form.
        /// kGpu_None is sent as 0, and any other kind as its enum value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConversionStarted(object sender, EventArgs<int> e)
        {
            if (InvokeRequired)
            {
                Invoke((EventHandler<EventArgs<int>>) OnConversionStarted, sender, e);
                return;
            }

            DVDVideoSoft.VideoFileToIPOD_EXTERN.EGpuTranscoder value = (DVDVideoSoft.VideoFileToIPOD_EXTERN.EGpuTranscoder)InitializeConverter().GetProperty(3);
            DvsMain.Log.Debug("OnConvertError :" + value);
            bool flag = value != DVDVideoSoft.VideoFileToIPOD_EXTERN.EGpuTranscoder.kGpu_None;
            CreateProgressForm().SetProperty(FormProgress.PropId.AccelerationPropId, flag ? (int) value : 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnItemProcessed(object sender, ItemProcessedEventArgs a)
        {
            if (InvokeRequired)
            {
                Invoke((EventHandler<ItemProcessedEventArgs>) OnItemProcessed, sender, a);
                return;
            }

            // The sender is expected to be the ConversionItem that finished; its Info supplies the
            // tag data.
            ConversionItem ci = sender as ConversionItem;
            ConversionInfo inf = ci.Info as ConversionInfo;

            // Tags are written before the artwork name is cleared below, so the writer can still
            // use the artwork file.
            if (GetMediaTagsWriter() != null)
            {
                mediaTagsWriter.SetTempPath(getOutputFolder());
                mediaTagsWriter.Write(ci.OutFilePath, inf);
            }

            // Artwork that did not come from a local file has its attributes reset. Any failure is
            // ignored, and the name is cleared anyway so it is not reused.
            if (!string.IsNullOrEmpty(inf.ArtworkFileName) && inf.Artworks.UsableArtwork != ArtworkType.FromLocalFile)
            {
                try
                {
                    FileUtils.SetFileNormalMode(inf.ArtworkFileName);
                }
                catch
                {
                }
                inf.ArtworkFileName = null;
            }

            if (DvsMain.Log.IsTraceEnabled)
                DvsMain.Log.Trace("Tags written");

            // The last argument is true when the item reported an error.
            appExtender.DoAction(Defs.ACT.OnItemComplete, null, conversionItems[a.Index], a.State is BasicErrorInfo,
                null);

            var ei = a.State as BasicErrorInfo;
            if (ei != null)
            {
                // Removes the file line and in-progress line that OnCurrentItemStarted added, so
                // the file can be shown again in the error colour.
                progressDialog.RemoveLastProcessString();
                progressDialog.RemoveLastProcessString();

                // Known failures get a reason suffix, for example "C:\clip.avi (message)". Other
                // errors show only the path.
                var fileName = new StringBuilder(conversionItems[a.Index].InputFilePath);
                MediaConverterException convErr = ei.Exc as MediaConverterException;

                if (convErr != null)
                {
                    var er = (DVDVideoSoft.VideoFileToIPOD_EXTERN.TDVSConverterErrorCode) convErr.Code;

                    if (er == DVDVideoSoft.VideoFileToIPOD_EXTERN.TDVSConverterErrorCode.DVS_CONVERTER_ERROR_INVALID_PRESET)
                        fileName.AppendFormat(" ({0})", MessageStrings.MsgInvalidPreset);
                    else if (er == DVDVideoSoft.VideoFileToIPOD_EXTERN.TDVSConverterErrorCode.DVS_CONVERTER_ERROR_CODEC_MISSING)
                        fileName.AppendFormat(" ({0})", MessageStrings.MsgCodecMissing);
                }
                else
                {
                    ConversionException ex = ei.Exc as ConversionException;
                    if (ex != null && ex.Code == ConversionError.UnsupportedCodec)
                        fileName.AppendFormat(" ({0})", MessageStrings.MsgUnsupportedCodec);
                }

                // The in-progress line is added again so the next start or error handler has a
                // trailing line to remove.
                progressDialog.AddProcessString(new ProcessingString(fileName.ToString(), progressDialog.GetColor(ProgressColorKind.Error)), false);
                progressDialog.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress), false);
            }

            if (DvsMain.Log.IsTraceEnabled)
                DvsMain.Log.Trace("Item processed");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCurrentItemStarted(object sender, EventArgs<int> e)
        {
            if (InvokeRequired)
            {
                Invoke((EventHandler<EventArgs<int>>) OnCurrentItemStarted, sender, e);
                return;
            }

            // Set before the parity check, so OnProgressChanged also sees odd indexes.
            currentItemIndex = e.Value;

            int slotParity;
            Math.DivRem(e.Value, 2, out slotParity);
            // With the extender, only even indexes add progress lines; the odd pass reuses the
            // lines of the preceding even one.
            if (AppExtenderNeeded() && slotParity != 0)
                return;

            // Drops the trailing in-progress placeholder and resets the bar for the new file.
            progressDialog.RemoveLastProcessString();
            progressDialog.SetProgress(1);

            var item = conversionItems[e.Value];

            string inPath = Path.GetFileNameWithoutExtension(item.InputFilePath);
            // If the output path contains the input file's name stem, the full input path is
            // shown; otherwise only the output file name is shown. Example: C:\v\clip.avi to
            // D:\o\clip.mp4 shows C:\v\clip.avi.
            string outPath = item.OutFilePath.Contains(inPath) ? conversionItems[e.Value].InputFilePath : Path.GetFileName(item.OutFilePath);

            Icon icon = null;

            // An icon is only looked up when outPath is not an existing file, so an existing input
            // path shown in full gets a text-only line.
            if (!File.Exists(outPath))
            {
                const uint SHGFI_ICON = 0x100;
                const uint SHGFI_SMALLICON = 0x1;

                SHFILEINFO shfi = default(SHFILEINFO);

                // Store the icon in a SHFILEINFO structure
                WinApi.SHGetFileInfo(conversionItems[e.Value].InputFilePath, 0, ref shfi, (uint) Marshal.SizeOf(shfi),
                    SHGFI_ICON | SHGFI_SMALLICON);

                try
                {
                    // The clone keeps a managed copy alive after DestroyIcon frees the shell
                    // handle. On any exception icon stays null and a plain line is added.
                    icon = (Icon) System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();

                    // Release to the resource
                    WinApi.DestroyIcon(shfi.hIcon);
                }
                catch (Exception)
                {
                }
            }

            if (icon == null)
            {
                progressDialog.AddProcessString(new ProcessingString(outPath,
                    progressDialog.GetColor(ProgressColorKind.Current)), true);
            }
            else
            {
                progressDialog.AddProcessString(new ProcessingString(outPath, icon,
                    MessageStrings.MsgConverting,
                    progressDialog.GetColor(ProgressColorKind.Current)), true);
            }

            // This trailing placeholder is what the next start or error handler removes.
            progressDialog.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress),
                false);
        }

        #endregion
    }
}
