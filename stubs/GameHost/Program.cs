/*
 * Stands in for the game: a scene with a main camera, a locked and hidden cursor and a few saved
 * PlayerPrefs, into which it loads plug-ins as BepInEx's chainloader does (every BaseUnityPlugin
 * class marked BepInPlugin is added to a new GameObject kept across scene loads). It then reads
 * commands from standard input until "quit" or its end:
 *   key <KeyCode>        the key goes down in the next frame (e.g. key Backslash)
 *   click <button text>  the button with that text is clicked in the next frame
 *   type <text>          the text is typed into the next frame's first text field
 *   frame [n]            runs n frames (1 if left out), printing what each drew and logged
 * Usage: mono GameHost.exe [plug-in .dll or folder of them; default: DevConsoleLoader.dll beside it]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace GameHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string plugins = args.Length > 0 ? args[0] : Path.Combine(baseDirectory, "DevConsoleLoader.dll");
            GameLoop.Configure("DefaultCompany", "GameStandIn", Path.Combine(baseDirectory, "GameStandIn_Data"));
            StartScene();
            if (LoadPlugins(plugins) == 0)
            {
                Console.Error.WriteLine("no plug-in found in " + plugins);
                return 1;
            }
            Print(GameLoop.TakeOutput());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                int space = line.IndexOf(' ');
                string command = space < 0 ? line : line.Substring(0, space);
                string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
                switch (command)
                {
                    case "":
                        break;
                    case "quit":
                        return 0;
                    case "key":
                        if (Enum.TryParse(argument, true, out KeyCode key))
                        {
                            GameLoop.PressKey(key);
                        }
                        else
                        {
                            Console.WriteLine("unknown key: " + argument);
                        }
                        break;
                    case "click":
                        GameLoop.Click(argument);
                        break;
                    case "type":
                        GameLoop.TypeText(argument);
                        break;
                    case "frame":
                        int count = argument.Length == 0 ? 1 : int.Parse(argument);
                        for (int i = 0; i < count; i++)
                        {
                            Console.WriteLine("--- frame " + (GameLoop.FrameCount + 1));
                            Print(GameLoop.RunFrame());
                        }
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line
                                          + " (key <KeyCode>, click <button text>, type <text>, frame [n], quit)");
                        break;
                }
            }
            return 0;
        }

        /// <summary>What the game has before any plug-in: its camera, its cursor and its saved prefs.</summary>
        private static void StartScene()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", Screen.width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", Screen.height);
            PlayerPrefs.SetFloat("Volume", 0.8f);
            PlayerPrefs.SetString("PlayerName", "Player One");
        }

        /// <summary>As BepInEx's chainloader: each plug-in class goes onto the manager object.</summary>
        private static int LoadPlugins(string path)
        {
            string[] files = Directory.Exists(path) ? Directory.GetFiles(path, "*.dll") : new[] { path };
            GameObject manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            int loaded = 0;
            foreach (string file in files)
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                {
                    object[] marks = type.GetCustomAttributes(typeof(BepInPlugin), false);
                    if (type.IsAbstract || !type.IsSubclassOf(typeof(BaseUnityPlugin)) || marks.Length == 0)
                    {
                        continue;
                    }
                    BepInPlugin plugin = (BepInPlugin)marks[0];
                    Console.WriteLine("[Info   :   BepInEx] Loading [" + plugin.Name + " " + plugin.Version + "]");
                    manager.AddComponent(type);
                    loaded++;
                }
            }
            return loaded;
        }

        private static void Print(List<string> lines)
        {
            foreach (string line in lines)
            {
                Console.WriteLine(line);
            }
        }
    }
}
