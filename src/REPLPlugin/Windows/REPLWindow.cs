/*
 * The REPL's window: an output area, an input line and a Run button, drawn with GUILayout.Window
 * under the id it was made with. Run echoes the input into the output, passes it to Evaluate and
 * shows what comes back. Evaluate is the one place where the input meets the embedded compiler: it
 * writes the input into a temporary source file as the body of a small program that prints its
 * value, compiles that file with the compile command (CommandHost.RunCommand) and, where an
 * assembly comes out, loads and runs it. The compiler's messages, what the program prints and any
 * exception are shown.
 * The window also makes the "[data_persistent]" object for the REPL's session, which Menu
 * destroys once the REPL is closed.
 */
using System.IO;
using System.Reflection;
using System.Text;
using CommandRunner;
using UnityEngine;

namespace REPLPlugin.Windows
{
    public class REPLWindow
    {
        private readonly int windowId;
        private Rect windowRect = new Rect(20f, 20f, 600f, 450f);
        private readonly StringBuilder output = new StringBuilder();
        private string input = "";
        private int runs;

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
        private string Evaluate(string code)
        {
            string folder = Path.Combine(Path.GetTempPath(), "DevConsoleREPL");
            Directory.CreateDirectory(folder);
            string name = "REPL" + (++runs);
            string source = Path.Combine(folder, name + ".cs");
            string assembly = Path.Combine(folder, name + ".dll");
            File.WriteAllText(source, "public static class " + name + " { public static void Main() { System.Console.WriteLine(" + code + "); } }");
            File.Delete(assembly);
            StringWriter messages = new StringWriter();
            try
            {
                if (CommandHost.RunCommand(new[] { source, "-out:" + assembly }, messages) && File.Exists(assembly))
                {
                    Run(Assembly.Load(File.ReadAllBytes(assembly)).GetType(name).GetMethod("Main"), messages);
                }
            }
            catch (System.Exception e)
            {
                messages.WriteLine(e);
            }
            return messages.ToString().TrimEnd();
        }

        /// <summary>Runs the compiled program's Main with its printing going to output.</summary>
        private static void Run(MethodInfo main, TextWriter output)
        {
            TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                main.Invoke(null, null);
            }
            finally
            {
                System.Console.SetOut(console);
            }
        }
    }
}
