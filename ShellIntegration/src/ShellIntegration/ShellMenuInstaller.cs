/*
 * Runs a command-line tool that installs or removes one product's shell context menu and returns a
 * numeric result code. Run sets up Windows Forms rendering and hooks up the embedded assembly
 * resolver. It then scans the arguments for an install switch, an uninstall switch and an ID
 * switch followed by its value. The value must parse as an integer that Programs has a name for,
 * and the matching WinContextMenu is then installed, uninstalled or both, in that order; each
 * failed check returns its own code at once, and 0 means every requested step succeeded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DVDVideoSoft.Utils;

namespace ShellIntegration
{
    internal static class ShellMenuInstaller
    {
        /// <summary>
        /// The checks run in the order missing ID, no action, unparsable ID, unknown product, so
        /// only the first one that fails is reported.
        /// </summary>
        const int ERR_INVALID_ID = 110;
        const int ERR_UNKNOWN_PRODUCT = 120;
        const int ERR_INSTALL_FAILED = 130;
        const int ERR_UNINSTALL_FAILED = 140;
        const int ERR_NO_PRODUCT_ID = 150;
        const int ERR_NO_ACTION = 160;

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
            // Attaches the embedded-assembly resolver before the WinContextMenu objects below are
            // created.
            RunStartupHook();

            // Get command line 
            valueId = "";
            args = GetCommandLineArgs();

            // Starts at 1 because element 0 of Environment.GetCommandLineArgs is the program
            // itself; each switch has two accepted spellings, compared against the lower-cased
            // argument.
            for (int k = 1; k < args.Length; k++)
            {
                string argument = ToLowerText(args[k]);

                if (StringEquals(argument, Strings.Lookup.GetString(0)) ||
                    StringEquals(argument, Strings.Lookup.GetString(8)))
                {
                    install = true;
                }
                else if (StringEquals(argument, Strings.Lookup.GetString(16)) ||
                         StringEquals(argument, Strings.Lookup.GetString(24)))
                {
                    uninstall = true;
                }
                else if (StringEquals(argument, Strings.Lookup.GetString(32)) ||
                         StringEquals(argument, Strings.Lookup.GetString(44)))
                {
                    // An ID switch given as the last argument has no value after it, so it is
                    // ignored. If no other ID was given, the run returns ERR_NO_PRODUCT_ID.
                    if (k < args.Length - 1)
                    {
                        valueId = args[k + 1];
                        // Skips the value so it isn't read as a switch, and with a repeated ID
                        // switch the last value wins. Example: {exe, <id switch>, "12", <install
                        // switch>} sets valueId to "12" and install to true.
                        k++;
                    }
                }
            }

            // Checked before the action, so a run with neither an ID nor a switch returns
            // ERR_NO_PRODUCT_ID, not ERR_NO_ACTION.
            if (IsNullOrEmptyText(valueId))
                return ERR_NO_PRODUCT_ID;

            if (!install && !uninstall)
                return ERR_NO_ACTION;

            // Load program ID
            Programs.ID id = Programs.ID.Unknown;
            try
            {
                // A non-numeric or out-of-range value throws here and maps to ERR_INVALID_ID.
                int value = ParseId(valueId);
                string name = GetProgramName((Programs.ID)value);

                // A number with no product name stays Unknown and yields ERR_UNKNOWN_PRODUCT.
                if (!IsNullOrEmptyText(name))
                    id = (Programs.ID)value;
            }
            catch (System.Exception)
            {
                errorCode = ERR_INVALID_ID;
            }

            if (errorCode != 0)
                return errorCode;

            if (id == Programs.ID.Unknown)
                return ERR_UNKNOWN_PRODUCT;

            // Both switches may be given together; install runs first, then uninstall, each with
            // its own menu object.
            if (install)
            {
                try
                {
                    WinContextMenu menu = new WinContextMenu(id);
                    bool ok = InstallMenu(menu);

                    if (!ok)
                        errorCode = ERR_INSTALL_FAILED;
                }
                catch (System.Exception)
                {
                    errorCode = ERR_INSTALL_FAILED;
                }
            }

            // An uninstall failure overwrites an install failure with ERR_UNINSTALL_FAILED, while
            // a successful uninstall leaves an earlier ERR_INSTALL_FAILED in place.
            if (uninstall)
            {
                try
                {
                    WinContextMenu menu = new WinContextMenu(id);
                    bool ok = UninstallMenu(menu);

                    if (!ok)
                        errorCode = ERR_UNINSTALL_FAILED;
                }
                catch (System.Exception)
                {
                    errorCode = ERR_UNINSTALL_FAILED;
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
        internal static string[] GetCommandLineArgs()
        {
            return Environment.GetCommandLineArgs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ToLowerText(object text)
        {
            // ToLower uses the current culture's casing rules.
            return ((string)text).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            // Ordinal, case-sensitive comparison; Run lower-cases the argument before calling
            // this.
            return (string)left == (string)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseId(object valueId)
        {
            // The default integer style allows surrounding whitespace and a leading sign, so " 12"
            // parses as 12 and "-1" reaches the name lookup.
            return int.Parse((string)valueId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetProgramName(Programs.ID id)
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
