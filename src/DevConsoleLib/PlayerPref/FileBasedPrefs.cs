/*
 * Exports the game's PlayerPrefs to files and imports them back. ReadUnityPlayerPrefs reads every
 * value under the registry key where the engine keeps them on Windows (HKEY_CURRENT_USER\Software\
 * <companyName>\<productName>, each value named key + "_h" + a hash); EnumUnityPlayerPrefs puts
 * them into keyValuePairs, then writes
 * one file per pref into Application.dataPath/PlayerPrefs: the file is named after the escaped key
 * and holds the kind (int, float or string) on its first line and the value after it. ImportPrefs
 * reads those files back and sets each value through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using UnityEngine;

namespace DevConsoleLib.PlayerPref
{
    public static class FileBasedPrefs
    {
        /// <summary>Each pref's key and its value: an int, a float or a string.</summary>
        public static Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();

        public static string PrefsFolder
        {
            get { return Path.Combine(Application.dataPath, "PlayerPrefs"); }
        }

        /// <summary>The prefs held under the game's registry key, by key.</summary>
        public static Dictionary<string, object> ReadUnityPlayerPrefs()
        {
            Dictionary<string, object> found = new Dictionary<string, object>();
            string keyPath = @"Software\" + Application.companyName + @"\" + Application.productName;
            using (RegistryKey prefs = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (prefs == null)
                {
                    return found;
                }
                foreach (string valueName in prefs.GetValueNames())
                {
                    // Ints are DWORDs, floats the QWORD bits of a double, strings NUL-ended UTF-8.
                    string key = Regex.Replace(valueName, @"_h\d+$", "");
                    object value = prefs.GetValue(valueName);
                    if (value is int)
                    {
                        found[key] = value;
                    }
                    else if (value is long bits)
                    {
                        found[key] = (float)BitConverter.Int64BitsToDouble(bits);
                    }
                    else if (value is byte[] bytes)
                    {
                        found[key] = Encoding.UTF8.GetString(bytes).TrimEnd('\0');
                    }
                }
            }
            return found;
        }

        public static void EnumUnityPlayerPrefs()
        {
            foreach (KeyValuePair<string, object> pair in ReadUnityPlayerPrefs())
            {
                keyValuePairs[pair.Key] = pair.Value;
            }

            Directory.CreateDirectory(PrefsFolder);
            foreach (KeyValuePair<string, object> pair in keyValuePairs)
            {
                string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = pair.Value is float f
                    ? f.ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                File.WriteAllText(Path.Combine(PrefsFolder, Uri.EscapeDataString(pair.Key)), kind + "\n" + text);
            }
        }

        public static void ImportPrefs()
        {
            if (!Directory.Exists(PrefsFolder))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(PrefsFolder))
            {
                string key = Uri.UnescapeDataString(Path.GetFileName(file));
                string[] parts = File.ReadAllText(file).Split(new[] { '\n' }, 2);
                string text = parts.Length > 1 ? parts[1] : "";
                switch (parts[0])
                {
                    case "int":
                        keyValuePairs[key] = int.Parse(text, CultureInfo.InvariantCulture);
                        PlayerPrefs.SetInt(key, (int)keyValuePairs[key]);
                        break;
                    case "float":
                        keyValuePairs[key] = float.Parse(text, CultureInfo.InvariantCulture);
                        PlayerPrefs.SetFloat(key, (float)keyValuePairs[key]);
                        break;
                    case "string":
                        keyValuePairs[key] = text;
                        PlayerPrefs.SetString(key, text);
                        break;
                }
            }

            PlayerPrefs.Save();
        }
    }
}
