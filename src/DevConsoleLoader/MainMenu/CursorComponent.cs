/*
 * The menu's cursor: hides the system cursor and draws its own, a "+" label at the pointer, on
 * every OnGUI pass while it is on. Its object holds where the cursor was drawn last. Menu destroys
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

        private void OnGUI()
        {
            Cursor.visible = false;
            Vector3 pointer = Input.mousePosition;
            if (cursorObject != null)
            {
                cursorObject.transform.position = pointer;
            }
            // Screen coordinates start at the bottom, GUI coordinates at the top.
            GUI.Label(new Rect(pointer.x - 5f, Screen.height - pointer.y - 10f, 20f, 20f), "+");
        }
    }
}
