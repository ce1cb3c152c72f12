/*
 * Starts the converter's main window. It first shows a splash screen built from an embedded
 * bitmap, then reads a registry setting to choose between single-instance startup through the
 * Visual Basic application framework and a plain WinForms message loop. Whichever path creates the
 * main form receives the splash. An exception during startup closes the splash; an unexpected one
 * is shown in an internal-error dialog, and the method returns without running a form.
 */
using System;
using System.Windows.Forms;

using DVDVideoSoft.Utils;

namespace Launcher
{
    internal static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        internal static void StartApplication()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            string[] args = System.Environment.GetCommandLineArgs();
            SingleInstanceApplication app = new SingleInstanceApplication();

            // The entry assembly's name is taken from its CodeBase URI converted to a local path;
            // it names the splash and feeds the error dialog's program name and page link.
            string l_sFilenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(new System.Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase).LocalPath);

            FreeAllConverter.Main mainForm = null;
            DVDVideoSoft.Utils.Splash splash = null;

            try {
                // Any failure here is swallowed, so splash stays null and startup continues
                // without it.
                splash = DVDVideoSoft.Utils.Splash.ShowSplash(
                    l_sFilenameWithoutExtension,
                    new System.Drawing.Bitmap(
                        System.Reflection.Assembly.GetAssembly(typeof(DVDVideoSoft.Resources.CommonData)).
                            GetManifestResourceStream(DVDVideoSoft.Resources.ConvertData.SplashScreen)));
                app.SetSplash2(splash);
            }
            catch { }

            try
            {
                string l_sProgramName = System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath);

                // The default of 1 means a missing value takes the multiple-instance branch; only
                // a stored 0 selects single-instance startup.
                if (DVDVideoSoft.Utils.Regedit.ReadInt(false,
                    DVDVideoSoft.Utils.Programs.GetRegKey(Programs.GetProgramID(
                    l_sProgramName)), 
                    DVDVideoSoft.AppFxApi.Defs.PN.AllowMultipleInstances.ToString(), 1) == 0)
                {
                    // This blocks until the single-instance application exits, and mainForm stays
                    // null, so the method returns below instead of running a second loop.
                    app.Run(args);
                }
                else
                {
                    mainForm = new FreeAllConverter.Main();
                    mainForm.SetSplash(splash);
                } //else
            }
            catch (DVDVideoSoft.AppFxApi.CaughtAndHandledException)
            {
                // Application.Run caught CaughtAndHandledException
                if (splash != null)
                    splash.Close();
                mainForm = null;
            }
            catch (System.Exception ex)
            {
                // Application.Run didn't catch last exception
                if (splash != null)
                    splash.Close();

                DVDVideoSoft.DialogForms.ShowRetCodeForm
                    frm = new DVDVideoSoft.DialogForms.ShowRetCodeForm(
                        Programs.GetHumanName(l_sFilenameWithoutExtension),
                        ex.Message,
                        DVDVideoSoft.DialogForms.ShowRetCodeForm.Mode.InternalError);

                frm.ProgramPageUrlSubstring = 
                    DVDVideoSoft.Utils.Programs.GetProgramPageUrlSubstring(l_sFilenameWithoutExtension);

                frm.Icon = FreeAllConverter.Properties.Resources.MainIcon;
                frm.ShowModal();
            } //другой catch

            // Reached with null after the single-instance path finishes or after either catch
            // block.
            if (mainForm == null)
            {
                if (splash != null)
                    splash.Close();
                return;
            }

            System.Windows.Forms.Application.Run(mainForm);
        }

        /// <summary>
        /// Setting IsSingleInstance makes a later launch raise StartupNextInstance in the running
        /// process instead of opening a second window.
        /// </summary>
        public class SingleInstanceApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
        {
            public SingleInstanceApplication()
            {
                this.IsSingleInstance = true;
                this.EnableVisualStyles = true;
                this.StartupNextInstance += new Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler(this.this_StartupNextInstance);
            }

            /// <summary>
            /// The framework calls this during Run, so SetSplash2 must be called before Run for the
            /// splash to reach the form.
            /// </summary>
            protected override void OnCreateMainForm()
            {
                this.MainForm = new FreeAllConverter.Main();
                if (_splash != null)
                    (this.MainForm as FreeAllConverter.Main).SetSplash(_splash);
            } //OnCreateMainForm

            private void this_StartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
            {
                // A repeated launch brings the existing window to the front and shows it again.
                e.BringToForeground = true;
                this.MainForm.Show();
            } //this_StartupNextInstance

            private DVDVideoSoft.Utils.Splash _splash = null;
            public void SetSplash2(DVDVideoSoft.Utils.Splash sp)
            {
                _splash = sp;
            }
            //SetSplash2

        } //class SingleInstanceApplication
    }
}
