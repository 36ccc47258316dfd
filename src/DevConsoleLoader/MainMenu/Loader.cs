/*
 * Creates the console's own GameObject, kept across scene loads, and puts the Menu on it. Load is
 * that object: Menu adds its tool components to it and removes them from it.
 */
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public static class Loader
    {
        public static GameObject Load;

        public static void Init()
        {
            Load = new GameObject("DevConsoleLoader");
            Load.AddComponent<Menu>();
            Object.DontDestroyOnLoad(Load);
        }
    }
}
