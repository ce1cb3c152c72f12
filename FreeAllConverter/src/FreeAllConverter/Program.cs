/*
 * Starts the converter's Windows Forms program: it shows a splash screen, then reads a registry
 * setting to choose how to run the main form. If multiple instances are allowed, a Main form is
 * built and run with a plain message loop; otherwise a single-instance application base runs it,
 * and later launches re-show the existing window. The splash is handed to the main form on either
 * path, and any startup exception closes it and shows an error dialog instead.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows.Forms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.DialogForms;
using FreeAllConverter.Properties;

namespace FreeAllConverter {
    static class Program {
        /// <summary>
        /// Single-instance host: a later launch raises StartupNextInstance in this process instead
        /// of opening a second window.
        /// </summary>
        public class MyApplication : WindowsFormsApplicationBase {
            /// <summary>
            /// Set through SetSplash before Run so that OnCreateMainForm can pass it on; stays null
            /// if the splash failed.
            /// </summary>
            private Splash oSplash;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public MyApplication() {
                this.IsSingleInstance = true;
                this.EnableVisualStyles = true;
                this.StartupNextInstance += new StartupNextInstanceEventHandler(this.ProcessStartupNextInstance);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SetSplash(Splash splash) {
                oSplash = splash;
            }

            #region InstanceProcessing and ProcessStartupNextInstance

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ProcessStartupNextInstance(object sender, StartupNextInstanceEventArgs e) {
                // Activates the running window and shows MainForm again in case it was hidden.
                e.BringToForeground = true;
                this.MainForm.Show();
            }

            #endregion

            /// <summary>
            /// Create our main form
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnCreateMainForm() {
                // Called by the base class during Run, so the splash must already be set for the
                // form to receive it.
                this.MainForm = new Main();
                if (oSplash != null) {
                    (this.MainForm as Main).SetSplash(this.oSplash);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string[] args = Environment.GetCommandLineArgs();

            MyApplication oApplication = new MyApplication();
            // Entry assembly's file name without directory or extension, used for the splash and
            // the error dialog.
            string strExeName = System.IO.Path.GetFileNameWithoutExtension(new Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase).LocalPath);

            Main oMain = null;
            Splash oSplash = null;
            try {
                // Any splash failure is swallowed and startup continues with oSplash null.
                oSplash = Splash.ShowSplash(strExeName, new System.Drawing.Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(DVDVideoSoft.Resources.CommonData.SplashV3)));
                oApplication.SetSplash(oSplash);
            }
            catch {
            }

            try {
                string strProgramID = Programs.GetProgramID(System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath));

                // Nonzero builds Main for the later Application.Run without single-instance
                // handling; zero runs through oApplication, which blocks until the program exits.
                if (Regedit.ReadInt(false, Programs.GetRegKey(strProgramID), DVDVideoSoft.AppFxApi.Defs.PN.AllowMultipleInstances.ToString(), 1) != 0) {
                    oMain = new Main();
                    oMain.SetSplash(oSplash);
                }
                else
                    oApplication.Run(args);
            }
            catch (Exception ex) {
                // Closed first so the error dialog is not hidden behind it.
                if (oSplash != null)
                    oSplash.Close();

                ShowRetCodeForm frm = new ShowRetCodeForm(Programs.GetHumanName(strExeName), ex.Message);
                frm.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(strExeName);
                frm.Icon = Resources.MainIcon;
                frm.ShowModal(null);
            }

            // oMain is set only on the multiple-instance path; otherwise a splash that is still
            // open is closed here.
            if (oMain != null)
                Application.Run(oMain);
            else if (oSplash != null)
                oSplash.Close();
        }
    }
}
