// Stand-in for the framework's application forms: the localizable form, the main-window base class
// with its settings, theme and start flow, and the culture manager.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.AppFx
{
    public class LocalizableForm : Form, ILocalizable
    {
        public delegate void SystemThemeChangedHandler(bool visualStylesEnabled);

        /// <summary>The form's horizontal DPI.</summary>
        public float dpiX
        {
            get { using (Graphics g = CreateGraphics()) return g.DpiX; }
        }

        public virtual void SetCulture(string culture) { }
        public virtual void BeforeSetCulture() { }
        public virtual void AfterSetCulture() { }
        public virtual void OnSystemThemeChanged(bool visualStylesEnabled) { }

        protected virtual string GetLocalizedString(string id) { return id; }

        /// <summary>Re-applies the form's resources in the current UI culture to the form and its controls.</summary>
        protected void ApplyCultureForAll(Form form)
        {
            ApplyCultureForOne(form, true);
        }

        /// <summary>Re-applies one control's resources, found under its name, and with children true those of the controls it holds.</summary>
        protected void ApplyCultureForOne(Control control, bool children)
        {
            ApplyCulture(new ComponentResourceManager(GetType()), control, children);
        }

        private void ApplyCulture(ComponentResourceManager resources, Control control, bool children)
        {
            try { resources.ApplyResources(control, control == this ? "$this" : control.Name, Thread.CurrentThread.CurrentUICulture); }
            catch (System.Resources.MissingManifestResourceException) { return; }
            if (children)
                foreach (Control child in control.Controls)
                    ApplyCulture(resources, child, true);
        }
    }

    /// <summary>Keeps the forms that follow the culture; ApplyCultureForAll(null) applies the one
    /// WriteCurrentCulture stored, if any, else reapplies the current one.</summary>
    public class LocalizationManager : ILocalizedFormList
    {
        private readonly List<ILocalizable> forms = new List<ILocalizable>();

        public string CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture.Name; }
        }

        public void Add(ILocalizable form)
        {
            if (form != null && !forms.Contains(form))
                forms.Add(form);
        }

        public void ApplyCultureForAll(string culture)
        {
            if (culture == null)
                culture = Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.CurrentCulture.ToString(), null);
            if (!string.IsNullOrEmpty(culture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            }
            foreach (ILocalizable form in forms.ToArray())
            {
                form.BeforeSetCulture();
                form.SetCulture(CurrentCulture);
                form.AfterSetCulture();
            }
        }

        /// <summary>The culture is shared by the products, under the manager's key.</summary>
        public void WriteCurrentCulture()
        {
            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.CurrentCulture.ToString(), CurrentCulture);
        }
    }

    public class DvsMain : LocalizableForm
    {
        public static readonly string App_Title_PN = "App_Title";
        public static readonly string DefaultThemeId = "Default";
        public static readonly string CurrentTheme_RN = "CurrentTheme";
        public static readonly string App_TagsEditingEnabled_EN = "App_TagsEditingEnabled";
        public static readonly string UI_EnableAutoTagging_PN = "UI_EnableAutoTagging";

        protected static Logger Log = new Logger(Path.GetFileNameWithoutExtension(Application.ExecutablePath));

        protected LocalizationManager locMgr = new LocalizationManager();
        protected AppProperties propman;
        protected Controller controller;
        protected AppRegistry registry;
        protected ThemeLoader themeLoader;
        protected UpdateChecker updateChecker = new UpdateChecker();
        protected List<string> availableThemes = new List<string>();
        protected string currentTheme, appRegKey, appAsmName, appRoamingPath, defaultOutputFolder, versionStr, Id;
        protected Programs.ID appId;
        protected bool m_bShowOfferScreen, m_bHasShown, m_bVisualStylesEnabled, m_bRunningFirstTimeAfterInstallation;
        protected event SystemThemeChangedHandler SystemThemeChangedEvent;

        private PropsProvider provider;
        private Form splash;

        public DvsMain()
        {
            locMgr.Add(this);
            m_bVisualStylesEnabled = Application.RenderWithVisualStyles;
            FormClosing += OnFormClosing;
            Shown += delegate
            {
                m_bHasShown = true;
                if (splash != null)
                    splash.Close();
                // The window takes the focus from the closed splash; where no window manager
                // hands it over (a bare X display), the form reports its activation itself.
                Activate();
                if (ActiveForm != this)
                    OnActivated(EventArgs.Empty);
            };
        }

        /// <summary>Sets up the app's names, folders, settings and theme, checks the prerequisites and loads the presets.</summary>
        public virtual void Init(bool configurationRequired, bool needToCreateDirs = true)
        {
            appAsmName = GetType().Assembly.GetName().Name;
            Id = Programs.GetProgramID(appAsmName);
            Enum.TryParse(Id, out appId);
            appRegKey = Programs.GetRegKey(Id);
            versionStr = GetType().Assembly.GetName().Version.ToString();
            appRoamingPath = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, appAsmName);
            defaultOutputFolder = FileUtils.GetDvsPath(FileUtils.DvsFolderType.Personal, appAsmName);
            if (needToCreateDirs)
                Directory.CreateDirectory(appRoamingPath);

            string exePath = new Uri(GetType().Assembly.CodeBase).LocalPath, appPath = Path.GetDirectoryName(exePath);
            propman = new AppProperties(exePath);
            controller = new Controller { PropMan = propman };
            registry = new AppRegistry(appRegKey);
            provider = new PropsProvider(new RegistryPropsReader(appRegKey));
            themeLoader = new ThemeLoader(Path.Combine(appPath, "Themes"));
            availableThemes = themeLoader.AvailableThemes();

            m_bRunningFirstTimeAfterInstallation = registry.GetValue(Defs.PN.VersionStr.ToString(), null) == null;
            registry.SetValueSafe(Defs.PN.VersionStr.ToString(), versionStr);

            if (!CheckForPrerequisites())
                throw new ModuleMissingException("Prerequisites are missing.");
            LoadPresets();
        }

        protected virtual void InitProperties() { }
        protected virtual bool LoadPresets() { return true; }
        protected virtual bool CheckForPrerequisites() { return true; }

        protected PropsProvider GetProvider() { return provider; }

        /// <summary>Writes the settings back to the app's registry key.</summary>
        protected virtual void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (provider != null)
                provider.saveTo(new RegistryPropsWriter(appRegKey));
        }

        public virtual void SetSplash(Splash splash)
        {
            this.splash = splash;
        }

        public virtual void SetTheme(bool createBackgrounds)
        {
            string background = Path.Combine(themeLoader.Folder, "background.png");
            if (createBackgrounds && File.Exists(background))
                BackgroundImage = Image.FromFile(background);
        }

        public override void OnSystemThemeChanged(bool visualStylesEnabled)
        {
            m_bVisualStylesEnabled = visualStylesEnabled;
            if (SystemThemeChangedEvent != null)
                SystemThemeChangedEvent(visualStylesEnabled);
        }

        protected string getOutputFolder()
        {
            string folder = provider == null ? null : provider.getString(Defs.PN.OutputFolder.ToString());
            return string.IsNullOrEmpty(folder) ? defaultOutputFolder : folder;
        }

        protected string getInputFileFilter() { return propman["InputFileFilter"]; }

        protected string getAppTitle()
        {
            return propman != null && propman.ContainsKey(App_Title_PN) ? propman[App_Title_PN] : Programs.GetHumanName(Id);
        }

        protected string getAppTitleWithVersion() { return getAppTitle() + " " + versionStr; }

        protected string GetProfileXmlFileName() { return "Presets.xml"; }

        /// <summary>Shows the progress in the caption.</summary>
        protected void displayProgress(float percent, int index, int count)
        {
            Text = string.Format("{0}% ({1}/{2}) {3}", (int)percent, index + 1, count, getAppTitle());
        }

        /// <summary>Stand-in for the taskbar's progress state.</summary>
        protected void changeProgressState(UIProgressState state) { }

        /// <summary>Stand-in: no sound is played.</summary>
        protected void PlayFinishSound(Functions.FinishSound sound) { }

        /// <summary>Starts the GPU prerequisite check beside the app when its "show" setting is 1.</summary>
        protected void ShowPrerequisiteForm()
        {
            if (Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.ShowPrerequisiteForm.ToString(), 0) != 1)
                return;
            string exe = Path.Combine(propman[Defs.PN.AppPath.ToString()], "PrerequisiteCheck.exe");
            if (File.Exists(exe))
                Process.Start(exe);
        }
    }
}
