/*
 * Defines the activation form and prepares it before the controls are built. The static
 * constructor computes a machine id from the serial number of the disk that holds the Windows
 * system folder. The instance constructor wires the BackgroundWorker to the handlers in the other
 * partial file. It then applies a UI culture from the command line or the registry, so that
 * InitializeComponent and UpdateInterface load localized text.
 */
using System;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;

using DVDVideoSoft.Utils;
using DVDVideoSoft.Controls;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.SubscriptionMgr2;

namespace PremiumMembershipOffer
{
    public partial class Main : Form
    {
        /// <summary>
        /// Shared by all instances and set once by the static constructor; it is sent to the server
        /// on activation and packed into the request code.
        /// </summary>
        private static string machineHardwareId;
        private string appData;
        private BackgroundWorker bw;
        private SubscriptionMgr subManager;

        public Main()
        {
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = false;
            bw.WorkerSupportsCancellation = false;
            bw.DoWork += new DoWorkEventHandler(WorkFunction);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkCompleted);

            List<string> args = new List<string>();
            // GetCommandLineArgs puts the executable path at index 0, so a culture argument, if
            // present, is at index 1.
            args.InsertRange(0, Environment.GetCommandLineArgs());
            string localeName = null;
            if (args.Count > 1)
            {
                localeName = args[1];
                localeName = localeName.Replace("CULTURE_ARG_PREFIX", "");
            }
            else
            {
                localeName = Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.Manager), Defs.PN.CurrentCulture.ToString(), "DEFAULT_CULTURE");
            }

            // An unsupported or invalid culture name leaves the thread's current culture
            // unchanged.
            if (LocaleUtils.IsSupportedCulture(localeName))
            {
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(localeName);
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(localeName);
                }
                catch { }
            }

            if (string.IsNullOrEmpty(appData))
                appData = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData);

            // Runs after the culture is set so that localized resources resolve in the chosen
            // language.
            InitializeComponent();
            UpdateInterface();
        }

        static Main()
        {
            Main.machineHardwareId = SysUtils.GetDiskSerialNumber(Environment.GetFolderPath(Environment.SpecialFolder.System)).ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (components != null && disposing)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
