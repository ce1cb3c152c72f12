/*
 * Holds the main form's localization, theming and conversion logic. String lookups go through a
 * resource manager. A culture change re-applies the culture to the form and its relocatable
 * controls and refills the category and preset combos. Conversion builds one ConversionItem per
 * tagged list row: ResolveOutputPath picks the folder, GetUniqueOutputItem forces the preset
 * extension and makes the name unique on disk and within the batch, and ConvertItems hands the
 * list to the converter with the selected preset. Culture, theme, cancellation and final-culture
 * events are reported to appExtender.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Collections.Generic;

using DVDVideoSoft;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;

using DVDVideoSoft.Presets;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

using DVDVideoSoft.AVConverter;

using DvsCommon = DVDVideoSoft.Resources.CommonData;

namespace FreeAllConverter
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Property key passed to avConverter.SetProperty by UpdateAccelerateEncoding, with a value
		/// of 1 or 0.
		/// </summary>
		private const int AccelerationProperty = 1;

		#region Localization methods

		/// <summary>
		/// Builds a new ResourceManager on every call over the localized-strings base name in the
		/// assembly that holds CommonData. Any exception, such as a missing resource set or a
		/// non-string value failing the cast, is swallowed and yields an empty string.
		/// </summary>
		protected override string GetLocalizedString(string id)
		{
			string ret = "";
			try
			{
				ret = (string)new ResourceManager(  "FreeAllConverter.Resources.LocalizedStrings", //BaseName
													typeof(DvsCommon).Assembly).GetObject(id); //AssemblyName
			}
			catch (Exception) { }
			return ret;
		}
		#region SetCulture

		/// <summary>
		/// Applies the culture to the whole form first, then to each relocatable control with
		/// false. AfterSetCulture uses the reverse order and passes true.
		/// </summary>
		public override void BeforeSetCulture()
		{
			ApplyCultureForAll(this);
			foreach (System.Windows.Forms.Control comp in GetRelocatableControls())
			{
				ApplyCultureForOne(comp, false);
			}
		}

		public override void AfterSetCulture()
		{
			foreach (System.Windows.Forms.Control comp in GetRelocatableControls())
			{
				ApplyCultureForOne(comp, true);
			}
			ApplyCultureForAll(this);
		}

		/// <summary>
		/// Refreshes culture-dependent text and layout, then notifies appExtender with m_bHasShown.
		/// </summary>
		public override void SetCulture(string culture)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace(string.Format("[{0}.{1}] Culture:{2}", this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod().Name, culture));
			}

			this.Text = getAppTitleWithVersion();

			UpdateTotalDuration();

			if (layoutAdjuster.Initialized)
			{
				// The argument is true only when the sole preset category is "*".
				layoutAdjuster.ArrangeControls(Presets.Categories.Count == 1 && Presets.Categories[0] == "*");
			}

			CreateProgressForm().SetCaptionBase(getAppTitle(), true);

			// The handler is detached while the list is refilled, so repopulating the combo does
			// not run OnCategoryChanged. The preset combo below is handled the same way.
			categoryComboBox.SelectedIndexChanged -= OnCategoryChanged;
			FillCategoryList();
			categoryComboBox.SelectedIndexChanged += OnCategoryChanged;

			presetCombo.SelectedIndexChanged -= OnPresetChanged;
			// Uses the category index as it stands after FillCategoryList has run.
			FillPresetList(categoryComboBox.SelectedIndex);
			presetCombo.SelectedIndexChanged += OnPresetChanged;

			if (layoutAdjuster.Initialized)
			{
				layoutAdjuster.AdjustControlPositions(themeLoader.IsBorderless);
				layoutAdjuster.AdjustOnDpiChange();
			}

			if (Log.IsTraceEnabled)
			{
				Log.Trace(string.Format("[{0}.{1}] Exiting", this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod().Name));
			}

			appExtender.DoAction(Defs.ACT.OnCultureChanged, this, m_bHasShown, null, null);

			// Runs the selection handler again with the new culture, but only when the list has
			// rows.
			if (fileList.Items.Count > 0)
			{
				OnFileListSelectionChanged(fileList, new System.EventArgs());
			}
		}

		/// <summary>
		/// Applies the culture through locMgr and persists it before sending the final
		/// culture-changed action.
		/// </summary>
		private void FinishCultureChange(string culture)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace("Applying culture: " + culture);
			}

			locMgr.ApplyCultureForAll(culture);
			locMgr.WriteCurrentCulture();

			if (Log.IsTraceEnabled)
			{
				Log.Trace("Culture applied");
			}

			appExtender.DoAction(Defs.ACT.OnFinalCultureChanged, this, null, null, null);
		}

		#endregion

		#region SetTheme

		/// <summary>
		/// Does nothing until themeLoader has loaded a theme. A borderless theme removes the
		/// borders from the file list and the output folder box; any other theme gives them Fixed3D
		/// borders.
		/// </summary>
		public override void SetTheme(bool createBackgrounds)
		{
			if (themeLoader.Loaded)
			{
				fileList.BorderStyle = themeLoader.IsBorderless ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
				outputFolderBox.BorderStyle = themeLoader.IsBorderless ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
				base.SetTheme(createBackgrounds);
			}
		}

		#endregion

		#endregion

		#region Override methods

		/// <summary>
		/// ApplyWindowTheme runs both before and after SetTheme(false). isClassicTheme is read from
		/// m_bVisualStylesEnabled after the base call.
		/// </summary>
		public override void OnSystemThemeChanged(bool visualStylesEnabled)
		{
			base.OnSystemThemeChanged(visualStylesEnabled);
			this.presetCombo.AdjustTheme();
			ApplyWindowTheme(true);
			isClassicTheme = !m_bVisualStylesEnabled;

			if (layoutAdjuster.Initialized)
			{
				layoutAdjuster.Adjust(themeLoader.IsBorderless, true);
			}
			SetTheme(false);
			ApplyWindowTheme(true);
		}

		#endregion

		private void OnCheckForUpdatesClick(object sender, System.EventArgs e)
		{
			updateChecker.checkForUpdate(silent: true, fromMainThread: true);
		}

		/// <summary>
		/// The order matters: SetTheme returns early unless themeLoader is loaded, so Load must
		/// come first. Extensions are notified last and receive themeLoader as the argument.
		/// </summary>
		private void LoadTheme(string themeFolderPath)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace(string.Format("[{0}.{1}] Enter. themeFolderPath={2}", this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod().Name, themeFolderPath));
			}

			themeLoader.Load(themeFolderPath);

			if (layoutAdjuster.Initialized)
			{
				layoutAdjuster.Adjust(themeLoader.IsBorderless, true);
			}

			SetTheme(true);

			ApplyWindowTheme(true);

			//Notify external dialogs
			if (Log.IsTraceEnabled)
			{
				Log.Trace("Notify external dialogs");
			}
			this.appExtender.DoAction(Defs.ACT.OnAppThemeChanged, this, this.themeLoader, null, null);
		}

		#region Process

		/// <summary>
		/// Cancels through the converter that InitializeConverter returns, then reports the
		/// cancellation to appExtender.
		/// </summary>
		private void CancelConversion()
		{
			InitializeConverter().Cancel();
			if (Log.IsTraceEnabled)
			{
				Log.Trace(string.Format("[{0}.{1}] = CANCELLED", this.GetType(), System.Reflection.MethodInfo.GetCurrentMethod().Name));
			}

			this.appExtender.DoAction(Defs.ACT.OnProcessingCancelled, this, null, null, null);
		}

		#endregion

		#region IModuleHost

		/// <summary>
		/// Throws ModuleMissingException when the converter component check fails. Otherwise it
		/// returns true, except for the audio CD burner app id, which returns the IMAPI check
		/// result.
		/// </summary>
		protected override bool CheckForPrerequisites()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Checking for pre-requisites");
			}
			bool ret = true;

			if (!VideoFunctions.CheckForAVConverter(Log))
			{
				throw new ModuleMissingException("Mandatory component VideoGrabber.ax, VideoConverter.ax or VideoToFLV.ax is missing or not registered. The application will exit.");
			}

			if (appId == Programs.ID.FreeAudioCDBurner)
			{
				ret = DVDVideoSoft.Utils.WinComponentsUtils.CheckForImapi();
			}

			if (Log.IsDebugEnabled)
			{
				Log.Debug("Checking for pre-requisites - Done");
			}
			return ret;
		}

		#endregion

		/// <summary>
		/// Exact, case-sensitive comparison with the literal category name.
		/// </summary>
		private bool IsAudioCategory()
		{
			return SelectedPreset.Category == "Audio Files";
		}

		/// <summary>
		/// Does nothing while avConverter is null. Acceleration is on only when AccelerateEncoding
		/// is true and ForbidAccelerateEncodingOption is false, and both default to false; for
		/// example, true and true sends 0.
		/// </summary>
		private void UpdateAccelerateEncoding()
		{
			if (avConverter != null)
			{
				//set h/w acceleration
				bool isAccelerateEncoding = GetProvider().get<bool>(DVDVideoSoft.AppFxApi.Defs.PN.AccelerateEncoding.ToString(), false) &&
											!GetProvider().get<bool>(DVDVideoSoft.AppFxApi.Defs.PN.ForbidAccelerateEncodingOption.ToString(), false);
				avConverter.SetProperty(AccelerationProperty, isAccelerateEncoding ? 1 : 0);
			}
		}

		private void ConvertItems(IList<ConversionItem> items)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Called");
			}

			Preset cp = SelectedPreset;
			// Compares the preset extension, lowercased and stripped of leading dots, with the MP3
			// format extension stripped the same way.
			bool bFormatMp3 = SelectedPreset.Extension.ToLower().TrimStart('.') == AudioFormat.GetFormatExt(DVDVideoSoft.VideoFileToIPOD_EXTERN.EAudioCodecType.DVS_AUDIO_FORMAT_MP3).TrimStart('.');
			bool bCreateiTunesPlaylistEnabled = false;
			try
			{
				// An exception from either check leaves the flag false.
				bCreateiTunesPlaylistEnabled = CheckItunesInstalled() && GetProvider().getInt(Defs.PN.CreateITunesPlaylist.ToString()) == 1;
			}
			catch { }
			bool bPlaylistPropertyOn = false;
			try
			{
				bPlaylistPropertyOn = FormattingFunctions.IsTrueValue(propman[iTunesPlaylistEnabled_PN]);
			}
			catch { }
			// The playlist is created only when the app check and provider setting pass, the
			// property is true and the output is MP3.
			bCreateiTunesPlaylistEnabled &= bPlaylistPropertyOn;
			bCreateiTunesPlaylistEnabled &= bFormatMp3 || SelectedPreset.Extension.ToLower() == ".mp3";

			// Stores the dialog in progressDialog and sets both progress values to 1 before
			// conversion starts.
			progressDialog = CreateProgressForm();
			progressDialog.SetProgress(1);
			progressDialog.SetTotalProgress(1);
			if (Log.IsInfoEnabled)
			{
				Log.Info(string.Format("Using preset {0} - {1}", cp.Name, cp.Description));
			}
			InitializeConverter().Convert(items, cp, bCreateiTunesPlaylistEnabled);
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Done");
			}
		}

		/// <summary>
		/// Each step may override the one before. The default path is the output folder plus a safe
		/// name from the name format form. AddInputFolderName puts the file in a subfolder named
		/// after the input's last folder, creating it if needed. SaveInInputFolder replaces the
		/// path with the input path itself. The item is changed in place and the same instance is
		/// returned.
		/// </summary>
		private ConversionItem ResolveOutputPath(ConversionItem item)
		{
			item.OutFilePath = System.IO.Path.Combine(getOutputFolder(), FileUtils.MakeSafeName(GetNameFormatForm().MakeName(item.FileName, true)));

			if (GetProvider().Get(Defs.PN.AddInputFolderName.ToString(), false))
			{
				string outputFolder = System.IO.Path.Combine(getOutputFolder(), FileUtils.GetInputPathLastFolderName(item.InputFilePath));

				if (!Directory.Exists(outputFolder))
				{
					Directory.CreateDirectory(outputFolder);
				}

				item.OutFilePath = System.IO.Path.Combine(outputFolder, FileUtils.MakeSafeName(GetNameFormatForm().MakeName(item.FileName, true)));
			}

			if (GetProvider().Get(Defs.PN.SaveInInputFolder.ToString(), false))
			{
				item.OutFilePath = item.InputFilePath;
			}

			return item;
		}

		/// <summary>
		/// Forces the preset extension on one item's output path, then makes it unique on disk and
		/// within the batch. index counts into SelectedItems when isSelected is true, otherwise into
		/// Items.
		/// </summary>
		private ConversionItem GetUniqueOutputItem(int index, string newExt, bool isSelected, List<string> addedNames)
		{
			// The cast expects every non-null Tag to be a ConversionItem; GetConversionItems skips
			// rows whose Tag is null.
			var cur = isSelected ?
					(ConversionItem)fileList.SelectedItems[index].Tag
					: (ConversionItem)fileList.Items[index].Tag;

			ResolveOutputPath(cur);

			// The extension is set first, so the checks below test the path that will be written.
			// The comparison ignores case, so ".MP3" against ".mp3" leaves the path as it is.
			if (System.IO.Path.GetExtension(cur.OutFilePath).ToLower() != newExt.ToLower())
			{
				cur.OutFilePath = System.IO.Path.ChangeExtension(cur.OutFilePath, newExt);
			}

			//get unique name
			if (System.IO.File.Exists(cur.OutFilePath))
			{
				// When a file already exists at the final path, it is renamed once with an
				// appended index.
				cur.OutFilePath = FileUtils.AppendIndexToFileName(cur.OutFilePath);
			}

			string filename = System.IO.Path.GetFileNameWithoutExtension(cur.OutFilePath);

			//get unique name in container
			while (addedNames.Contains(filename))
			{
				filename = FileUtils.AppendIndexToFileName(filename);
				cur.OutFilePath = System.IO.Path.GetDirectoryName(cur.OutFilePath) + System.IO.Path.DirectorySeparatorChar + filename + System.IO.Path.GetExtension(cur.OutFilePath);
			}

			return cur;
		}

		/// <summary>
		/// The same index i addresses both the selection and infos, so infos must follow the
		/// selection order. A selected row with a null Tag still uses up its index.
		/// </summary>
		private void AssignConversionInfos(IList<ConversionInfo> infos)
		{
			for (int i = 0; i < fileList.SelectedItems.Count; i++)
			{
				if (fileList.SelectedItems[i].Tag != null)
				{
					((ConversionItem)fileList.SelectedItems[i].Tag).Info = infos[i];
				}
			}
		}

		/// <summary>
		/// Each accepted item's file name goes into addedNames straight away, so later rows avoid
		/// it. For example, two inputs that both resolve to "a.mp3" in one folder: the first keeps
		/// "a", and the second finds "a" taken and gets an index appended.
		/// </summary>
		private IList<ConversionItem> GetConversionItems(bool isSelected)
		{
			List<ConversionItem> items = new List<ConversionItem>();
			Preset cur = SelectedPreset;
			List<string> addedNames = new List<string>();

			if (!isSelected)
			{
				for (int i = 0; i < fileList.Items.Count; i++)
				{
					if (fileList.Items[i].Tag != null)
					{
						items.Add(this.GetUniqueOutputItem(i, cur.Extension, isSelected, addedNames));
						addedNames.Add(System.IO.Path.GetFileNameWithoutExtension(items[items.Count - 1].OutFilePath));
					}
				}
			}
			else
			{
				for (int i = 0; i < fileList.SelectedItems.Count; i++)
				{
					if (fileList.SelectedItems[i].Tag != null)
					{
						items.Add(this.GetUniqueOutputItem(i, cur.Extension, isSelected, addedNames));
						addedNames.Add(System.IO.Path.GetFileNameWithoutExtension(items[items.Count - 1].OutFilePath));
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Collects the Info of each tagged row in list order, skipping rows whose Tag is null.
		/// </summary>
		private IList<ConversionInfo> GetConversionInfos(bool isSelected)
		{
			var infos = new List<ConversionInfo>();

			if (isSelected)
			{
				foreach (ListViewItem item in fileList.SelectedItems)
				{
					if (item.Tag != null)
					{
						infos.Add((ConversionInfo)((ConversionItem)item.Tag).Info);
					}
				}
			}
			else
			{
				foreach (ListViewItem item in fileList.Items)
				{
					if (item.Tag != null)
					{
						infos.Add((ConversionInfo)((ConversionItem)item.Tag).Info);
					}
				}
			}

			return infos;
		}

		/// <summary>
		/// The cast on null selects the Track overload.
		/// </summary>
		public void AddItemToList(string fileName)
		{
			AddItemToList(fileName, (Track)null);
		}
	}
}
