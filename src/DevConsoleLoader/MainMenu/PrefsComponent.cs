/*
 * The menu's prefs component: shows the game's PlayerPrefs, read from where the engine keeps them
 * (through FileBasedPrefs' enumeration of the registry key), as KeyValue pairs in a window; Refresh
 * reads them again. SaveAndClear, which Menu calls before it destroys the component, saves the
 * PlayerPrefs and lets the list go.
 */
using System.Collections.Generic;
using DevConsoleLib.PlayerPref;
using DevConsoleLoader.Utils;
using Messages;
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public class PrefsComponent : MonoBehaviour
    {
        private readonly List<KeyValue> prefs = new List<KeyValue>();

        private void Start()
        {
            Refresh();
        }

        private void Refresh()
        {
            prefs.Clear();
            foreach (KeyValuePair<string, object> pair in FileBasedPrefs.ReadUnityPlayerPrefs())
            {
                prefs.Add(KeyValue.Create(pair.Key, pair.Value.ToString()));
            }
        }

        public void SaveAndClear()
        {
            PlayerPrefs.Save();
            prefs.Clear();
        }

        private void OnGUI()
        {
            GUILayout.Window(8, new Rect(20f, 200f, 300f, 300f), DrawWindow, StringTable.XXj41KveaYT(2086),
                new GUILayoutOption[0]);
        }

        private void DrawWindow(int windowId)
        {
            foreach (KeyValue pref in prefs)
            {
                GUILayout.Label(pref.Key + " = " + pref.Value);
            }
            if (GUILayout.Button("Refresh"))
            {
                Refresh();
            }
            GUI.DragWindow();
        }
    }
}
