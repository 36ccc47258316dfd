/*
 * The menu's object panel: lists every live GameObject as a button; the one clicked is selected
 * and each of its components is shown through ObjectExtensions.Dump, its public properties as
 * "name: value" lines. The panel's object (RectTransform and WindowDragHandler) places its window.
 */
using Messages;
using UnityEngine;
using DevConsoleLoader.Utils;

namespace DevConsoleLoader.MainMenu
{
    public class ObjectPanelComponent : MonoBehaviour
    {
        private RectTransform panel;
        private GameObject selected;

        private void Awake()
        {
            GameObject panelObject = new GameObject(StringTable.XXj41KveaYT(1968), typeof(RectTransform));
            panelObject.AddComponent<WindowDragHandler>();
            panel = (RectTransform)panelObject.transform;
            panel.anchoredPosition = new Vector2(620f, 20f);
        }

        private void OnGUI()
        {
            if (panel == null)
            {
                return;
            }
            Rect rect = new Rect(panel.anchoredPosition.x, panel.anchoredPosition.y, 300f, 500f);
            GUILayout.Window(5, rect, DrawWindow, StringTable.XXj41KveaYT(1946), new GUILayoutOption[0]);
        }

        private void DrawWindow(int windowId)
        {
            foreach (GameObject go in FindObjectsOfType<GameObject>())
            {
                GUI.color = go == selected ? Color.green : Color.white;
                if (GUILayout.Button(go.name))
                {
                    selected = go;
                }
            }
            GUI.color = Color.white;
            if (selected != null)
            {
                foreach (Component component in selected.GetComponents<Component>())
                {
                    if (component == null)
                    {
                        continue;
                    }
                    GUILayout.Label(component.GetType().Name);
                    GUILayout.Label(component.Dump(1));
                }
            }
            GUI.DragWindow();
        }
    }
}
