/*
 * Event handlers for the main converter window, covering the queued-file list, the output folder
 * box and the category and preset combo boxes. List handlers go through AddItemToList and then
 * call UpdateTotalDuration once the batch is added. Category and preset handlers refill or read
 * the selected preset, notify appExtender, and push the preset's extension into the name-format
 * form. The output-folder check reads the last accepted folder from the provider and writes any
 * newly accepted folder back there. When a new folder is accepted, it also saves it to the
 * registry.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
namespace FreeAllConverter
{
	public sealed partial class Main : DvsMain
	{
		#region Private methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ExportListToFile(object sender, EventArgs e)
		{
			if (saveDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			// The count is read once after the dialog closes. Rows are only read in the loop, so
			// the count stays valid.
			int count = fileList.Items.Count;
			StringBuilder stringBuilder = new StringBuilder();
			for (int index = 0; index < count; index++)
			{
				// The total row is not a queued file, so it is left out of the exported list.
				if (fileList.Items[index] == totalRow)
				{
					continue;
				}
				// Each name is written through a resource format string, so that format alone
				// decides the separator between names.
				stringBuilder.AppendFormat(Resources2.ResourceIds.GetString(4450), fileList.Items[index].Name);
			}
			StreamWriter writer = new StreamWriter(saveDialog.FileName);
			writer.Write(stringBuilder.ToString());
			writer.Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ImportFileList(object sender, EventArgs e)
		{
			if (openDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			// Importing replaces the list rather than appending to it, so the current queue is
			// cleared before any line is read.
			ClearList(sender, e);
			StringBuilder stringBuilder = new StringBuilder();
			TextReader textReader = new StreamReader(openDialog.FileName);
			string text = textReader.ReadLine();
			while (text != null)
			{
				try
				{
					// Each line is treated as one path. A FileAdditionException only skips that
					// line. Any other exception ends the import and leaves the reader unclosed.
					AddItemToList(text);
				}
				catch (FileAdditionException ex)
				{
					stringBuilder.AppendFormat(Resources2.ResourceIds.GetString(4464), Path.GetFileName(text));
					// Duplicates get an extra note in the user message. Other addition errors are
					// also written to the error log when it is enabled.
					if (ex.ErrorCode == FileAdditionException.EErrorCode.kFileAlreadyExists)
					{
						stringBuilder.Append(Resources2.ResourceIds.GetString(4476));
					}
					else if (DvsMain.Log.IsErrorEnabled)
					{
						DvsMain.Log.Error(string.Concat(Resources2.ResourceIds.GetString(4526), ex.Message));
					}
				}
				text = textReader.ReadLine();
			}
			UpdateTotalDuration();
			textReader.Close();
			// The summary box appears only if at least one line failed. A fully successful import
			// shows nothing.
			if (stringBuilder.Length <= 0)
			{
				return;
			}
			ShowMessageWithCaption(string.Concat(MyResManager.GetResString("mbImportListHeader"), Resources2.ResourceIds.GetString(4576), stringBuilder.ToString()), MyResManager.GetResString("cNotification"));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OpenSelectedFolder(object sender, System.EventArgs e) {
			if (DvsMain.Log.IsDebugEnabled) {
				DvsMain.Log.Debug("openFceMenuIem");
			}
			// The folder can only be opened for exactly one selected row. With zero or several
			// rows selected, nothing happens.
			if (this.fileList.SelectedItems.Count == 1) {
				FileUtils.OpenContainingFolder((this.fileList.SelectedItems[0].Tag as ConversionItem).InputFilePath);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ValidateOutputFolder(object sender, EventArgs e)
		{
			// A rejected value moves the focus back to the box, so the user sees the reverted or
			// replaced text.
			if (!CheckOutputFolder())
			{
				outputFolderBox.Focus();
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CheckOutputFolder()
		{
			string savedFolder = GetProvider().get<string>(Defs.PN.OutputFolder.ToString());
			// The comparison ignores case, so retyping the saved folder in other casing returns
			// true with no checks and no writes.
			if (string.Compare(savedFolder, outputFolderBox.Text, true) == 0)
			{
				return true;
			}
			try
			{
				// The result is discarded. The call is made so that a path with characters the
				// platform rejects throws ArgumentException here, before the later checks.
				Path.IsPathRooted(outputFolderBox.Text);
			}
			catch (ArgumentException ex)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(string.Concat(Resources2.ResourceIds.GetString(4666), ex.Message, Resources2.ResourceIds.GetString(4778)));
				}
				outputFolderBox.Text = savedFolder;
				return false;
			}
			// An empty or relative path silently falls back to the saved folder, and checking goes
			// on with that folder.
			if (outputFolderBox.Text == "" || !Path.IsPathRooted(outputFolderBox.Text))
			{
				outputFolderBox.Text = savedFolder;
			}
			// Appends a resource-defined suffix when the text does not already end with one. The
			// EndsWith test and the appended text use different resource ids.
			if (!outputFolderBox.Text.EndsWith(Resources2.ResourceIds.GetString(4784)))
			{
				outputFolderBox.Text = string.Concat(outputFolderBox.Text, Resources2.ResourceIds.GetString(4790));
			}
			string alternateFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (FileUtils.CreateDirectoryWithAlternate(outputFolderBox.Text, alternateFolder))
			{
				registry.SetValueSafe(Defs.PN.OutputFolder.ToString(), outputFolderBox.Text);
				GetProvider().set(Defs.PN.OutputFolder.ToString(), outputFolderBox.Text);
				return true;
			}
			// If creating the folder fails, the user's documents folder becomes the provider value
			// and the box text, if that folder exists. The registry is not updated in this case,
			// and the method still returns false.
			if (Directory.Exists(alternateFolder))
			{
				GetProvider().set(Defs.PN.OutputFolder.ToString(), alternateFolder);
				outputFolderBox.Text = alternateFolder;
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnCategoryChanged(object sender, EventArgs e)
		{
			// The new category index selects which presets are loaded. The preset extension is
			// read only after the refill, so it matches the refreshed list.
			FillPresetList((sender as ComboBox).SelectedIndex);
			GetNameFormatForm().Extension = GetPresetExtension();
			GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), (sender as ComboBox).SelectedIndex);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnCategoryCommitted(object sender, EventArgs e)
		{
			if (DvsMain.Log.IsTraceEnabled)
			{
				DvsMain.Log.Trace(Resources2.ResourceIds.GetString(4796));
			}
			this.appExtender.DoAction(Defs.ACT.CheckButtonsState, null, null, null, null);
			// The size estimate and the conversion infos are built again on every commit, so the
			// extender always gets values for the current preset.
			this.appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateOutputSizeKb(), SelectedPreset, GetConversionInfos(false));
			GetNameFormatForm().Extension = GetPresetExtension();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPresetChanged(object sender, EventArgs e)
		{
			appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateOutputSizeKb(), SelectedPreset, GetConversionInfos(false));
			appExtender.DoAction(
				Defs.ACT.OnPresetChanged,
				this,
				SelectedPreset,
				null,
				null
			);
			appExtender.DoAction(Defs.ACT.CheckButtonsState, null, null, null, null);
			GetNameFormatForm().Extension = GetPresetExtension();
			GetProvider().set(Defs.PN.LastPresetIndex.ToString(), (sender as ComboBox).SelectedIndex);
			// The preset index has already been saved above. A null preset leaves the previous
			// description text in place.
			if (SelectedPreset == null)
			{
				return;
			}
			presetDescriptionBox.Text = string.Concat(SelectedPreset.Name, "        ", SelectedPreset.Description);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnFileDrop(object sender, DragEventArgs e)
		{
			string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
			// A drop that carries no file list gives a null array, and the loop then does nothing.
			// Each file is added on its own, so one failure is logged as a warning and the rest
			// still get added.
			for (int index = 0; fileNames != null && index < fileNames.Length; index++)
			{
				string fileName = fileNames[index];
				try
				{
					this.AddItemToList(fileName);
				}
				catch (Exception ex)
				{
					DvsMain.Log.Warning(string.Concat(Resources2.ResourceIds.GetString(4874), ex.Message));
				}
			}
			UpdateTotalDuration();
			// Scrolls the last row into view, since added files land at the end of the list.
			if (this.fileList.Items.Count > 0)
			{
				this.fileList.EnsureVisible(this.fileList.Items.Count - 1);
			}
			layoutAdjuster.ApplyColumnLayout();
			UpdateButtons();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnFileDragEnter(object sender, DragEventArgs e) {
			e.Effect = DragDropEffects.Copy;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MoveSelectedItemsUp(object sender, EventArgs e)
		{
			fileList.BeginUpdate();
			// If the first selected index is 0, the top row cannot move up, so the whole move is
			// cancelled.
			if (fileList.SelectedIndices.Count != 0 && fileList.SelectedIndices[0] < 1)
			{
				fileList.Focus();
				fileList.EndUpdate();
				return;
			}
			// Each selected row swaps with the row above it by way of clones. For example, a row
			// at index 3 ends at index 2, and the row that was at 2 moves to 3.
			foreach (int index in fileList.SelectedIndices)
			{
				ListViewItem movedItem = fileList.Items[index].Clone() as ListViewItem;
				fileList.Items[index] = fileList.Items[index - 1].Clone() as ListViewItem;
				fileList.Items[index - 1] = movedItem;
				fileList.Focus();
				fileList.Items[index].Selected = false;
				fileList.Items[index - 1].Focused = true;
				fileList.Items[index - 1].Selected = true;
				fileList.Items[index - 1].EnsureVisible();
			}
			fileList.EndUpdate();
		}
		#endregion
	}
}
