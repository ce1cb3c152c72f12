/*
 * The main window of a media converter, built on the DvsMain base form. The constructor builds the
 * designer controls and then calls Init, which runs the base setup, sets the icon and title, and,
 * when a log is present, runs three steps in order. InitExtenderAndPlayer writes default settings
 * and picks an extender. InitProperties initialises a real extender and resolves the output
 * folder. InitializeView follows. ApplyThemeOnLoad is an event handler that later loads the theme,
 * lets the extender change the form, sizes the list columns, fits the layout and hands the
 * progress form to the extender; it relies on appExtender and layoutAdjuster having been set
 * beforehand.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Utils;

namespace FreeAllConverter
{
    public sealed partial class Main : DvsMain
    {

        /// <summary>
        /// SaveDefaultSettings reads the default preset and category from this collection, so it
        /// must be non-null before InitExtenderAndPlayer runs.
        /// </summary>
        private PresetCollection Presets;
        private IAVConverter avConverter;
        private IMediaTagsWriter mediaTagsWriter;
        /// <summary>
        /// After InitExtenderAndPlayer this is either the extender supplied by the property manager
        /// or a DummyExtender, so later DoAction calls need no null check.
        /// </summary>
        private IAppExtender appExtender;
        /// <summary>
        /// Set only as the last step of Init, so an exception from base.Init leaves it false.
        /// </summary>
        private bool isConfigured;
        private object iTunesInstalledCache;

        private string tagsWriterFolder;
        private ResourceManager resourceManager = new ResourceManager("FreeAllConverter.Resources.LocalizedStrings", typeof(DVDVideoSoft.Resources.CommonData).Assembly);

        // Property manager constants
        public static readonly string iTunesPlaylistEnabled_PN = "iTunesPlaylistEnabled";

        // Forms instances
        private FormProgress _formProgress;
        private OptionsForm optionsForm;
        private NameFormatForm nameFormatForm;
        private TagsFormAdvanced tagsFormAdvanced;
        private TagsForm tagsForm;
        private GettingTagsForm gettingTagsForm;

        private IPresetEditor presetEditor;

        private AudioFilePlayer audioPlayer;

        private IProgressDlg progressDialog;
        private PropsProvider props;
        private PropsProvider propsProvider;

        private IList<ConversionItem> conversionItems;

        private int currentItemIndex = 0;

        private LayoutAdjuster layoutAdjuster;
        ToolTip toolTip = new ToolTip();

        bool isConverterPending;
        int closeDelay;
        int elapsedTime;
        bool presetsReloadTried;
        bool isClassicTheme;
        int selectedIndex;

        IList<Control> relocatedControlsCache;
        /// <summary>
        /// Built in Init as a grey, bold row whose second cell holds a resource string.
        /// </summary>
        ListViewItem totalRow;

        System.ComponentModel.IContainer components;
        TextBox outputFolderBox;
        Button openOutputFolderButton;
        Button nameFormatButton;
        FolderBrowserDialog folderBrowserDialog;
        Button removeButton;
        OpenFileDialog addFilesDialog;
        SkinListView fileList;
        ColumnHeader nameColumn;
        ColumnHeader durationColumn;
        Button convertButton;
        Button optionsButton;
        Button editTagsButton;
        Button upButton;
        Label topLine;
        Label outputFolderLabel;
        ContextMenuStrip fileListMenu;
        ToolStripMenuItem removeMenuItem;
        ToolStripMenuItem addFilesMenuItem;
        ToolStripMenuItem clearListMenuItem;
        ToolStripMenuItem editTagsMenuItem;
        ToolStripSeparator menuSeparatorOne;
        ToolStripSeparator menuSeparatorTwo;
        ToolStripMenuItem exportListMenuItem;
        SaveFileDialog saveDialog;
        ToolStripMenuItem openFolderMenuItem;
        OpenFileDialog openDialog;
        ToolStripSeparator menuSeparatorThree;
        ToolStripMenuItem audioTrackMenu;
        ComboBox categoryComboBox;
        DoubleCombo presetCombo;
        Button editPresetsButton;
        Button addFilesButton;
        Button downButton;
        Timer closeTimer;
        Button browseOutputButton;
        Label captionLabel;
        Label bottomLine;
        ToolStripMenuItem importMenuItem;
        Timer selectionTimer;
        ToolStripMenuItem playMenuItem;
        ToolStripSeparator menuSeparatorFour;
        ToolStripSeparator menuSeparator;
        ToolStripMenuItem selectAllMenuItem;
        ToolStripMenuItem extraMenuItem;
        ToolStripMenuItem reportLogMenuItem;
        ToolStripSeparator menuSeparatorSix;
        ToolStripMenuItem programsMenuItem;
        TextBox presetDescriptionBox;

        /// <summary>
        /// InitializeComponent must come first because Init writes to designer controls such as
        /// outputFolderBox and fileList; layoutAdjuster is created before ApplyThemeOnLoad needs
        /// it.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            layoutAdjuster = new LayoutAdjuster();
            Init(true);
        }

        // With a real extender each file takes two item slots.
        private bool AppExtenderNeeded()
        {
            // Any extender type other than DummyExtender counts as real.
            return !(appExtender is DummyExtender);
        }

        // Applies the settings the options dialog leaves in the provider.
        private void ApplyOptions()
        {
            // The text box is refreshed from the provider, and the encoding acceleration state is
            // updated from the same settings.
            outputFolderBox.Text = getOutputFolder();
            UpdateAccelerateEncoding();
        }

        /// <summary>
        /// The three message getters return the shared texts for full success, partial success and
        /// full failure.
        /// </summary>
        private static string GetSuccessLogText()
        {
            return DVDVideoSoft.Resources.CommonData.AllFilesConverted;
        }

        private static string GetPartialSuccessText()
        {
            return DVDVideoSoft.Resources.CommonData.SomeFilesFailed;
        }

        private static string GetFailureText()
        {
            return DVDVideoSoft.Resources.CommonData.AllFilesFailed;
        }


        public override void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            // The exception is logged and then rethrown, so construction fails rather than going
            // on half-initialised.
            Log.Debug(Resources2.ResourceIds.GetString(130));

            try
            {
                // The base class always receives true for directory creation, whatever
                // needToCreateDirs holds.
                base.Init(configurationRequired, true);
            }
            catch (Exception exception)
            {
                Log.Debug("InitValue - base.InitValue(configurationRequired): " + exception);
                throw exception;
            }
            tagsWriterFolder = appRoamingPath;

            Icon = FreeAllConverter.Properties.Resources.ResourceManager.GetObject(appAsmName) as Icon;

            // A title stored in the property manager takes precedence; otherwise the
            // human-readable program name for Id is used.
            if (controller.PropMan.ContainsKey(DvsMain.App_Title_PN))
                Text = controller.PropMan[DvsMain.App_Title_PN];
            else
                Text = Programs.GetHumanName(Id);

            // The order matters: InitProperties checks the type of the appExtender that
            // InitExtenderAndPlayer has just set.
            if (Log != null)
            {
                InitExtenderAndPlayer();
                InitProperties();
                InitializeView();
            }

            isConverterPending = true;
            totalRow = new ListViewItem();
            totalRow.ForeColor = Color.FromArgb(176, 176, 176);
            totalRow.Font = new Font("Cursor", 8, FontStyle.Bold);
            totalRow.SubItems.Add(Resources2.ResourceIds.GetString(210));

            Log.Debug(Resources2.ResourceIds.GetString(222));
            isConfigured = true;
        }

        private void SaveDefaultSettings()
        {
            // The cast throws InvalidCastException if the provider does not implement
            // IPropsSaveToHelper.
            IPropsSaveToHelper saveHelper = (IPropsSaveToHelper)GetProvider();
            saveHelper.addStorableValue(Defs.PN.DontShowSubscriptionExpiredMsg.ToString(), false);
            saveHelper.addStorableValue(Defs.PN.LastPresetIndex.ToString(), Presets.DefaultPreset);
            var e = Presets.Categories.IndexOf(Presets.DefaultCategory);
            // IndexOf returns -1 when the default category is not in the list, so the stored index
            // falls back to 0, the first category.
            saveHelper.addStorableValue(Defs.PN.LastCategoryIndex.ToString(), e < 0 ? 0 : e);
            saveHelper.addStorableValue(Defs.PN.OutputFolder.ToString(), getOutputFolder());
            saveHelper.addStorableValue(Defs.PN.CreateITunesPlaylist.ToString(), 1);
            saveHelper.addStorableValue(Defs.PN.ShutDown.ToString(), false);
            saveHelper.addStorableValue(Defs.PN.CurrentTheme.ToString(), DvsMain.DefaultThemeId);
            saveHelper.addStorableValue(Defs.PN.AddInputFolderName.ToString(), false);
            saveHelper.addStorableValue(Defs.PN.EnableSounds.ToString(), true);
            saveHelper.addStorableValue(Defs.PN.CheckTranscoderAvailability.ToString(), true);
            saveHelper.addStorableValue(Defs.PN.TranscoderAvailableType.ToString(), 0);
            saveHelper.addStorableValue(Defs.PN.TranscoderAvailability.ToString(), -1);
        }

        private void InitExtenderAndPlayer()
        {
            SaveDefaultSettings();

            // Whatever the property manager returns that is not an IAppExtender becomes null here
            // and falls through to the DummyExtender below.
            appExtender = propman.GetCodeObject(Resources2.ResourceIds.GetString(254)) as IAppExtender;
            GetProvider();

            if (appExtender == null)
            {
                appExtender = new DummyExtender();
            }

            audioPlayer = new AudioFilePlayer(Log);
        }

        protected override void InitProperties()
        {
            base.InitProperties();

            // Only a real extender is initialised, with the log, this form, the localisation list,
            // the property cache, the property manager and the registry key.
            if (!(appExtender is DummyExtender))
            {
                if (Log.IsTraceEnabled)
                    Log.Trace(Resources2.ResourceIds.GetString(280));
                appExtender.Init(Log, this, (ILocalizedFormList)locMgr, (IPropsCache)GetProvider(), propman, appRegKey);
            }

            // The folder is resolved in three steps: the registry value, then getOutputFolder,
            // then the program's folder under the personal documents path. For example, an empty
            // registry entry and an empty getOutputFolder result end at the personal path.
            string outputFolder = registry.GetValue(Defs.PN.OutputFolder.ToString(), (string)null);
            if (string.IsNullOrEmpty(outputFolder))
                outputFolder = getOutputFolder();
            if (string.IsNullOrEmpty(outputFolder))
                outputFolder = FileUtils.GetDvsPath(FileUtils.DvsFolderType.Personal, appAsmName);
            // The chosen path is then normalised with resource-supplied strings: a suffix is
            // appended when missing, and one substring is replaced by another.
            if (!outputFolder.EndsWith(Resources2.ResourceIds.GetString(328)))
                outputFolder = outputFolder + Resources2.ResourceIds.GetString(334);
            outputFolder = outputFolder.Replace(Resources2.ResourceIds.GetString(340), Resources2.ResourceIds.GetString(346));

            outputFolderBox.Text = outputFolder;
            UpdateControls();
        }

        private void ApplyThemeOnLoad(object sender, EventArgs e)
        {
            if (Log.IsTraceEnabled)
                Log.Trace(Resources2.ResourceIds.GetString(352));

            // Falls back to DefaultThemeId when the registry holds no theme.
            currentTheme = registry.GetValue(DvsMain.CurrentTheme_RN, DvsMain.DefaultThemeId);
            bool themeLoaded = false;
            // Loading is tried only for ids in availableThemes, so an unknown stored id leaves
            // themeLoaded false.
            if (availableThemes.Contains(currentTheme))
                themeLoaded = themeLoader.Load(currentTheme);

            if (Log.IsTraceEnabled)
                Log.Trace(Resources2.ResourceIds.GetString(382));

            appExtender.DoAction(Defs.ACT.ModifyForm, this, null, themeLoader, null);
            // The handler is attached before InitializeCategories runs below, so any selection
            // change made there reaches OnCategoryChanged.
            categoryComboBox.SelectedIndexChanged += new EventHandler(OnCategoryChanged);

            // The duration column gets the measured width of a resource string times 1.3. For
            // example, a measured width of 60.7 truncates to 60 and gives 78 pixels.
            using (Graphics graphics = fileList.CreateGraphics())
                fileList.Columns[1].Width = (int)((int)graphics.MeasureString(Resources2.ResourceIds.GetString(440), fileList.Font).Width * 1.3);
            // The name column takes the rest of the list width minus 4 pixels, so a 400-pixel list
            // gives 400 - 78 - 4 = 318.
            fileList.Columns[0].Width = fileList.Width - fileList.Columns[1].Width - 4;

            // Init runs only on a layout adjuster not yet initialised, and Adjust below runs only on
            // one that is.
            if (!layoutAdjuster.Initialized)
                layoutAdjuster.Init(this);

            locMgr.ApplyCultureForAll(null);

            // Adjust runs after the culture is applied, so it works on the localised control
            // texts.
            if (layoutAdjuster.Initialized)
                layoutAdjuster.Adjust(themeLoader.IsBorderless, true);

            // The default theme is tried only if the stored theme did not load; SetTheme runs only
            // when one of the two loaded.
            if (themeLoaded || (availableThemes.Contains(DvsMain.DefaultThemeId) && themeLoader.Load(DvsMain.DefaultThemeId)))
                SetTheme(true);

            ApplyWindowTheme(true);
            InitializeCategories();

            // The extender receives the progress form only when CreateProgressForm returns a form.
            if (CreateProgressForm() != null)
            {
                if (Log.IsTraceEnabled)
                    Log.Trace(Resources2.ResourceIds.GetString(460));
                appExtender.DoAction(Defs.ACT.SetProgressForm, this, CreateProgressForm(), null, null);
            }

            if (Log.IsTraceEnabled)
                Log.Trace(Resources2.ResourceIds.GetString(528));
        }
    }
}
