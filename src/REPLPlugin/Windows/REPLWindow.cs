/*
 * The REPL's window: an output area, an input line and a Run button, drawn with GUILayout.Window
 * under the id it was made with. Run echoes the input into the output, passes it to Evaluate and
 * shows what comes back. Evaluate is the one place where the input meets the embedded compiler;
 * until the compiler is built in (the REPL issue), it says that evaluation is not available yet.
 * The window also makes the "[data_persistent]" object for the REPL's session, which Menu
 * destroys once the REPL is closed.
 */
using System.Text;
using UnityEngine;

namespace REPLPlugin.Windows
{
    public class REPLWindow
    {
        private readonly int windowId;
        private Rect windowRect = new Rect(20f, 20f, 600f, 450f);
        private readonly StringBuilder output = new StringBuilder();
        private string input = "";

        public REPLWindow(int windowId)
        {
            this.windowId = windowId;
            GameObject session = new GameObject("[data_persistent]");
            Object.DontDestroyOnLoad(session);
        }

        public void Show()
        {
            windowRect = GUILayout.Window(windowId, windowRect, DrawWindow, "REPL", new GUILayoutOption[0]);
        }

        private void DrawWindow(int id)
        {
            GUI.color = Color.white;
            GUILayout.TextArea(output.ToString(), GUILayout.Height(380f));
            input = GUILayout.TextField(input);
            if (GUILayout.Button("Run") && input.Trim().Length > 0)
            {
                output.Append("> ").Append(input).Append('\n');
                output.Append(Evaluate(input)).Append('\n');
                input = "";
            }
            GUI.DragWindow();
        }

        /// <summary>Compiles and runs one input and returns the text to show for it.</summary>
        private static string Evaluate(string code)
        {
            return "evaluation is not available yet: the embedded C# compiler is not built in";
        }
    }
}
