// Stand-in for the framework's Explorer menu installer: a per-user file-class shell key for a product.
using System;
using System.IO;
using Microsoft.Win32;

namespace DVDVideoSoft.Utils
{
    public class WinContextMenu
    {
        public const string ShellKeyRoot = @"Software\Classes\*\shell";
        private readonly Programs.ID id;

        public WinContextMenu(Programs.ID id)
        {
            this.id = id;
        }

        public string KeyPath
        {
            get { return ShellKeyRoot + @"\" + id; }
        }

        /// <summary>The entry names the product and runs its exe, installed beside this program, on the file.</summary>
        public bool Install()
        {
            try
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, id + ".exe");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    key.SetValue("", Programs.GetHumanName(id));
                    using (RegistryKey command = key.CreateSubKey("command"))
                        command.SetValue("", "\"" + exe + "\" \"%1\"");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Uninstall()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
