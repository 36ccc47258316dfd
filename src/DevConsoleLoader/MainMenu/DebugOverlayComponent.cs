/*
 * The menu's debug overlay: a window of figures about the running game, refreshed every frame:
 * frame count and time, screen size and mode, cursor state and the number of live objects. Its
 * object marks the overlay in the scene.
 */
using Messages;
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public class DebugOverlayComponent : MonoBehaviour
    {
        private void Awake()
        {
            new GameObject(StringTable.XXj41KveaYT(2040));
        }

        private void OnGUI()
        {
            GUILayout.Window(6, new Rect(Screen.width - 260f, 20f, 240f, 120f), DrawWindow,
                StringTable.XXj41KveaYT(1996), new GUILayoutOption[0]);
        }

        private void DrawWindow(int windowId)
        {
            GUILayout.Label("frame " + Time.frameCount + ", time " + Time.time.ToString("F2") + " s");
            GUILayout.Label("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed"));
            GUILayout.Label("cursor visible " + Cursor.visible + ", lockState " + Cursor.lockState);
            GUILayout.Label("objects " + FindObjectsOfType<GameObject>().Length);
        }
    }
}
