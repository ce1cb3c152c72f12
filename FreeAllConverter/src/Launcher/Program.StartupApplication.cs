/*
 * Starts the converter: it shows a splash image, reads a per-program registry value and then
 * either runs the main window directly (several copies may run) or hands control to a
 * single-instance application object. In the single-instance path, a later launch is routed to the
 * running process, which raises and shows its existing window. Main stores the splash on the
 * application object before running it, and OnCreateMainForm passes it to the new main window.
 * Every framework call goes through a small non-inlined helper that takes and returns Object, and
 * callers cast the results back.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Resources;

namespace Launcher
{
    static partial class Program
    {
        public partial class StartupApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
        {
            /// <summary>
            /// Kept as Object and cast back to Splash when read. SetSplash2 sets it before Run, and
            /// OnCreateMainForm reads it once; it stays null if the splash could not be shown.
            /// </summary>
            private Object splash;

            public StartupApplication()
                : base()
            {
                InitializeCore();
                ConfigureInstance(this);
                // With single-instance mode on, Run in a second process forwards its arguments to
                // the first process and then returns, instead of creating a window.
                this.IsSingleInstance = true;
                this.EnableVisualStyles = true;
                this.StartupNextInstance += new Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler(this.OnStartupNextInstance);
            }
            public void SetSplash2(Splash value) { splash = value; }

            /// <summary>
            /// Raised in the first process when another launch is forwarded. It brings the window
            /// to the front and shows it again in case it was hidden.
            /// </summary>
            private void OnStartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs args)
            {
                args.BringToForeground = true;
                (this.MainForm).Show();
            }

            /// <summary>
            /// Called by the framework when Run starts in the first instance. A null splash is
            /// skipped, so startup still works when the splash failed to load.
            /// </summary>
            protected override void OnCreateMainForm()
            {
                this.MainForm = new FreeAllConverter.Main();
                
                if(splash != null)
                {
                    (this.MainForm as FreeAllConverter.Main).SetSplash((Splash)splash);
                }
            }
        }


        /// <summary>
        /// STAThread is required for Windows Forms and its dialogs on this thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        internal static void Main()
        {
            ApplyVisualStyles();
            // Must run before any window is created, so it comes before the splash.
            SetCompatibleTextRendering(false);
            InitializeCore();
            String[] args = (String[])GetCommandLineArgs();
            Program.StartupApplication application = new Program.StartupApplication();
            String programName = (String)GetFileNameWithoutExtension(GetLocalPath(new Uri((String)GetAssemblyCodeBase(GetEntryAssembly()))));
            FreeAllConverter.Main mainForm = null;
            Splash splash = null;

            try
            {
                // Any failure here, such as a missing resource stream or an image that cannot be
                // decoded, is swallowed, and startup continues without a splash.
                splash = Splash.ShowSplash(programName, new Bitmap((Stream)GetManifestResourceStream(GetTypeFromHandle(typeof(CommonData).TypeHandle).Assembly, SplashResources.ResourceReader.GetString(10240))));
                // This must come before RunApplication so that OnCreateMainForm can find the
                // splash.
                SetSplashScreen(application, splash);
            }
            catch
            {
                
            }

            try
            {
                String exeName = (String)GetFileNameWithoutExtension(GetExecutablePath());
                // The setting is looked up under the key for the running executable's name. Any
                // nonzero value takes the multi-instance path; a stored 0 routes through the
                // single-instance application object instead.
                if (Regedit.ReadInt(false, Programs.GetRegKey(Programs.GetProgramID(exeName)), DVDVideoSoft.AppFxApi.Defs.PN.AllowMultipleInstances.ToString(), 1) != 0)
                {
                    // Only created here; it is run after the try block so that errors thrown while
                    // building it reach the error dialog first.
                    mainForm = new FreeAllConverter.Main();
                    mainForm.SetSplash(splash);
                }
                else
                {
                    // Blocks until the application exits, or returns at once when an earlier
                    // instance already owns the session.
                    RunApplication(application, args);
                }
            }
            catch(Exception ex) 
            {
                // The splash is closed first so that it does not cover the modal error dialog.
                if (splash != null)
                {
                    CloseForm(splash);
                }

                DVDVideoSoft.DialogForms.ErrorReportForm errorForm = new DVDVideoSoft.DialogForms.ErrorReportForm(Programs.GetHumanName(programName), (String)GetExceptionMessage(ex));
                errorForm.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(programName);
                SetFormIcon(errorForm, FreeAllConverter.Properties.Resources.MainIcon);
                // Blocks until the user closes the dialog; Main then falls through to the final
                // splash cleanup.
                errorForm.ShowModal(null);
            }

            if(mainForm != null)
            {
                // Application.Run blocks until the main window closes. The splash is not closed
                // here because it was handed to that window.
                RunMainForm(mainForm);
                return;
            }

            // Reached after the single-instance run ends or after an error, so the splash does not
            // outlive startup.
            if(splash != null)
            {
                CloseForm(splash);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyVisualStyles()
        {
            Application.EnableVisualStyles();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool value)
        {
            Application.SetCompatibleTextRenderingDefault(value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeCore()
        {
            Initialization.AppInitializer.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetCommandLineArgs()
        {
            // Element 0 is the program path, followed by the user's arguments.
            return Environment.GetCommandLineArgs();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetEntryAssembly()
        {
            return Assembly.GetEntryAssembly();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetAssemblyCodeBase(Object assembly)
        {
            // A URI string rather than a file path, which is why Main converts it through
            // Uri.LocalPath.
            return ((Assembly)assembly).CodeBase;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetLocalPath(Object uri)
        {
            return ((Uri)uri).LocalPath;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetFileNameWithoutExtension(Object path)
        {
            return Path.GetFileNameWithoutExtension((String)path);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetManifestResourceStream(Object assembly, Object name)
        {   
            // Returns null when the assembly has no resource with that name.
            return ((Assembly)assembly).GetManifestResourceStream((String)name);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSplashScreen(Object application, Object splash)
        {
            ((Program.StartupApplication)application).SetSplash2((Splash)splash);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetExecutablePath()
        {
            return Application.ExecutablePath;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunApplication(Object application, Object args)
        {
            ((Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase)application).Run((String[])args);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseForm(Object form)
        {
            ((Form)form).Close();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetExceptionMessage(Object exception)
        {
            return ((Exception)exception).Message;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(Object form, Object icon)
        {
            ((Form)form).Icon = (Icon)icon;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunMainForm(Object form)
        {
            // Starts the message loop for this thread and returns when the form closes.
            Application.Run((Form)form);
        }
    }
}
