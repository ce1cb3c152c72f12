// Stand-ins for the framework's small helpers: paths, locales, the disk serial and network settings.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace DVDVideoSoft.Utils
{
    public static partial class FileUtils
    {
        public enum DvsFolderType { AppData, Personal }

        public static string GetDvsPath(DvsFolderType type)
        {
            Environment.SpecialFolder folder = type == DvsFolderType.AppData
                ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.Personal;
            return Path.Combine(Environment.GetFolderPath(folder), "DVDVideoSoft");
        }
    }

    public static partial class LocaleUtils
    {
        /// <summary>True for a specific or neutral culture name that this runtime knows.</summary>
        public static bool IsSupportedCulture(string name)
        {
            try
            {
                return !string.IsNullOrEmpty(name) && CultureInfo.GetCultureInfo(name).Name.Length > 0;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>The two-letter language of a culture, or "" for English, which the sites serve without one.</summary>
        public static string GetDvsLocaleId(string cultureName, bool withDefault)
        {
            string lang = IsSupportedCulture(cultureName) ? CultureInfo.GetCultureInfo(cultureName).TwoLetterISOLanguageName : "en";
            return lang == "en" && !withDefault ? "" : lang;
        }

        public static string FormatDvsStringWithCultureName(string template, bool withDefault, int count)
        {
            string id = GetDvsLocaleId(Thread.CurrentThread.CurrentUICulture.Name, withDefault);
            return string.Format(template, id.Length > 0 ? id + "/" : "", count);
        }
    }

    public static class SysUtils
    {
        /// <summary>A stable number for the volume that holds the path: a hash of its mount point, format and size.</summary>
        public static uint GetDiskSerialNumber(string path)
        {
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? Path.DirectorySeparatorChar.ToString() : path);
            DriveInfo drive = FileUtils.GetDrive(full);
            string text = drive == null ? full : drive.Name + "|" + SafeFormat(drive) + "|" + SafeSize(drive);
            uint hash = 2166136261;
            foreach (char c in text)
                hash = (hash ^ c) * 16777619;
            return hash;
        }

        static string SafeFormat(DriveInfo d) { try { return d.DriveFormat; } catch (Exception) { return ""; } }
        static long SafeSize(DriveInfo d) { try { return d.TotalSize; } catch (Exception) { return 0; } }
    }

    public static class NetUtils
    {
        public enum ProxyConfiguration { NoProxy = 0, SystemProxy = 1, ManualProxy = 2 }

        public static void OpenStoreUrl()
        {
            Process.Start(DvsUrls.StoreUrl);
        }
    }

    public static class DvsUrls
    {
        public const string CompanyWwwRoot = "http://www.company.example";
        public const string CompanyRootUrl = CompanyWwwRoot + "/";
        public const string CompanyRedirectUrlTemplate = CompanyRootUrl + "{0}";
        public const string StoreUrl = CompanyRootUrl + "store";
    }
}
