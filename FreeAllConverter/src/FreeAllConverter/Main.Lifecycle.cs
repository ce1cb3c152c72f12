/*
 * Runs the main window's lifecycle and builds its helpers on demand. When the window is shown, it
 * runs the extender's OnShown action, hides the file-list menu items named in a setting, and shows
 * the prerequisite form. StartQueuedProcessing adds files named on the command line and can start
 * conversion straight away. Closing saves state, deletes temporary artworks and stores the chosen
 * category and preset indices. The Get/Create/Initialize methods build the converter, progress
 * form, tags writer, preset editor and options form on first request and keep them in fields for
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using TagAdapter;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;

namespace FreeAllConverter
{
  public sealed partial class Main : DvsMain  
  {
    private void OnMainShown(object sender, EventArgs e)
    {
      if (Log.IsTraceEnabled)
      {
        Log.Trace("OnLoad");
      }

      appExtender.DoAction(Defs.ACT.OnShown, this, null, null, null);

      // The setting is read as a '|'-separated list of names, so "a|b" hides every menu item whose
      // Name is a or b; names that match no item are ignored.
      object itemsToHide = appExtender.Get(Defs.PN.ItemsToHide);
      if (null != itemsToHide)
      {
        var itemList = ((string)itemsToHide).Split('|');
        for (int i = 0; i < itemList.Length; i++)
        {
          var itemName = itemList[i];

          foreach (ToolStripItem item in fileListMenu.Items)
          {
            if (item.Name == itemName)
            {
              item.Visible = false;
            }
          }
        }
      }
      ShowPrerequisiteForm();
    }

    private void StartQueuedProcessing(object sender, EventArgs e)
    {
      // This runs only while isConfigured is set, and it clears the flag, so repeat calls do
      // nothing until the flag is set again.
      if (!isConfigured)
      {
        return;
      }
      isConfigured = false;

      if (!layoutAdjuster.Initialized)
      {
        layoutAdjuster.Init(this);
      }

      List<string> arguments;
      bool processDelayedCommand = false;
      ParseArguments(out arguments, out processDelayedCommand);
      // The mode flag counts every argument that is not a switch, so it is true even if none of
      // the paths exist on disk.
      GetProvider().set(Defs.PN.StartupProcessingMode.ToString(), arguments.Count > 0);

      try
      {
        // This walks from the end and drops paths that do not exist, then restarts at the new last
        // index. For ["a","x","b"] with x missing: b is kept, x is removed, the index resets to b,
        // then a is kept, leaving ["a","b"].
        int index = arguments.Count - 1;
        while (index >= 0)
        {
          if (File.Exists(arguments[index]))
          {
            index--;
          }
          else
          {
            arguments.Remove(arguments[index]);
            index = arguments.Count - 1;
          }
        }
        AddFiles(arguments);
      }
      catch
      {
        // Any exception from the existence checks or AddFiles is logged with the full command
        // line, and startup goes on.
        Log.Error("Cannot get command line arguments" + System.Environment.CommandLine);
      }

      if (fileList.Items.Count > 0)
      {
        fileList.Items[fileList.Items.Count - 1].Checked = true;
      }
      layoutAdjuster.ApplyColumnLayout();

      // The non-short-circuit & evaluates both sides; conversion starts only when file arguments
      // were given and a -start switch was seen.
      if (GetProvider().get<bool>(Defs.PN.StartupProcessingMode.ToString(), false) & processDelayedCommand)
      {
        StartConversion(null, null);
      }
    }

    protected override void OnFormClosing(object sender, FormClosingEventArgs e)
    {
      if (Log.IsTraceEnabled)
      {
        Log.Trace("OnClosing");
      }
      appExtender.DoAction(Defs.ACT.SaveState, null, null, null, null);
      CheckOutputFolder();
      foreach (ListViewItem item in fileList.Items)
      {
        DeleteTemporaryArtworks(item.Tag as ConversionItem);
      }
      if (GetProvider() != null)
      {
        GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), categoryComboBox.SelectedIndex);
        GetProvider().set(Defs.PN.LastPresetIndex.ToString(), presetCombo.SelectedIndex);
      }
      base.OnFormClosing(sender, e);
    }

    private void HandleHelpRequested(object sender, HelpEventArgs hlpevent)
    {
      OpenHelpPage(sender, hlpevent);
    }

    private IList<Control> GetRelocatableControls()
    {
      // Relocation is on unless the extender returns an explicit false.
      bool relocatingControlsEnabled = true;

      object value = appExtender.Get(Defs.PN.IsRelocatingControlsEnabled);
      if (value != null)
      {
        relocatingControlsEnabled = (bool)value;
      }

      if (!relocatingControlsEnabled)
      {
        return new List<Control>();
      }

      // The list is built once, so later changes to the extender's RelocatedControls value are not
      // picked up. The enabled check still runs on every call.
      if (relocatedControlsCache == null)
      {
        relocatedControlsCache = new List<Control>();
        relocatedControlsCache.Add(outputFolderBox);
        relocatedControlsCache.Add(outputFolderLabel);

        if (appExtender != null)
        {
          IList<Control> controlList = appExtender.Get(Defs.PN.RelocatedControls.ToString()) as IList<Control>;
          if (null != controlList)
          {
            foreach(var control in controlList)
            {
              relocatedControlsCache.Add(control);
            }
          }
        }
      }
      
      return relocatedControlsCache;
    }

    private IAVConverter InitializeConverter()
    {
      // Callers must set isConverterPending first; otherwise this throws InitException.
      if (!isConverterPending)
      {
        throw new InitException("Converter initialization failed");
      }

      if (avConverter == null)
      {
        // The extender may supply its own converter; if it returns nothing, the default
        // AVConverter is used.
        avConverter = appExtender.DoAction(Defs.ACT.GetConverter, this, avConverter, null, null) as IAVConverter;
        if (avConverter == null)
        {
          avConverter = new AVConverter(Log);
        }
        avConverter.Init(Helpers.GetPk(), false);
        avConverter.SetTempPath(this.getOutputFolder());

        avConverter.ConversionStarted += new EventHandler<EventArgs<int>>(OnConversionStarted);
        avConverter.BeforeConvert += new EventHandler(OnBeforeConvert);
        avConverter.Complete += new EventHandler<RunWorkerCompletedEventArgs>(OnWorkerCompleted);
        avConverter.ItemProcessed += new EventHandler<ItemProcessedEventArgs>(OnItemProcessed);
        avConverter.ProceedToNextItem += new EventHandler<EventArgs<int>>(OnCurrentItemStarted);
        avConverter.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(OnProgressChanged);
        // The converter is told the client is ready only once the progress form is shown.
        CreateProgressForm().Shown += new EventHandler(avConverter.ClientIsReadyToReceiveNotifications);
      }

      // This runs on every call, including when the cached converter is returned.
      UpdateAccelerateEncoding();
      return avConverter;
    }

    private void ParseArguments(out List<string> outputFileNames, out bool processDelayedCommand)
    {
      processDelayedCommand = false;
      outputFileNames = new List<string>();
      List<string> arguments = new List<string>();
      arguments.InsertRange(0, System.Environment.GetCommandLineArgs());
      outputFileNames.Clear();

      // Index 0 is skipped. Any argument starting with '-' is treated as a switch and dropped;
      // only "-start", in any letter case, has an effect. An empty string is kept as a file name.
      for (int i = 1; i < arguments.Count; i++)
      {
        if (arguments[i].Length > 0 && arguments[i][0] == '-')
        {
          if (string.Compare(arguments[i].ToLower(), "-start") == 0)
          {
            processDelayedCommand = true;
          }
          continue;
        }
        outputFileNames.Add(arguments[i]);
      }
    }

    private FormProgress CreateProgressForm()
    {
      if (_formProgress == null)
      {
        // The Stop action on the progress form is routed to CancelConversion.
        _formProgress = new FormProgress(new FormProgress.StopProgressHandler(CancelConversion), this, Log);
        _formProgress.ShowProgressInCaption = false;
        _formProgress.Icon = this.Icon;
        locMgr.Add(_formProgress);
      }
      return _formProgress;
    }

    private EGpuTranscoder GetTranscoderType()
    {
      // If no value is stored, 0 is cast to EGpuTranscoder.
      return (EGpuTranscoder)GetProvider().get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);
    }

    private IMediaTagsWriter GetMediaTagsWriter()
    {
      // Init is tried only when the writer is first created. A writer that does not report
      // Initialized stays cached, so every later call also returns null.
      if (mediaTagsWriter == null)
      {
        mediaTagsWriter = new MediaTagsWriter();
        if (mediaTagsWriter != null)
        {
          mediaTagsWriter.Init(tagsWriterFolder);
        }
      }
      if (null == mediaTagsWriter)
      {
        return null;
      }
      if (!mediaTagsWriter.Initialized)
      {
        return null;
      }
      return mediaTagsWriter;
    }

    private IPresetEditor GetPresetEditor()
    {
      if (presetEditor == null)
      {
        // First creation also replaces props with a registry-backed provider and creates a new
        // ToolTip.
        presetEditor = new PresetEditor();
        SystemThemeChangedEvent += new LocalizableForm.SystemThemeChangedHandler(((ILocalizable)presetEditor).OnSystemThemeChanged);
        locMgr.Add((ILocalizable)presetEditor);
        presetEditor.SetIcon(this.Icon);
        props = new PropsProvider(new RegistryPropsReader(appRegKey));
        toolTip = new ToolTip(components);
      }
      return presetEditor;
    }

    private OptionsForm GetOptionsForm()
    {
      if (null == optionsForm)
      {
        optionsForm = new OptionsForm(this);
        optionsForm.Icon = this.Icon;
        optionsForm.CultureChanged += new VoidStringDelegate(FinishCultureChange);
        optionsForm.AppThemeChanged += new VoidStringDelegate(LoadTheme);
        optionsForm.CheckUpdatesClicked += new EventHandler<EventArgs>(OnCheckForUpdatesClick);
        DvsMain.Log.Trace("creating OptionsForm instance");
        // The extender can change the form before it is registered with the localization manager.
        appExtender.DoAction(Defs.ACT.ModifyOptionsForm, optionsForm, null, null, null);
        locMgr.Add(optionsForm);
      }

      return optionsForm;
    }
  }
}
