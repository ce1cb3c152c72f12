// Stand-in for the framework's settings: the app's properties, the registry-backed provider and the log.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace DVDVideoSoft.Utils
{
    public interface IPropsCache
    {
        T get<T>(string name, T defaultValue = default(T));
        void set(string name, object value);
    }

    public interface IPropsSaveToHelper
    {
        void addStorableValue(string name, object defaultValue);
        void saveTo(RegistryPropsWriter writer);
    }

    public class RegistryPropsReader
    {
        public RegistryPropsReader(string key) { Key = key; }
        public string Key { get; private set; }

        public object Read(string name)
        {
            return Regedit.ReadValue(false, Key, name, null);
        }
    }

    public class RegistryPropsWriter
    {
        public RegistryPropsWriter(string key) { Key = key; }
        public string Key { get; private set; }

        public void Write(string name, object value)
        {
            Regedit.WriteValue(false, Key, name, value is bool ? ((bool)value ? 1 : 0) : value);
        }
    }

    /// <summary>Settings read from the registry on first use and kept in memory; the storable ones are written back by saveTo.</summary>
    public class PropsProvider : IPropsCache, IPropsSaveToHelper
    {
        private readonly RegistryPropsReader reader;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<string> storable = new List<string>();

        public PropsProvider(RegistryPropsReader reader)
        {
            this.reader = reader;
        }

        public bool containsKey(string name)
        {
            return Lookup(name) != null;
        }

        private object Lookup(string name)
        {
            object value;
            if (!values.TryGetValue(name, out value) && reader != null && (value = reader.Read(name)) != null)
                values[name] = value;
            return value;
        }

        public T get<T>(string name, T defaultValue = default(T))
        {
            object value = Lookup(name);
            if (value == null)
                return defaultValue;
            if (value is T)
                return (T)value;
            try
            {
                if (typeof(T) == typeof(bool))
                    return (T)(object)FormattingFunctions.IsTrueValue(value.ToString());
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public T Get<T>(string name, T defaultValue)
        {
            return get(name, defaultValue);
        }

        public int getInt(string name) { return get(name, 0); }
        public string getString(string name) { return get<string>(name, null); }

        public void set(string name, object value)
        {
            values[name] = value;
        }

        /// <summary>Marks a value to be saved, with the default used while none is stored.</summary>
        public void addStorableValue(string name, object defaultValue)
        {
            if (!storable.Contains(name))
                storable.Add(name);
            if (Lookup(name) == null)
                values[name] = defaultValue;
        }

        public void saveTo(RegistryPropsWriter writer)
        {
            foreach (string name in storable)
            {
                object value = Lookup(name);
                if (value != null)
                    writer.Write(name, value);
            }
        }
    }

    /// <summary>The app's properties: its exe.config appSettings, plus AppPath (the exe's folder).</summary>
    public class AppProperties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public AppProperties(string exePath)
        {
            foreach (KeyValueConfigurationElement e in ConfigurationManager.OpenExeConfiguration(exePath).AppSettings.Settings)
                values[e.Key] = e.Value;
            values[AppFxApi.Defs.PN.AppPath.ToString()] = Path.GetDirectoryName(exePath);
        }

        public string this[string name]
        {
            get { string value; return name != null && values.TryGetValue(name, out value) ? value : null; }
            set { values[name] = value; }
        }

        public bool ContainsKey(string name)
        {
            return name != null && values.ContainsKey(name);
        }

        /// <summary>Creates the object whose type the property names, or null.</summary>
        public object GetCodeObject(string name)
        {
            Type type = ContainsKey(name) ? Type.GetType(this[name]) : null;
            return type == null ? null : Activator.CreateInstance(type);
        }
    }

    public class Controller
    {
        public AppProperties PropMan { get; set; }
    }

    /// <summary>The app's own registry key.</summary>
    public class AppRegistry
    {
        private readonly string key;
        public AppRegistry(string key) { this.key = key; }

        public string GetValue(string name, string defaultValue)
        {
            return Regedit.ReadString(false, key, name, defaultValue);
        }

        public void SetValueSafe(string name, string value)
        {
            try { Regedit.WriteValue(false, key, name, value); }
            catch (Exception) { }
        }
    }

    /// <summary>A log file per program under the app-data folder; the level (1 error … 5 trace) is the registry's Logger\LogLevel.</summary>
    public class Logger
    {
        private readonly int level;
        private readonly string file;

        public Logger(string name)
        {
            level = Regedit.ReadInt(false, Path.Combine(Programs.DVS_REG_ROOT, AppFxApi.Defs.PN.Logger.ToString()), AppFxApi.Defs.PN.LogLevel.ToString(), 4);
            file = Path.Combine(LogFolder, name + ".log");
            try { Directory.CreateDirectory(LogFolder); }
            catch (Exception) { }
        }

        public static string LogFolder
        {
            get { return Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), "Logs"); }
        }

        public bool IsErrorEnabled { get { return level >= 1; } }
        public bool IsWarningEnabled { get { return level >= 2; } }
        public bool IsInfoEnabled { get { return level >= 3; } }
        public bool IsDebugEnabled { get { return level >= 4; } }
        public bool IsTraceEnabled { get { return level >= 5; } }

        public void Error(string text) { if (IsErrorEnabled) Write("ERROR", text); }
        public void Warning(string text) { if (IsWarningEnabled) Write("WARN", text); }
        public void Info(string text) { if (IsInfoEnabled) Write("INFO", text); }
        public void Debug(string text) { if (IsDebugEnabled) Write("DEBUG", text); }
        public void Trace(string text) { if (IsTraceEnabled) Write("TRACE", text); }

        private void Write(string kind, string text)
        {
            try
            {
                lock (this)
                    File.AppendAllText(file, string.Format("{0:u} {1} {2}{3}", DateTime.Now, kind, text, Environment.NewLine));
            }
            catch (Exception) { }
        }
    }
}
