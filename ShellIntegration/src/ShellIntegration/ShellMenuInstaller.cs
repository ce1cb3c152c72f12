using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DVDVideoSoft.Utils;

namespace ShellIntegration
{
    internal static class ShellMenuInstaller
    {
        /// <summary>
        /// Result codes returned by Run; 0 means every requested action succeeded.
        /// </summary>
        const int ERR_LOGIC_ERROR = 110;
        const int ERR_EXCEPTION = 120;
        const int ERR_EXCEPTION2 = 130;
        const int ERR_EXCEPTION3 = 140;
        const int ERR_EXCEPTION4 = 150;
        const int ERR_EXCEPTION5 = 160;

        /// <summary>
        /// Parses the switches, checks that a product ID was given and names a known product, then
        /// adds and/or removes the Explorer menu entries. Returns 0 or one of the ERR_ codes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]  // Entry point
        internal static int Run()
        {
            int errorCode = 0;
            bool install = false;
            bool uninstall = false;
            string valueId;
            string[] args;

            EnableVisualStyles();
            SetCompatibleTextRendering(false);
            RunStartupHook();

            // Get command line 
            valueId = "";
            // GetCommandLineArgs puts the executable path at index 0, so the loop starts at 1.
            args = (string[])GetCommandLineArgs();

            for (int k = 1; k < args.Length; k++)
            {
                // Switches are lowered, so they match in any case. The value after the ID switch
                // is taken from the raw args and keeps its case.
                string keyValue = (string)ToLowerText(args[k]);

                if (StringEquals(keyValue, Strings.Lookup.GetString(0)) ||
                    StringEquals(keyValue, Strings.Lookup.GetString(8)))
                {
                    install = true;
                }
                else if (StringEquals(keyValue, Strings.Lookup.GetString(16)) ||
                         StringEquals(keyValue, Strings.Lookup.GetString(24)))
                {
                    uninstall = true;
                }
                else if (StringEquals(keyValue, Strings.Lookup.GetString(32)) ||
                         StringEquals(keyValue, Strings.Lookup.GetString(44)))
                {
                    // An ID switch given as the last argument has no value after it, so it is
                    // ignored. If no other ID was given, the run returns ERR_EXCEPTION4.
                    if (k < args.Length - 1)
                    {
                        valueId = args[k + 1];
                        // Skip the value so it is not itself tested as a switch.
                        k++;
                    }
                }
            }

            if (IsNullOrEmptyText(valueId))
                return ERR_EXCEPTION4;

            if (!install && !uninstall)
                return ERR_EXCEPTION5;

            // Load program ID
            Programs.ID id = Programs.ID.Unknown;
            try
            {
                // A non-numeric or out-of-range value throws here and maps to ERR_LOGIC_ERROR.
                int value = ParseId(valueId);
                string name = (string)GetProgramName((Programs.ID)value);

                // A number with no product name stays Unknown and yields ERR_EXCEPTION.
                if (!IsNullOrEmptyText(name))
                    id = (Programs.ID)value;
            }
            catch (System.Exception)
            {
                errorCode = ERR_LOGIC_ERROR;
            }

            if (errorCode != 0)
                return errorCode;

            if (id == Programs.ID.Unknown)
                return ERR_EXCEPTION;

            // Both switches may be given. Install then runs first and uninstall second, and an
            // uninstall failure overwrites any install error code.
            if (install)
            {
                try
                {
                    WinContextMenu menu = new WinContextMenu(id);
                    bool ok = InstallMenu(menu);

                    if (!ok)
                        errorCode = ERR_EXCEPTION2;
                }
                catch (System.Exception)
                {
                    errorCode = ERR_EXCEPTION2;
                }
            }

            if (uninstall)
            {
                try
                {
                    WinContextMenu menu = new WinContextMenu(id);
                    bool ok = UninstallMenu(menu);

                    if (!ok)
                        errorCode = ERR_EXCEPTION3;
                }
                catch (System.Exception)
                {
                    errorCode = ERR_EXCEPTION3;
                }
            }

            return errorCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnableVisualStyles()
        {
            Application.EnableVisualStyles();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool enable)
        {
            Application.SetCompatibleTextRenderingDefault(enable);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunStartupHook()
        {
            AssemblyResolver.EmbeddedAssemblyLoader.Initialize();
        }


        // Wrappers for NoInlining calls
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs()
        {
            return Environment.GetCommandLineArgs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object valueId)
        {
            return ((string)valueId).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            return (string)left == (string)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object valueId)
        {
            return string.IsNullOrEmpty((string)valueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseId(object valueId)
        {
            return int.Parse((string)valueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProgramName(Programs.ID id)
        {
            return Programs.GetHumanName(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InstallMenu(object menu)
        {
            return ((WinContextMenu) menu).Install();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool UninstallMenu(object menu)
        {
            return ((WinContextMenu) menu).Uninstall();
        }
    }
}
