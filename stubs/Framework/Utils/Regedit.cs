// Stand-in for the framework's registry helper, over Microsoft.Win32.Registry (Mono keeps it in files).
using Microsoft.Win32;

namespace DVDVideoSoft.Utils
{
    public static class Regedit
    {
        static RegistryKey Root(bool localMachine)
        {
            return localMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        public static object ReadValue(bool localMachine, string key, string name, object defaultValue)
        {
            using (RegistryKey k = Root(localMachine).OpenSubKey(key))
                return k == null ? defaultValue : k.GetValue(name, defaultValue);
        }

        public static string ReadString(bool localMachine, string key, string name, string defaultValue)
        {
            object value = ReadValue(localMachine, key, name, null);
            return value == null ? defaultValue : value.ToString();
        }

        public static int ReadInt(bool localMachine, string key, string name, int defaultValue)
        {
            int result;
            return int.TryParse(ReadString(localMachine, key, name, null), out result) ? result : defaultValue;
        }

        public static void WriteValue(bool localMachine, string key, string name, object value)
        {
            using (RegistryKey k = Root(localMachine).CreateSubKey(key))
                k.SetValue(name, value);
        }
    }
}
