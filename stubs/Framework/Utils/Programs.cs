// Stand-in for the framework's product table: ids, names and registry keys of the products.
using System;
using System.IO;

namespace DVDVideoSoft.Utils
{
    public static partial class Programs
    {
        public const string DVS_REG_KEY = @"Software\DVDVideoSoft";
        public const string DVS_REG_ROOT = DVS_REG_KEY;

        public enum ID
        {
            Unknown = 0,
            Manager = 1,
            FreeAllConverter = 2,
            FreeAudioCDBurner = 3,
            Free3GPVideoConverter = 4,
            FreeAVIVideoConverter = 5,
            FreeVideoToTabletPCConverter = 6,
            FreeVideoToiPhoneConverter = 7,
            FreeDVDVideoConverter = 8,
        }

        /// <summary>The product's name, or "" for a number that names no product.</summary>
        public static string GetHumanName(ID id)
        {
            return id != ID.Unknown && Enum.IsDefined(typeof(ID), id) ? id.ToString() : "";
        }

        public static string GetRegKey(ID id)
        {
            return GetRegKey(id.ToString());
        }

        public static string GetRegKey(string programId)
        {
            return DVS_REG_KEY + @"\" + programId;
        }

        /// <summary>The installed exe of a product, as its AppPath value records it; "" when not installed.</summary>
        public static string GetAppPath(string programId)
        {
            string folder = Regedit.ReadString(false, GetRegKey(programId), "AppPath", "");
            return string.IsNullOrEmpty(folder) ? "" : Path.Combine(folder, programId + ".exe");
        }
    }
}
