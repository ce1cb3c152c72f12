/*
 * Starts the desktop application: it sets Windows Forms rendering defaults, runs setup
 * initialization, shows a splash image when it can, and then picks one of two launch paths from a
 * per-program registry integer. A stored 0 hands control to SingleInstanceApp, a Visual Basic
 * application-framework host whose callbacks build the main form, pass it the splash and bring an
 * already running instance forward on a repeat launch. Any other value creates the main form
 * directly and runs it with Application.Run. The splash is shared by both paths and is closed here
 * whenever no main form ends up running, and launch failures either stop quietly or show a modal
 * internal-error dialog.
 */
namespace StartupLauncher {
    internal static partial class ProgramEntry {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartApplication() {
            string[] args = default;
            ProgramEntry.SingleInstanceApp app = default;
            string programName = default;
            FreeAllConverter.Main mainForm = default;
            DVDVideoSoft.Utils.Splash splash = default;
            ApplyVisualStyles();
            // Windows Forms requires the text-rendering default to be set before any window is
            // created, which is why this comes before the splash or any form exists.
            SetCompatibleTextRendering(false);
            InitializeDependencies();
            args = (string[])GetCommandLineArgs();
            app = new ProgramEntry.SingleInstanceApp();
            programName = (string)GetFileNameWithoutExtension(GetUriLocalPath(new System.Uri((string)GetAssemblyCodeBase(GetEntryAssembly()))));
            mainForm = null;
            splash = null;
            try {
                // Any failure here, such as a resource stream that cannot be found or read as a
                // bitmap, is swallowed. Startup then continues with splash left null, and the
                // single-instance host never receives it.
                splash = DVDVideoSoft.Utils.Splash.ShowSplash(programName, new System.Drawing.Bitmap((System.IO.Stream)GetManifestResourceStream(GetTypeFromHandle(typeof(DVDVideoSoft.Resources.CommonData).TypeHandle).Assembly, Resources2.ResourceIds.GetString(10478))));
                // The host must hold the splash before Run is called, because the framework builds
                // the main form through OnCreateMainForm during Run and reads the splash field at
                // that point.
                SetSingleInstanceSplash(app, splash);
            } catch {
            }
            try {
                // The program id comes from the running executable's file name, while programName
                // comes from the entry assembly's code base. The registry lookup depends only on
                // the executable name.
                string exeName = (string)GetFileNameWithoutExtension(GetExecutablePath());
                // Only a read result of 0 takes the single-instance path. Any other value creates
                // the main form here, and that form is run further down, outside this try block.
                if (DVDVideoSoft.Utils.Regedit.ReadInt(false, DVDVideoSoft.Utils.Programs.GetRegKey(DVDVideoSoft.Utils.Programs.GetProgramID(exeName)), DVDVideoSoft.AppFxApi.Defs.PN.AllowMultipleInstances.ToString(), 1) == 0) {
                    // Blocks inside the Visual Basic framework's Run while the single-instance
                    // application is running. mainForm stays null, so after this returns, control
                    // falls through to the final splash close.
                    RunVisualBasicApplication(app, args);
                } else {
                    mainForm = new FreeAllConverter.Main();
                    // The form is only created and given the splash here. Running it is deferred
                    // until after the exception handlers.
                    mainForm.SetSplash(splash);
                }
            } catch (DVDVideoSoft.AppFxApi.CaughtAndHandledException) {
                if ((object)splash != null) {
                    CloseForm(splash);
                }
                // Clearing mainForm ensures nothing is run after a handled failure, and the method
                // ends without further messages.
                mainForm = null;
            } catch (System.Exception ex) {
                if ((object)splash != null) {
                    CloseForm(splash);
                }
                // Builds an internal-error dialog titled with the program's human-readable name,
                // showing the exception message and a link fragment for the program's page.
                DVDVideoSoft.DialogForms.ShowRetCodeForm retCodeForm = new DVDVideoSoft.DialogForms.ShowRetCodeForm(DVDVideoSoft.Utils.Programs.GetHumanName(programName), (string)GetExceptionMessage(ex), DVDVideoSoft.DialogForms.ShowRetCodeForm.Mode.InternalError){ProgramPageUrlSubstring = DVDVideoSoft.Utils.Programs.GetProgramPageUrlSubstring(programName)};
                SetFormIcon(retCodeForm, FreeAllConverter.Properties.Resources.MainIcon);
                // A null owner shows the dialog unparented and blocks until the user closes it.
                retCodeForm.ShowModal((System.Windows.Forms.IWin32Window)null);
            }
            // A directly created main form takes over the message loop, and returning right after
            // Application.Run skips the splash close below, leaving the splash to the form that
            // received it.
            if ((object)mainForm != null) {
                RunMainForm(mainForm);
                return;
            }
            // Reached after the single-instance Run returns or after a failure, so a splash that
            // no form took over does not stay open.
            if ((object)splash != null) {
                CloseForm(splash);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyVisualStyles() {
            System.Windows.Forms.Application.EnableVisualStyles();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool value) {
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies() {
            AppSetup.Initializer.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs() {
            return System.Environment.GetCommandLineArgs();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryAssembly() {
            return System.Reflection.Assembly.GetEntryAssembly();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyCodeBase(object assembly) {
            // CodeBase is a URI string rather than a plain path, which is why the caller wraps it
            // in System.Uri before taking the local path.
            return ((System.Reflection.Assembly)assembly).CodeBase;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUriLocalPath(object uri) {
            return ((System.Uri)uri).LocalPath;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFileNameWithoutExtension(object path) {
            return System.IO.Path.GetFileNameWithoutExtension((string)path);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle handle) {
            return System.Type.GetTypeFromHandle(handle);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream(object assembly, object name) {
            // Returns null when no resource has the given name. The caller's Bitmap constructor
            // then fails inside the swallowed try block.
            return ((System.Reflection.Assembly)assembly).GetManifestResourceStream((string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSingleInstanceSplash(object app, object splash) {
            ((ProgramEntry.SingleInstanceApp)app).SetSplash2((DVDVideoSoft.Utils.Splash)splash);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExecutablePath() {
            return System.Windows.Forms.Application.ExecutablePath;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunVisualBasicApplication(object app, object args) {
            ((Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase)app).Run((string[])args);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseForm(object form) {
            ((System.Windows.Forms.Form)form).Close();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception) {
            return ((System.Exception)exception).Message;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object form, object icon) {
            ((System.Windows.Forms.Form)form).Icon = (System.Drawing.Icon)icon;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunMainForm(object form) {
            // Runs a message loop until the given form closes, so StartApplication does not return
            // until then.
            System.Windows.Forms.Application.Run((System.Windows.Forms.Form)form);
        }
        public partial class SingleInstanceApp : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase {
            /// <summary>
            /// Kept as object and filled by SetSplash2 before Run. It stays null when the splash
            /// could not be shown, in which case OnCreateMainForm skips handing it over.
            /// </summary>
            private object splash;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public SingleInstanceApp() {
                InitializeCore();
                ConfigureInstance(this);
                // With single-instance mode on, a second launch forwards its arguments to the
                // first instance's StartupNextInstance handler instead of opening another main
                // form.
                SetSingleInstance(this, true);
                SetEnableVisualStyles(this, true);
                // Registers the handler that the already running instance invokes when a repeat
                // launch is forwarded to it.
                AddStartupNextInstanceHandler(this, new Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler(OnStartupNextInstance));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SetSplash2(DVDVideoSoft.Utils.Splash value) {
                splash = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void OnStartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs args) {
                // Asks the framework to bring the existing instance's window to the front, and
                // Show then makes sure the main form is visible.
                SetBringToForeground(args, true);
                ShowForm(GetMainForm(this));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnCreateMainForm() {
                // Called by the framework during Run to build the main form. Setting MainForm here
                // is what makes the framework run that form and close the application when it
                // closes.
                SetMainForm(this, new FreeAllConverter.Main());
                // The splash is forwarded only when one was shown, which keeps the single-instance
                // path in line with the direct path, where SetSplash also receives the splash.
                if (splash != null) {
                    (GetMainForm(this) as FreeAllConverter.Main).SetSplash((DVDVideoSoft.Utils.Splash)splash);
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeCore() {
                AppSetup.Initializer.Initialize();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetSingleInstance(object app, bool value) {
                ((ProgramEntry.SingleInstanceApp)app).IsSingleInstance = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetEnableVisualStyles(object app, bool value) {
                ((ProgramEntry.SingleInstanceApp)app).EnableVisualStyles = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddStartupNextInstanceHandler(object app, object handler) {
                ((Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase)app).StartupNextInstance += (Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler)handler;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetBringToForeground(object args, bool value) {
                ((Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs)args).BringToForeground = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetMainForm(object app) {
                // Reads the main form that OnCreateMainForm assigned. The next-instance handler
                // relies on it having run already in the primary instance.
                return ((ProgramEntry.SingleInstanceApp)app).MainForm;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ShowForm(object form) {
                ((System.Windows.Forms.Control)form).Show();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetMainForm(object app, object form) {
                ((ProgramEntry.SingleInstanceApp)app).MainForm = (System.Windows.Forms.Form)form;
            }
        }
    }
}
