/*
 * Finishes a batch conversion and sets up the form's lists and buttons. When the background worker
 * ends, OnWorkerCompleted closes the converter and counts the non-null error entries. It then
 * plays a sound, passes the result to the app extender's complete and post-convert actions, and
 * shows a final progress line. Depending on provider settings, it may instead offer a shutdown or
 * close the form through CloseAfter and its timer. FillCategoryList rebuilds the category combo
 * with localized names, FillPresetList shows the presets of the chosen category, and
 * InitializeView loads button images and the input file filter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Resources;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.VideoUtils;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Presets;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using PN = DVDVideoSoft.AppFxApi.Defs.PN;
using ACT = DVDVideoSoft.AppFxApi.Defs.ACT;


namespace FreeAllConverter
{
	sealed public partial class Main : DvsMain
	{
		#region Form method

		/// <summary>
		/// Runs after the background worker stops; a cancelled run only resets the UI and hides
		/// progress, and it skips the sounds, extender actions and shutdown handling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (Log.IsTraceEnabled)
				Log.Trace(Resources2.ResourceIds.GetString(1238));

			InitializeConverter().Close();
			this.currentItemIndex = 0;
			this.progressDialog.RemoveLastProcessString();
			this.Text = getAppTitleWithVersion();
			changeProgressState(UIProgressState.NoProgress);

			if (e.Cancelled)
			{
				CreateProgressForm().HideAndClear();
				m_bShowOfferScreen = false;
				return;
			}
			// Only a run that was not cancelled leaves this flag true.
			m_bShowOfferScreen = true;

			int errorsCount = 0;

			Functions.FinishSound finishSound;

			// Null entries are skipped, so errorsCount counts only actual error records; for
			// example, entries {err, null, err} give 2.
			foreach (BasicErrorInfo err in InitializeConverter().ErrorInfos)
			{
				if (err != null)
					errorsCount++;
			}

			StringBuilder sb = new StringBuilder();

			if (errorsCount > 0)
			{
				finishSound = Functions.FinishSound.Stopped;
				sb.AppendFormat(Resources2.ResourceIds.GetString(1286), errorsCount.ToString(), Environment.NewLine);
				if (Log.IsErrorEnabled)
					Log.Error(sb.ToString());
			}
			else
			{
				finishSound = Functions.FinishSound.Success;
				sb.Append(GetSuccessLogText());
				if (Log.IsInfoEnabled)
					Log.Info(sb.ToString());
			}

			this.PlayFinishSound(finishSound);

			if (Log.IsTraceEnabled)
				Log.Trace(Resources2.ResourceIds.GetString(1378));

			this.appExtender.DoAction(ACT.OnAllItemsComplete, this, new Point(SelectedPreset.VideoWidth, SelectedPreset.VideoHeight), errorsCount, null);

			if (Log.IsTraceEnabled)
				Log.Trace(Resources2.ResourceIds.GetString(1452));

			// A null result from the extender counts as not handled; a true result suppresses the
			// shutdown prompt below.
			object ret = this.appExtender.DoAction(ACT.PostConvert, this, getOutputFolder(), errorsCount, this.conversionItems);
			bool postConvertHandled = (bool)(ret ?? false);

			GetProvider().get<bool>(PN.StartupProcessingMode.ToString(), false);

			// Exit-after-startup stays on only if it was already set and the extender did not
			// report Completed.
			bool completed = (bool)(this.appExtender.Get(PN.Completed) ?? false);
			GetProvider().set(PN.ExitAfterStartupProcessing.ToString(), GetProvider().get<bool>(PN.ExitAfterStartupProcessing.ToString(), false) && !completed);

			// Shutdown is offered only when the ShutDown setting is on and the post-convert action
			// did not handle the result; if the warning is not confirmed, control falls through to
			// the normal result display.
			if (GetProvider().get<bool>(PN.ShutDown.ToString()) && !postConvertHandled)
			{
				CreateProgressForm().HideAndClear();
				Log.Debug(Resources2.ResourceIds.GetString(1512));

				ShutDownWarningForm warningForm = new ShutDownWarningForm(this);
				if (warningForm.ShowModal() == DialogResult.OK)
				{
					Log.Debug(Resources2.ResourceIds.GetString(1570));
					// After shutdown is requested, the form closes 50 ms later through the close
					// timer.
					Functions.Shutdown(false, true);
					CloseAfter(50);
					return;
				}
			}

			// With 10 items, 3 errors gives 3 < 9 and the partial-success line, while 9 or 10
			// errors give the failure line.
			if (errorsCount == 0)
			{
				CreateProgressForm().AddProcessString(new ProcessingString(ProcessingString.StringKind.Success), false);
			}
			else if (errorsCount < this.fileList.Items.Count - 1)
			{
				CreateProgressForm().AddProcessString(GetPartialSuccessText(), FormProgress.CommonIcons.Info, CreateProgressForm().GetColor(ProgressColorKind.Current));
			}
			else
			{
				CreateProgressForm().AddProcessString(GetFailureText(), FormProgress.CommonIcons.Error, CreateProgressForm().GetColor(ProgressColorKind.Error));
			}

			CreateProgressForm().DisplayMode = ProgressDisplayMode.Completed;

			// In startup processing mode with exit-after-startup still set, the form closes at
			// once instead of staying on the completed progress view.
			if (GetProvider().get<bool>(PN.StartupProcessingMode.ToString(), false)
				&& GetProvider().get<bool>(PN.ExitAfterStartupProcessing.ToString(), false))
			{
				CreateProgressForm().HideAndClear();
				if (Log.IsTraceEnabled)
					Log.Trace(Resources2.ResourceIds.GetString(1610));
				CloseAfter(0);
			}

			if (Log.IsTraceEnabled)
				Log.Trace(Resources2.ResourceIds.GetString(1662));
		}
		
		/// <summary>
		/// Marshals itself onto the UI thread when called from elsewhere, because the timer and
		/// form fields belong to that thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CloseAfter(int milliseconds)
		{
			if (InvokeRequired)
			{
				Invoke(new VoidIntDelegate(CloseAfter), milliseconds);
				return;
			}
			// Resetting the elapsed time restarts the count, so the close timer closes the form once
			// the given milliseconds have passed.
			this.elapsedTime = 0;
			this.closeDelay = milliseconds;
			this.closeTimer.Enabled = true;
		}

		/// <summary>
		/// Keeps the current selection across the refill; with no selection yet, it falls back to
		/// the saved LastCategoryIndex, and an index of -1 or one past the list selects the default
		/// category.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FillCategoryList()
		{
			int nLastIndex = this.categoryComboBox.SelectedIndex;

			this.categoryComboBox.Items.Clear();
			foreach (string name in Presets.Categories)
			{
				// A category without a localized resource string is shown under its raw name, and
				// FindCategoryIndex applies the same lookup so it can find it again.
				string strName = (string)resourceManager.GetObject(name);
				this.categoryComboBox.Items.Add(string.IsNullOrEmpty(strName) ? name : strName);
			}

			if (nLastIndex == -1)
			{
				nLastIndex = GetProvider().Get(PN.LastCategoryIndex.ToString(), this.categoryComboBox.SelectedIndex);
			}

			if (nLastIndex < this.categoryComboBox.Items.Count && nLastIndex != -1)
			{
				this.categoryComboBox.SelectedIndex = nLastIndex;
			}
			else
			{
				this.categoryComboBox.SelectedIndex = FindCategoryIndex(Presets.DefaultCategory);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FillPresetList(int nCategoryIndex)
		{
			// An index past the category list resets to the first category, while -1 leaves the
			// preset combo unchanged.
			if (nCategoryIndex >= Presets.Categories.Count)
				nCategoryIndex = 0;
			if (nCategoryIndex == -1)
				return;

			int nPreviousIndex = this.presetCombo.SelectedIndex;

			IList<Preset> presets = Presets.Presets;
			List<Preset> presetsInCategory = new List<Preset>();
			string category = Presets.Categories[nCategoryIndex];

			foreach ( Preset preset in presets )
			{
				if (!preset.Category.Equals(category))
					continue;
				presetsInCategory.Add(preset);
			}
			this.presetCombo.SetItems(GuiLib.CreateCustomItemsList(presetsInCategory));

			// Keeps the previous preset position if it still fits the new list, else tries the
			// saved LastPresetIndex, else selects the first item; an empty list gets no selection.
			if (nPreviousIndex < this.presetCombo.Items.Count && nPreviousIndex != -1)
			{
				this.presetCombo.SelectedIndex = nPreviousIndex;
			}
			else if (this.presetCombo.Items.Count > 0)
			{
				int nLastIndex = GetProvider().Get(PN.LastPresetIndex.ToString(), 0);
				if (nLastIndex != -1 && nLastIndex < this.presetCombo.Items.Count)
				{
					this.presetCombo.SelectedIndex = nLastIndex;
				}
				else
				{
					this.presetCombo.SelectedIndex = 0;
				}
			}

			this.presetCombo.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FindCategoryIndex(string category)
		{
			// Uses the same name mapping as FillCategoryList so a raw category name finds its
			// displayed entry; IndexOf gives -1 when the entry is absent.
			string localizedName = (string)resourceManager.GetObject(category);
			if (!string.IsNullOrEmpty(localizedName))
			{
				category = localizedName;
			}
			return this.categoryComboBox.Items.IndexOf(category);
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeView()
		{
			// Any exception while loading an embedded image is caught here, so the buttons after
			// the failing one keep no image and start-up continues.
			try
			{
				this.upButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Resources2.ResourceIds.GetString(1710)));
				this.downButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Resources2.ResourceIds.GetString(1780)));
				this.editPresetsButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Resources2.ResourceIds.GetString(1854)));
				this.browseOutputButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Resources2.ResourceIds.GetString(1956)));
			}
			catch
			{
			}

			#region Prohibiting of TagEditing
			// Hides the tag button unless the tags-editing property reads as a true value.
			if (!FormattingFunctions.IsTrueValue(this.propman[DvsMain.App_TagsEditingEnabled_EN]))
			{
				this.editTagsButton.Visible = false;
			}
			#endregion

			// An empty filter from getInputFileFilter falls back to the all-video-formats filter.
			this.addFilesDialog.Filter = getInputFileFilter();
			if (string.IsNullOrEmpty(this.addFilesDialog.Filter))
			{
				this.addFilesDialog.Filter = VideoDefs.AllVideoFormatsFileDialogFilter;
			}

			this.programsMenuItem.Visible = appId == Programs.ID.Free3GPVideoConverter;
		}
	}
}
