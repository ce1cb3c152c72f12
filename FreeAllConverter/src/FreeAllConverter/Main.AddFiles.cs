/*
 * Main form logic for the file list, categories, window theme and preset loading. AddFiles takes
 * paths from the caller or an open dialog, expands CUE sheets into tracks, gathers per-file errors
 * into one message, and then tells appExtender about the last conversion item. UpdateTotalDuration
 * keeps a summary row last in fileList, and UpdateButtons expects that layout. LoadPresets keeps a
 * per-user copy of the presets file, fills it from the defaults when missing, and allows one
 * recovery retry if it is corrupted.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Presets;
using DVDVideoSoft.DialogForms;

namespace FreeAllConverter
{
	public sealed partial class Main: DvsMain
	{
		private void InitializeCategories()
		{
			// isClassicTheme is true when IsThemeActive returns 0.
			isClassicTheme = DVDVideoSoft.Utils.NativeMethods.IsThemeActive() == 0;

			// The handler is detached while the items are rebuilt, so Clear and Add do not fire
			// OnCategoryChanged against a half-filled list.
			categoryComboBox.SelectedIndexChanged -= new EventHandler(OnCategoryChanged);
			categoryComboBox.Items.Clear();

			foreach (string category in Presets.Categories)
			{
				string localizedName = resourceManager.GetString(category);
				// When a category has no localized string, its raw name is shown instead.
				categoryComboBox.Items.Add(string.IsNullOrEmpty(localizedName) ? category : localizedName);
			}

			categoryComboBox.SelectedIndexChanged += new EventHandler(OnCategoryChanged);

			FillCategoryList();
		}

		void ApplyWindowTheme(bool borderless)
		{
			if (borderless)
			{
				layoutAdjuster.Adjust(themeLoader.IsBorderless, borderless);
			}

			string showLabels = null;

			if (themeLoader.Loaded)
			{
				showLabels = themeLoader.GetProperty(Resources2.ResourceIds.GetString(2042));
			}

			// The lines stay visible unless a theme is loaded and its property holds a value that
			// IsFalseValue treats as false; a missing or empty property keeps them shown.
			topLine.Visible = string.IsNullOrEmpty(showLabels) || !FormattingFunctions.IsFalseValue(showLabels);
			bottomLine.Visible = topLine.Visible;

			if (borderless)
			{
				// Column layout is only reapplied for the borderless layout set up above.
				layoutAdjuster.ApplyColumnLayout();
			}
		}

        #region Preset management
		override protected bool LoadPresets()
        {
            base.LoadPresets();

            Presets = new PresetCollection();

            string presetsDefFileName = GetProfileXmlFileName();
            string presetsDefFileNameFull = Path.Combine(propman[Defs.PN.AppPath.ToString()], presetsDefFileName);
            // The editable presets file lives in appRoamingPath, and the copy under the
            // application path only seeds it.
            string presetsFileFullName = Path.Combine(appRoamingPath, presetsDefFileName);

            try
            {
                if (!File.Exists(presetsFileFullName))
                {
                    // The default file is copied only when the user copy is missing, so an
                    // existing user file is never overwritten here.
                    File.Copy(presetsDefFileNameFull, presetsFileFullName);
                }
            }
            catch
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Failed copying backup presets from " + presetsDefFileNameFull + " to " + presetsFileFullName
                        + Resources2.ResourceIds.GetString(2148));
                }

                // If the user copy cannot be created, loading is not attempted at all.
                return false;
            }

            try
            {
                Presets.Load(presetsFileFullName);

                // On the first run after installation, custom presets from the backup file are
                // merged into the freshly copied set.
                if (m_bRunningFirstTimeAfterInstallation)
                {
                    string BackupPath = Path.Combine(FileUtils.GetDvsPath(
                         FileUtils.DvsFolderType.AppData
                        , Resources2.ResourceIds.GetString(2154)), "converter");

                    string CustomPath;

                    IList<Preset> backupPresets = PresetHelpers.LoadCustomPresetsFromBackup(
                        Path.Combine(BackupPath, presetsDefFileName),
                        out CustomPath);

                    foreach (var p in backupPresets)
                    {
                        Presets.Presets.Add(p);

                        // A backup preset may bring a category the defaults lack, so its category
                        // is added to keep Categories in step with Presets.
                        if (!Presets.Categories.Contains(p.Category))
                        {
                            Presets.Categories.Add(p.Category);
                        }
                    }

                    if (backupPresets.Count > 0)
                    {
                        // The file is only rewritten when the backup actually contributed presets.
                        Presets.Save();
                    }
                }
            }
            catch (Exception)
            {
                if (!presetsReloadTried)
                {
                    presetsReloadTried = true;

                    string corruptedFile = Path.GetDirectoryName(presetsFileFullName)
                        + Resources2.ResourceIds.GetString(2188)
                        + Path.GetFileNameWithoutExtension(presetsFileFullName)
                        + Resources2.ResourceIds.GetString(2194)
                        + Path.GetExtension(presetsFileFullName);

                    corruptedFile = FileUtils.AppendIndexToFileName(corruptedFile);

                    // The damaged file is moved aside before retrying, so the recursive call finds
                    // no presets file and copies the default one in again. presetsReloadTried allows
                    // only one such retry; a second failure returns false.
                    File.Move(presetsFileFullName, corruptedFile);

                    return LoadPresets();
                }

                return false;
            }

            return true;
		}
		#endregion

		private void UpdateButtons()
		{
			removeButton.Enabled = fileList.SelectedIndices.Count > 0;

			// With DummyExtender, convertButton follows removeButton. Otherwise the extender
			// decides the button states.
			if (appExtender is DummyExtender)
			{
				convertButton.Enabled = removeButton.Enabled;
			}
			else
			{
				if (Log.IsTraceEnabled)
				{
					Log.Trace("Button states changed.");
				}

				appExtender.DoAction(Defs.ACT.CheckButtonsState, this, SelectedPreset, null, null);
			}

			editTagsButton.Enabled = fileList.Items.Count > 0;

			// These two assignments are replaced by the checks below.
			downButton.Enabled = fileList.Items.Count > 1 && fileList.SelectedItems.Count == 1;
			upButton.Enabled = downButton.Enabled;

			downButton.Enabled = fileList.SelectedIndices.Count != 0 && fileList.Items.Count > 1;

			foreach (int index in fileList.SelectedIndices)
			{
				// When the total row is last, Count - 2 is the last file. For example, with three
				// files plus the total row, Count is 4, so selecting index 2 disables Down.
				if (index == fileList.Items.Count - 2)
				{
					downButton.Enabled = false;
				}
			}

			upButton.Enabled = fileList.SelectedIndices.Count != 0 && fileList.Items.Count > 1;

			foreach (int index in fileList.SelectedIndices)
			{
				// Up is disabled when any selected item is already at the top.
				if (index == 0)
				{
					upButton.Enabled = false;
				}
			}
		}

		private void AddFiles(IList<string> fileNames)
		{
			StringBuilder errors = new StringBuilder();
			string fileName;
			DialogResult result;

			// A null list means the user picks files in the dialog. An empty list is treated as a
			// cancel, and only the final refresh runs.
			if (fileNames == null)
			{
				result = addFilesDialog.ShowDialog();
				fileNames = addFilesDialog.FileNames;
			}
			else
			{
				result = fileNames.Count > 0 ? DialogResult.OK : DialogResult.Cancel;
			}

			if (result == DialogResult.OK)
			{
				this.UseWaitCursor = true;
				this.Refresh();
				Cursor.Current = Cursors.WaitCursor;

				// The list is hidden while more than ten items are present or being added, and it
				// is shown again after the loop.
				if (fileNames.Count > 10 || fileNames.Count + fileList.Items.Count > 10)
				{
					fileList.Visible = false;
				}

				for (int i = 0; i < fileNames.Count; i++)
				{
					fileName = fileNames[i];

					try
					{
						if (cueParser.isCUEfile(fileName))
						{
							cueParser parser = new cueParser();

							// Files the sheet refers to but that cannot be found are reported in a
							// dialog. Only tracks with at least one index are added, each under
							// its own media file name.
							if (parser.TryParse(fileName, ""))
							{
								if (parser.WrongFiles != null && parser.WrongFiles.Length != 0)
								{
									using (ListMessageForm form = new ListMessageForm(CommonData.FilesNotFound, CommonData.FilesNotFound, parser.WrongFiles) { Icon = this.Icon })
										form.ShowDialog();
								}

								foreach (Track track in parser.trTracks)
								{
									if (track.tinIndexes != null && track.tinIndexes.Length != 0)
									{
										AddItemToList(track.mediaFileName, track);
									}
								}
							}
						}
						else
						{
							AddItemToList(fileName);
						}
					}
					catch (MMOpenException ex)
					{
						// Each failure appends a line to errors and the loop moves on to the next
						// file, so one bad file does not stop the rest.
						errors.AppendFormat(Resources2.ResourceIds.GetString(2298), Path.GetFileName(fileName));

						if (ex.ErrorCode == MMOpenException.EErrorCode.kFileDRMProtected)
						{
							Log.Error(Resources2.ResourceIds.GetString(2310) + fileName);
							errors.Append(Resources2.ResourceIds.GetString(2360) + CommonData.FileIsDRMProtected + Resources2.ResourceIds.GetString(2368));
						}
						else
						{
							Log.Error(Resources2.ResourceIds.GetString(2374) + fileName);
						}
					}
					catch (FileAdditionException ex)
					{
						errors.AppendFormat(Resources2.ResourceIds.GetString(2452), Path.GetFileName(fileName));

						// A duplicate file is reported to the user but not logged. Other addition
						// failures are only logged when error logging is on.
						if (ex.ErrorCode == FileAdditionException.EErrorCode.kFileAlreadyExists)
						{
							errors.Append(Resources2.ResourceIds.GetString(2464));
						}
						else if (Log.IsErrorEnabled)
						{
							Log.Error(Resources2.ResourceIds.GetString(2512) + ex.Message);
						}
					}
					catch (Exception ex)
					{
						errors.AppendFormat(Resources2.ResourceIds.GetString(2562), Path.GetFileName(fileName));

						if (Log.IsErrorEnabled)
						{
							Log.Error(Resources2.ResourceIds.GetString(2574) + fileName + Resources2.ResourceIds.GetString(2608) + ex.Message);
						}
					}
				}
			}

			// This runs even after a cancel, so the list is never left hidden.
			fileList.Visible = true;

			if (fileList.Items.Count > 0)
			{
				// The last item is selected, focused and scrolled into view. UpdateTotalDuration
				// runs afterwards, so this is the last added file, not the total row.
				int lastIndex = fileList.Items.Count - 1;

				fileList.SelectedItems.Clear();
				fileList.Items[lastIndex].Selected = true;
				fileList.Select();
				fileList.Items[lastIndex].Focused = true;
				fileList.EnsureVisible(lastIndex);

				layoutAdjuster.ApplyColumnLayout();
			}

			Cursor.Current = Cursors.Default;
			this.UseWaitCursor = false;

			if (errors.Length > 0)
			{
				MessageBox.Show(this, CommonData.FilesNotOpened + Resources2.ResourceIds.GetString(2618) + errors.ToString(),
					Resources2.ResourceIds.GetString(2626), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}

			if (Log.IsTraceEnabled)
			{
				Log.Trace(Resources2.ResourceIds.GetString(2644));
			}

			// The extender is given the last conversion item, as in RefreshItems.
			conversionItems = GetConversionItems(false);
			if (conversionItems.Count > 0)
				appExtender.DoAction(Defs.ACT.ItemsChanged, this,
                conversionItems[conversionItems.Count - 1], null, null);

			UpdateTotalDuration();
		}

		private void UpdateTotalDuration()
		{
			// The total row is removed first so it is not counted below and Count reflects files
			// only.
			if (fileList.Items.Contains(totalRow))
			{
				fileList.Items.Remove(totalRow);
			}

			// With fewer than two files, no total row is shown.
			if (fileList.Items.Count < 2)
			{
				return;
			}

			double totalDuration = 0d;

			foreach (ConversionInfo info in GetConversionInfos(false))
			{
				double trimmedDuration = info.EndTrimPos - info.StartTrimPos;
				// A positive trim span counts instead of the full length. For example, trimming
				// from 10 to 70 counts 60, while an untrimmed item with both positions at 0 counts
				// its Duration.
				totalDuration += trimmedDuration > 0d ? trimmedDuration : info.Duration;
			}

			totalRow.SubItems[1].Text = string.Format(Resources2.ResourceIds.GetString(2706),
				FormattingFunctions.FormatTime((int)totalDuration));

			fileList.Items.Add(totalRow);
			totalRow.EnsureVisible();
		}

		/// <summary>
		/// Redraws the total row and brings the buttons in line with the list.
		/// </summary>
		private void UpdateControls()
		{
			UpdateTotalDuration();
			RefreshItems();
		}

		private void RefreshItems()
		{
			// selectedIndex stays -1 unless exactly one item is selected.
			selectedIndex = -1;

			if (fileList.Items.Count > 0 && fileList.SelectedItems.Count == 1)
			{
				selectedIndex = fileList.SelectedItems[0].Index;
			}

			conversionItems = GetConversionItems(false);

			if (conversionItems.Count > 0)
			{
				appExtender.DoAction(Defs.ACT.ItemsChanged, this,
					conversionItems[conversionItems.Count - 1], null, null);
			}

			UpdateButtons();
		}
	}
}
