/*
 * The menu's cursor: while it is on, it hides the system cursor in every Update and draws its own,
 * a "+" label at the pointer, in every OnGUI pass. Its object follows the pointer. Menu destroys
 * the object and shows the system cursor again when it removes the component.
 */
using Messages;
using UnityEngine;

namespace DevConsoleLoader.MainMenu
{
    public class CursorComponent : MonoBehaviour
    {
        private GameObject cursorObject;

        private void Awake()
        {
            cursorObject = new GameObject(StringTable.XXj41KveaYT(1930));
        }

        private void Update()
        {
            Cursor.visible = false;
            if (cursorObject != null)
            {
                cursorObject.transform.position = Input.mousePosition;
            }
        }

        private void OnGUI()
        {
            Vector3 pointer = Input.mousePosition;
            // Screen coordinates start at the bottom, GUI coordinates at the top.
            GUI.Label(new Rect(pointer.x - 5f, Screen.height - pointer.y - 10f, 20f, 20f), "+");
        }
    }
}
