/*
 * The menu's tool panel: a button for each tool component on Loader.Load (every MonoBehaviour but
 * the Menu and this panel) that turns the tool off or on again; a tool that is on shows green. Its
 * object marks the panel in the scene.
 */
using Messages;
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public class ToolPanelComponent : MonoBehaviour
    {
        private void Awake()
        {
            new GameObject(StringTable.XXj41KveaYT(2074));
        }

        private void OnGUI()
        {
            GUILayout.Window(7, new Rect(20f, Screen.height - 220f, 240f, 200f), DrawWindow,
                StringTable.XXj41KveaYT(2062), new GUILayoutOption[0]);
        }

        private void DrawWindow(int windowId)
        {
            foreach (MonoBehaviour tool in Loader.Load.GetComponents<MonoBehaviour>())
            {
                if (tool is Menu || tool == this)
                {
                    continue;
                }
                GUI.color = tool.enabled ? Color.green : Color.white;
                if (GUILayout.Button(tool.GetType().Name))
                {
                    tool.enabled = !tool.enabled;
                }
            }
            GUI.color = Color.white;
            GUI.DragWindow();
        }
    }
}
