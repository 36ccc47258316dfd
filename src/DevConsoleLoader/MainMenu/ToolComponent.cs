/*
 * The menu's tool: a scene snapshot. It builds its window from three objects, a root that the
 * pointer drags (RectTransform and WindowDragHandler) holding a title and a body, and draws in it
 * the DGameObject snapshot of every root object of the scene: each object depth-first, indented by
 * level, with its component count. Snapshot takes a new one. Menu destroys the three objects.
 */
using System.Collections.Generic;
using DevConsoleLoader.Utils;
using Messages;
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public class ToolComponent : MonoBehaviour
    {
        private RectTransform window;
        private readonly List<DGameObject> snapshot = new List<DGameObject>();

        private void Awake()
        {
            GameObject root = new GameObject(StringTable.XXj41KveaYT(1814), typeof(RectTransform));
            root.AddComponent<WindowDragHandler>();
            new GameObject(StringTable.XXj41KveaYT(1834), typeof(RectTransform)).transform.SetParent(root.transform);
            new GameObject(StringTable.XXj41KveaYT(1868), typeof(RectTransform)).transform.SetParent(root.transform);
            window = (RectTransform)root.transform;
            window.anchoredPosition = new Vector2(300f, 20f);
        }

        private void Start()
        {
            TakeSnapshot();
        }

        private void TakeSnapshot()
        {
            snapshot.Clear();
            foreach (GameObject go in FindObjectsOfType<GameObject>())
            {
                if (go.transform.parent == null)
                {
                    snapshot.Add(DGameObject.Copy(go));
                }
            }
        }

        private void OnGUI()
        {
            if (window == null)
            {
                return;
            }
            Rect rect = new Rect(window.anchoredPosition.x, window.anchoredPosition.y, 300f, 400f);
            GUILayout.Window(4, rect, DrawWindow, StringTable.XXj41KveaYT(1792), new GUILayoutOption[0]);
        }

        private void DrawWindow(int windowId)
        {
            foreach (DGameObject go in snapshot)
            {
                DrawTree(go, 0);
            }
            if (GUILayout.Button("Snapshot"))
            {
                TakeSnapshot();
            }
        }

        private static void DrawTree(DGameObject go, int level)
        {
            GUILayout.Label(new string(' ', level * 2) + go.Name + " (" + go.Components.Length + " components)");
            foreach (DGameObject child in go.Children)
            {
                DrawTree(child, level + 1);
            }
        }
    }
}
