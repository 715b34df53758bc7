/*
 * Reads and writes per-user settings in the 64-bit view of HKEY_CURRENT_USER, under a key path
 * fixed at construction, with file paths kept in a Files subkey beneath it. Every getter and
 * setter opens the hive, opens or creates the subkey, touches one value and disposes both handles,
 * so no registry handle outlives a call. Three boolean options are cached in nullable fields after
 * their first read, and their setters refresh the cache before writing. Null or empty strings and
 * null ints delete the value rather than store it, so the next read falls back to its default.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MiscUtils;

namespace Lanvedor.Reports.Core
{
    internal class RegistrySettings
    {
        /// <summary>
        /// Path of the application key, relative to HKEY_CURRENT_USER; the private helpers resolve
        /// their values beneath it, and the constructor rejects null.
        /// </summary>
        private string appKey;

        /// <summary>
        /// Registry value names; renaming one leaves any value already stored under the old name
        /// unread.
        /// </summary>
        internal const string VALUENAME_SCHEMA = "schema";
        internal const string VALUENAME_DATA_PATH = "DataPath";
        internal const string VALUENAME_MAP_PATH = "MapPath";
        internal const string VALUENAME_VIEW_INSTALLED = "DisplayInstalledOnly";
        internal const string VALUENAME_AUTO_CHECK = "AutoCheck";
        internal const string VALUENAME_SUPPRESS_GETTING_STARTED = "SuppressGettingStartedWindow";
        internal const string VALUENAME_SKIN = "Skin";
        internal const string VALUENAME_PALETTE = "Palette";
        internal const string VALUENAME_USER = "Username";
        internal const string VALUENAME_HASH = "Hash";
        internal const string VALUENAME_NEWS = "LatestNews";
        internal const string VALUENAME_FIRST_LAUNCH = "FirstLaunch";

        /// <summary>
        /// Files is a subkey below the application key, while the two folder names are the last
        /// segment of the default locations built by GetSubfolder.
        /// </summary>
        internal const string SUBKEY_FILES = "Files";
        internal const string FOLDERNAME_DATA = "Data";
        internal const string FOLDERNAME_MAP = "Map";

        /// <summary>
        /// Caches for the boolean options: null means not yet read, and once loaded, changes made
        /// to the registry elsewhere are not seen.
        /// </summary>
        bool? viewInstalledOnly;
        bool? autoCheck;
        bool? suppressGettingStarted;

        public RegistrySettings(string appKey)
            => this.appKey = appKey ?? throw new ArgumentNullException(nameof(appKey));

        // GENERIC

        internal (string valueName, string value)[] InstalledFiles
        {
            // Pairs each value name under the Files subkey with its string. CreateSubKey makes the
            // subkey on first use, so a fresh profile yields an empty array, and a value that
            // reads back as null maps to an empty string.
            get
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                using (RegistryKey pathsKey = key.CreateSubKey(Path.Combine(appKey, SUBKEY_FILES)))
                {
                    return pathsKey.GetValueNames().Select(name => (name, (string)pathsKey.GetValue(name) ?? string.Empty)).ToArray();
                }
            }
        }

        internal string GetPath(string key)
            => GetStringValue(Path.Combine(appKey, SUBKEY_FILES), key);

        internal void SetPath(string key, string value)
            => SetStringValue(Path.Combine(appKey, SUBKEY_FILES), key, value);

        /// <summary>
        /// A stored DataPath wins; otherwise the default folder is built and created on every read
        /// but never written back, so setting an empty string brings the default back.
        /// </summary>
        internal string DataFilesLocation
        {
            get => GetStringValue(VALUENAME_DATA_PATH) ?? GetSubfolder(FOLDERNAME_DATA);
            set => SetStringValue(VALUENAME_DATA_PATH, value);
        }

        internal string MapFilesLocation
        {
            get => GetStringValue(VALUENAME_MAP_PATH) ?? GetSubfolder(FOLDERNAME_MAP);
            set => SetStringValue(VALUENAME_MAP_PATH, value);
        }

        internal bool ViewInstalledOnly
        {
            // The first read loads and caches the option; the setter puts the new value in the
            // cache and then writes it as DWORD 1 or 0.
            get => viewInstalledOnly ??= GetOption(VALUENAME_VIEW_INSTALLED, false);
            set => SetOption(VALUENAME_VIEW_INSTALLED, (viewInstalledOnly = value).Value);
        }

        internal bool AutoCheckForUpdates
        {
            // Unlike the other two options, this one is on when nothing is stored.
            get => autoCheck ??= GetOption(VALUENAME_AUTO_CHECK, true);
            set => SetOption(VALUENAME_AUTO_CHECK, (autoCheck = value).Value);
        }

        internal bool SuppressGettingStarted
        {
            get => suppressGettingStarted ??= GetOption(VALUENAME_SUPPRESS_GETTING_STARTED, false);
            set => SetOption(VALUENAME_SUPPRESS_GETTING_STARTED, (suppressGettingStarted = value).Value);
        }

        internal string SkinName
        {
            // Falls back to Basic when unset; assigning null or empty deletes the value, so the
            // next read returns Basic again.
            get => GetStringValue(VALUENAME_SKIN) ?? "Basic";
            set => SetStringValue(VALUENAME_SKIN, value);
        }

        internal string PaletteName
        {
            get => GetStringValue(VALUENAME_PALETTE);
            set => SetStringValue(VALUENAME_PALETTE, value);
        }

        internal string UserName
        {
            get => GetStringValue(VALUENAME_USER);
            set => SetStringValue(VALUENAME_USER, value);
        }

        internal string Hash
        {
            get => GetStringValue(VALUENAME_HASH);
            set => SetStringValue(VALUENAME_HASH, value);
        }

        internal int LatestNews
        {
            // Integer settings are DWORDs read as 0 when absent; their setters always write,
            // because a plain int never becomes a null int?.
            get => GetIntValue(VALUENAME_NEWS, 0);
            set => SetIntValue(VALUENAME_NEWS, value);
        }

        internal int SparklineStyle
        {
            get => GetIntValue("SparklineStyle", 0);
            set => SetIntValue("SparklineStyle", value);
        }

        internal int FirstLaunchDate
        {
            get => GetIntValue(VALUENAME_FIRST_LAUNCH, 0);
            set => SetIntValue(VALUENAME_FIRST_LAUNCH, value);
        }

        // HELPERS

        private bool GetOption(string valueName, bool defaultValue)
        {
            // An absent value takes the default, and any stored nonzero number counts as true, so
            // 2 reads as true; a value that isn't a DWORD fails the int? cast. The local appKey
            // shadows the field, hence this.appKey.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey appKey = key.CreateSubKey(this.appKey))
            {
                return ((int?)appKey.GetValue(valueName) ?? (defaultValue ? 1 : 0)) != 0;
            }
        }

        private void SetOption(string valueName, bool value)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey appKey = key.CreateSubKey(this.appKey))
                appKey.SetValue(valueName, value ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Here key is a path relative to HKEY_CURRENT_USER, not to the application key, and
        /// defaultValue applies only when the value is missing.
        /// </summary>
        public string GetStringValue(string key, string valueName, string defaultValue)
            => GetStringValue(key, valueName) ?? defaultValue;

        private string GetStringValue(string valueName)
            => GetStringValue(appKey, valueName);

        private string GetStringValue(string key, string valueName)
        {
            // Reads also go through CreateSubKey, so reading under a missing key creates it empty
            // and returns null.
            using (RegistryKey mainKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey subKey = mainKey.CreateSubKey(key))
                return (string)subKey.GetValue(valueName);
        }

        private void SetStringValue(string valueName, string value)
            => SetStringValue(appKey, valueName, value);

        /// <summary>
        /// Null or empty deletes the value; existence is checked first because DeleteValue throws
        /// when the name is absent.
        /// </summary>
        public void SetStringValue(string key, string valueName, string value)
        {
            using (RegistryKey mainKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey subKey = mainKey.CreateSubKey(key))
                if (String.IsNullOrEmpty(value))
                {
                    if (subKey.GetValue(valueName) != null)
                        subKey.DeleteValue(valueName);
                }
                else
                    subKey.SetValue(valueName, value, RegistryValueKind.String);
        }

        private int GetIntValue(string valueName, int defaultValue)
            => GetIntValue(valueName) ?? defaultValue;

        /// <summary>
        /// Returns null when the value is absent; a value that isn't an integer fails the cast.
        /// </summary>
        private int? GetIntValue(string valueName)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey appKey = key.CreateSubKey(this.appKey))
                return (int?)appKey.GetValue(valueName);
        }

        /// <summary>
        /// Null deletes the value, with the same existence check as the string setter; anything
        /// else is written as a DWORD.
        /// </summary>
        private void SetIntValue(string valueName, int? value)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey appKey = key.CreateSubKey(this.appKey))
                if (value == null)
                {
                    if (appKey.GetValue(valueName) != null)
                        appKey.DeleteValue(valueName);
                }
                else
                    appKey.SetValue(valueName, value, RegistryValueKind.DWord);
        }

        private string GetSubfolder(string foldername)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torneren Data&Maps", foldername);
            // Creates the default folder under the roaming application-data folder, then returns
            // the path. For example, passing "Data" yields "<AppData>\Torneren Data&Maps\Data".
            return Util.Callback(folder, dir => Directory.CreateDirectory(dir));
        }
    }
}
