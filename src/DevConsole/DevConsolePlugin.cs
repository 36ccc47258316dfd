/*
 * The plug-in class that BepInEx's chainloader finds and adds to its manager object. Its Awake sets
 * the console going by having Loader create the object that holds the menu.
 */
using BepInEx;
using DevConsoleLoader.MainMenu;

namespace DevConsole
{
    [BepInPlugin("DevConsoleLoader", "DevConsole", "1.0.0")]
    public class DevConsolePlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            Loader.Init();
        }
    }
}
