/*
 * Stands in for Unity's PlayerPrefs as the engine keeps them on Windows: values under the current
 * user's registry key Software\<companyName>\<productName>, each named key + "_h" + a hash of the
 * key, ints as DWORD, floats as the QWORD bits of a double, strings as NUL-ended UTF-8 binary.
 * Mono emulates the registry in files under ~/.mono/registry. Each set is recorded for the host.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Win32;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>The registry key (under HKEY_CURRENT_USER) holding the game's prefs.</summary>
        internal static string RegistryKeyPath
        {
            get { return @"Software\" + Application.companyName + @"\" + Application.productName; }
        }

        /// <summary>The registry value name of a key: the key, "_h" and its djb2 (xor) hash.</summary>
        internal static string ValueName(string key)
        {
            uint hash = 5381;
            foreach (char c in key)
            {
                hash = (hash * 33) ^ c;
            }
            return key + "_h" + hash.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Write(key, value, RegistryValueKind.DWord, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Write(key, BitConverter.DoubleToInt64Bits(value), RegistryValueKind.QWord,
                value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Write(key, Encoding.UTF8.GetBytes(value + "\0"), RegistryValueKind.Binary, "\"" + value + "\"");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Read(key) is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Read(key) is long l ? (float)BitConverter.Int64BitsToDouble(l) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Read(key) is byte[] bytes ? Encoding.UTF8.GetString(bytes).TrimEnd('\0') : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            using (RegistryKey prefs = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
            {
                prefs.DeleteValue(ValueName(key), false);
            }
        }

        /// <summary>Values are written as they are set, so there is nothing left to flush.</summary>
        public static void Save()
        {
        }

        private static void Write(string key, object value, RegistryValueKind kind, string shown)
        {
            using (RegistryKey prefs = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
            {
                prefs.SetValue(ValueName(key), value, kind);
            }
            GameLoop.Record("pref \"" + key + "\" = " + shown);
        }

        private static object Read(string key)
        {
            using (RegistryKey prefs = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
            {
                return prefs?.GetValue(ValueName(key));
            }
        }
    }
}
