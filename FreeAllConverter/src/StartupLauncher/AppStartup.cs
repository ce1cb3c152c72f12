/*
 * Starts the converter's desktop UI. It shows a splash image if one can be loaded, then reads a
 * registry setting to choose between running through a single-instance application host and
 * creating the main form directly. Under the single-instance host, a second launch brings the
 * running window forward instead of opening another. Startup errors close the splash; a handled
 * exception ends quietly, and any other exception shows an internal-error dialog. The splash is
 * passed to whichever path creates the main form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace StartupLauncher {
  internal static partial class AppStartup {
    internal static void RunStartupSequence() {

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      string[] args = Environment.GetCommandLineArgs();
      SingleInstanceApplication application = new SingleInstanceApplication();
      var ProgramId = Path.GetFileNameWithoutExtension(new System.Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase).LocalPath);
      FreeAllConverter.Main mainForm = null;
      DVDVideoSoft.Utils.Splash splash = null;

      // Splash
      try {
          // Any failure while loading or showing the splash is swallowed, so startup continues
          // with splash left null.
          var assembly = typeof(DVDVideoSoft.Resources.CommonData).Assembly;
          Stream stream = assembly.GetManifestResourceStream(DVDVideoSoft.Utils.BrandInfo.ResPath + "splash.jpg");
          Bitmap bmp = new Bitmap(stream);
          splash = DVDVideoSoft.Utils.Splash.ShowSplash(ProgramId, bmp);
          application.SetSplash2(splash);
      }
      catch {
      }

      try {
          string exeName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
          // When the stored value is 0, startup goes through the single-instance host, whose Run
          // creates and runs the form itself and leaves mainForm null. Any other value builds the
          // form here.
          if (DVDVideoSoft.Utils.Regedit.ReadInt(false, DVDVideoSoft.Utils.Programs.GetRegKey(DVDVideoSoft.Utils.Programs.GetProgramID(exeName)), DVDVideoSoft.AppFxApi.Defs.PN.AllowMultipleInstances.ToString(), 1) == 0) {
              application.Run(args);
          } else {
              mainForm = new FreeAllConverter.Main();
              mainForm.SetSplash(splash);
          }
      }
      catch (DVDVideoSoft.AppFxApi.CaughtAndHandledException) {
          // A handled exception only closes the splash, and no dialog is shown.
          if (splash != null) {
              splash.Close();
          }
          mainForm = null;
      }
      catch (Exception ex) {
          if (splash != null) {
              splash.Close();
          }
          // Other exceptions are reported with their message in a modal internal-error dialog.
          DVDVideoSoft.DialogForms.ShowRetCodeForm retCodeForm = new DVDVideoSoft.DialogForms.ShowRetCodeForm(DVDVideoSoft.Utils.Programs.GetHumanName(ProgramId), ex.Message, DVDVideoSoft.DialogForms.ShowRetCodeForm.Mode.InternalError);
          retCodeForm.ProgramPageUrlSubstring = DVDVideoSoft.Utils.Programs.GetProgramPageUrlSubstring(ProgramId);
          retCodeForm.Icon = FreeAllConverter.Properties.Resources.MainIcon;
          retCodeForm.ShowModal(null);
      }

      // Only the direct-creation path leaves mainForm set, so the message loop runs here for that
      // case alone.
      if (mainForm != null) {
        Application.Run(mainForm);
        return;
      }
      // On the other paths the splash is closed in case it is still open.
      if(splash != null)
      {
        splash.Close();
      }

    }

    public partial class SingleInstanceApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        public SingleInstanceApplication()
        {
            InitializeInstance(this);
            // With IsSingleInstance set, a later launch raises StartupNextInstance in the already
            // running process.
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
            this.StartupNextInstance += new Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler(this_StartupNextInstance);
        }

        /// <summary>
        /// Kept as object and cast back in OnCreateMainForm; SetSplash2 must be called before Run
        /// for the form to receive it.
        /// </summary>
        private object _splash;
        public void SetSplash2(DVDVideoSoft.Utils.Splash splash)
        {
            _splash = splash;
        }

        void this_StartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
        {
            // Called when application is already running and the user tries to start it again.
            // Exactly what we need here is to show window of running instance
            // and terminate current. See the WindowsFormsApplicationBase.OnStartupNextInstance method.
            e.BringToForeground = true;
            // Show makes the main form visible again if it is hidden.
            this.MainForm.Show();
        }

        protected override void OnCreateMainForm()
        {
            // The framework calls this during Run to build the form that the host runs.
            MainForm = new FreeAllConverter.Main();
            if(_splash != null)
            {
                (MainForm as FreeAllConverter.Main).SetSplash((DVDVideoSoft.Utils.Splash)_splash);
            }
        }
    }
  }
}
