/*
 * Handles the main form's commands for the file list and for starting a conversion.
 * StartConversion makes sure the output folder exists and builds the conversion items. It lets the
 * app extender take over the action, checks free space and logs each item. It then sets the
 * progress form's display mode and hands the items to ConvertItems. The removal and clear handlers
 * take rows out of fileList, delete temporary artwork files through DeleteTemporaryArtworks,
 * refresh layout and controls, and send a new size estimate to the extender. The selection handler
 * keeps the total row unselected and closes any open audio preview.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Defs = DVDVideoSoft.AppFxApi.Defs;
using FreeAllConverter.Properties;

namespace FreeAllConverter
{
	/// <summary>
	/// Represents Main form. 
	/// Provides the initialization of graphical interface and other functional elements.
	/// 
	/// Version 5.0
	/// </summary>
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// [Event]
		/// </summary>
		private void StartConversion(object sender, EventArgs e)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace("[FU] FreeAllConverter.Main.ConvertButtonClick(object sender, EventArgs e) BEGIN");
			}

			if (Log.IsTraceEnabled)
			{
				Log.Trace(Resources2.ResourceIds.GetString(4000));
			}

			try
			{
				// If the folder cannot be checked or created, the user is warned and no conversion
				// starts.
				if (!Directory.Exists(getOutputFolder()))
				{
					Directory.CreateDirectory(getOutputFolder());
				}
			}
			catch (Exception)
			{
				MessageBoxEx.Show(this, Resources.ERR_OUTPUT_FOLDER, Resources.FRM_WRN);
				return;
			}

			conversionItems = GetConversionItems(false);

			// A non-null true result means the extender handled the main action itself, so the
			// method logs it and returns without converting.
			var action = appExtender.DoAction(Defs.ACT.OnMainAction, this, SelectedPreset, conversionItems, null);

			if (action != null && (bool)action)
			{
				if (Log.IsInfoEnabled)
				{
					Log.Info(Resources2.ResourceIds.GetString(4062));
				}
				return;
			}

			// The items are built again after the extender call, so the list checked and converted
			// below is this second result rather than the one passed to the extender.
			conversionItems = GetConversionItems(false);

			if (!HasEnoughSpace())
			{
				MessageBoxEx.Show(this, Resources.FRM_WRN_EXP, Resources.FRM_WRN);
				return;
			}

			InitializeConverter().GetProperty(2);

			var logger = new StringBuilder();

			if (Log.IsDebugEnabled)
			{
				Log.Debug(Resources2.ResourceIds.GetString(4182));
			}

			foreach (var item in conversionItems)
			{
				// The builder is emptied on each pass so that every debug line holds only the
				// current item's output path and, where it applies, its track count.
				logger.Remove(0, logger.Length);

				logger.AppendFormat("Output file{0}", item.OutFilePath);

				var trackSet = item.TrackSet as TrackSet;

				if (trackSet != null)
				{
					// The track count is logged only when it is not exactly one, for example 0 or
					// 3.
					if (trackSet.Tracks.Count > 1 || trackSet.Tracks.Count == 0)
					{
						logger.AppendFormat("Subtitle{0}", trackSet.Tracks.Count);
					}
				}

				if (Log.IsDebugEnabled)
				{
					Log.Debug(logger.ToString());
				}
			}

			if (Log.IsTraceEnabled)
			{
				Log.Trace(Resources2.ResourceIds.GetString(4304));
			}

			appExtender.DoAction(Defs.ACT.OnCreateConversionItems, this, conversionItems, null, null);

			// When AppExtenderNeeded is true, only half the items count, using integer division: 4
			// items give 2 and Multiple mode, while 3 items give 1 and Single mode.
			var itemCount = AppExtenderNeeded() ? conversionItems.Count / 2 : conversionItems.Count;

			CreateProgressForm().DisplayMode = itemCount > 1 ? ProgressDisplayMode.Multiple : ProgressDisplayMode.Single;

			ConvertItems(conversionItems);

			CreateProgressForm().ShowProgressForm(getOutputFolder(), false);
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void OnAddFilesClick(object sender, EventArgs e)
		{
			AddFiles(null);
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void RemoveSelectedItems(object sender, EventArgs e)
		{
			var selectedCount = fileList.SelectedItems.Count;

			if (selectedCount < 1)
			{
				return;
			}

			// A selection of only the total row removes nothing.
			if (selectedCount == 1 && fileList.SelectedItems.Contains(totalRow))
			{
				return;
			}

			fileList.BeginUpdate();

			// The position of the first selected row is kept so a nearby row can be selected once
			// the deletions are done.
			var index = fileList.SelectedItems[0].Index;

			// Each pass removes SelectedItems[0], and the removal shrinks the selection, so the
			// next selected row becomes index 0; the loop runs for the count taken before any
			// removal.
			for (var curCount = 0; curCount < selectedCount; curCount++)
			{
				// When the row about to go is the file loaded in the audio player,
				// PlayPreviewAudio is called with the play menu item before the row is removed.
				if (audioPlayer.FileName == fileList.SelectedItems[0].Name)
				{
					PlayPreviewAudio(playMenuItem, new EventArgs());
				}

				DeleteTemporaryArtworks(fileList.SelectedItems[0].Tag as ConversionItem);

				fileList.SelectedItems[0].Remove();
			}

			if (fileList.Focused && fileList.FocusedItem != null)
			{
				fileList.FocusedItem.Selected = true;
				fileList.FocusedItem.EnsureVisible();
			}
			else if (fileList.Items.Count != 0)
			{
				// The saved index is clamped to the remaining rows: removing the last two of five
				// rows, starting at index 3, leaves three rows, so index becomes 2.
				if (index >= fileList.Items.Count)
				{
					index = fileList.Items.Count - 1;
				}

				fileList.Items[index].Focused = true;
				fileList.Items[index].Selected = true;
			}

			UpdateButtons();

			fileList.EndUpdate();
			fileList.Focus();

			layoutAdjuster.ApplyColumnLayout();

			UpdateControls();

			if (Log.IsTraceEnabled)
			{
				Log.Trace(Resources2.ResourceIds.GetString(4388));
			}

			// The extender is sent the new estimated output size, the selected preset and the
			// remaining conversion infos.
			appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateOutputSizeKb(), SelectedPreset, GetConversionInfos(false));
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void OnFileListSelectionChanged(object sender, EventArgs e)
		{
			// Restarting the timer delays the refresh until the selection has settled.
			selectionTimer.Stop();
			selectionTimer.Start();

			if (totalRow.Selected)
			{
				totalRow.Selected = false;

				var itemPosition = fileList.Items.IndexOf(totalRow);

				// Selection moves to the row above the total row; when it is first or absent
				// (position 0 or -1) nothing is reselected.
				if (itemPosition > 0)
				{
					fileList.Items[itemPosition - 1].Selected = true;
				}
			}

			fileList.Refresh(false);

			// Any open audio preview is closed when the selection changes, and the menu text goes
			// back to the play label.
			if (!audioPlayer.IsOpen)
			{
				return;
			}

			audioPlayer.Close();

			playMenuItem.Text = Resources.MNU_PLAY;
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void OnAudioTrackClick(object sender, EventArgs e)
		{
			var item = GetSingleSelectedItem();

			if (item == null)
			{
				return;
			}

			// The track id stays 0 when the menu item has no Tag, and it is written into the first
			// slot of SelectedAudioTrackIds.
			var trackId = 0;

			var menuItem = sender as ToolStripDropDownItem;

			if (menuItem.Tag != null)
			{
				trackId = (int)menuItem.Tag;
			}

			((ConversionInfo)item.Info).SelectedAudioTrackIds[0] = trackId;

			(sender as ToolStripMenuItem).Checked = true;
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void OpenInExternalApp(object sender, EventArgs e)
		{
			var menuItem = sender as ToolStripMenuItem;

			try
			{
				// The menu item's Tag is passed to the shell as the target to open; any failure is
				// only written to debug output.
				var psi = new ProcessStartInfo(menuItem.Tag as string);
	
				psi.UseShellExecute = true;
	
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// [Event]
		/// </summary>
		private void ClearList(object sender, EventArgs e)
		{
			// Artworks are deleted for every row first, because clearing the list drops the rows
			// and the ConversionItem in each Tag.
			foreach (ListViewItem item in fileList.Items)
			{
				DeleteTemporaryArtworks(item.Tag as ConversionItem);
			}

			fileList.Items.Clear();

			layoutAdjuster.ApplyColumnLayout();

			UpdateControls();

			appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateOutputSizeKb(), SelectedPreset, GetConversionInfos(false));
		}

		/// <summary>
		/// Does nothing unless the auto-tagging property exists and is true and the item carries a
		/// ConversionInfo. Otherwise it gathers the original, YouTube and frame artwork paths that
		/// are present, empties the artwork map, and deletes each file that exists.
		/// </summary>
		private void DeleteTemporaryArtworks(ConversionItem item)
		{
			if (!propman.ContainsKey(UI_EnableAutoTagging_PN))
			{
				return;
			}

			if (!FormattingFunctions.IsTrueValue(propman[UI_EnableAutoTagging_PN]))
			{
				return;
			}

			if (item == null)
			{
				return;
			}

			var info = item.Info as ConversionInfo;

			if (info == null)
			{
				return;
			}

			var paths = new List<string>();

			if (info.Artworks.Items.Keys.Contains(ArtworkType.Original))
			{
				paths.Add(info.Artworks.Items[ArtworkType.Original]);
			}

			if (info.Artworks.Items.Keys.Contains(ArtworkType.FromYoutube))
			{
				paths.Add(info.Artworks.Items[ArtworkType.FromYoutube]);
			}

			if (info.Artworks.Items.Keys.Contains(ArtworkType.FrameAsArtwork))
			{
				paths.Add(info.Artworks.Items[ArtworkType.FrameAsArtwork]);
			}

			// The map is cleared before the files are deleted, so the item no longer refers to
			// them even when a delete fails and its error is swallowed.
			info.Artworks.Items.Clear();

			foreach (var path in paths)
			{
				if (File.Exists(path))
				{
					try
					{
						File.Delete(path);
					}
					catch
					{
					}
				}
			}
		}
	}
}
