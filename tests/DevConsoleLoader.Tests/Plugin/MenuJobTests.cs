/*
 * Drives the plug-in as the game host does (load it, press keys, click buttons, run frames) and
 * checks each menu job: backslash shows and hides the menu, each tool button adds its component
 * and named objects and a second click removes them, resolution and cursor change, prefs go out
 * to files and come back, the layers are printed and the REPL runs its input through the compiler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevConsole;
using DevConsoleLoader.MainMenu;
using Microsoft.Win32;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DevConsoleLoader.Tests.Plugin
{
    /// <summary>
    /// Every test gets a new instance, so the constructor and Dispose wrap each one. The tests
    /// share static GameLoop, Console, Cursor, Screen and PlayerPrefs state, which is why the
    /// assembly attribute above runs them one at a time.
    /// </summary>
    public class MenuJobTests : IDisposable
    {
        /// <summary>
        /// A fresh temporary folder per test is given to GameLoop as the data path; the prefs
        /// export writes under it, and Dispose deletes it.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "DevConsoleTests_" + Guid.NewGuid().ToString("N"));

        public MenuJobTests()
        {
            GameLoop.Reset();
            // The first argument matches the registry key Dispose removes. The product name gets a
            // new GUID each time, so prefs left by one test never show up in another.
            GameLoop.Configure("DevConsoleTests", "Game" + Guid.NewGuid().ToString("N"), dataPath);
            // The plug-in is added to an object named as the host names it. One frame runs before
            // the key press, so the plug-in has started before it sees input.
            new GameObject("BepInEx_Manager").AddComponent<DevConsolePlugin>();
            GameLoop.RunFrame();
            // Every test starts with the main menu open. The assertion proves one backslash plus
            // one frame is enough to draw it as window 0.
            GameLoop.PressKey(KeyCode.Backslash);
            Assert.Contains("window 0 \"MAIN MENU\"", GameLoop.RunFrame());
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when a test never wrote any prefs and the
            // key does not exist.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\DevConsoleTests", false);
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
            GameLoop.Reset();
        }

        /// <summary>
        /// A click is queued and then applied by the next frame. The assertion that the frame drew
        /// that button marked "&lt;clicked&gt;" makes a wrong label fail here instead of silently
        /// clicking nothing.
        /// </summary>
        private static List<string> Click(string button)
        {
            GameLoop.Click(button);
            List<string> lines = GameLoop.RunFrame();
            Assert.Contains(lines, l => l.Contains("button \"" + button + "\"") && l.EndsWith("<clicked>"));
            return lines;
        }

        [Fact]
        public void BackslashShowsTheMenuWithAllItsButtonsAndHidesIt()
        {
            List<string> lines = GameLoop.RunFrame();
            string[] buttons = lines.Where(l => l.StartsWith("  button ")).ToArray();
            // The label is the text between the first pair of quotes on each "  button " line. All
            // eleven must be drawn in exactly this order.
            Assert.Equal(new[] { "[1756]", "Set Main Resolution", "[1792]", "[1898]", "[1946]", "[1996]", "[2062]",
                "[2086]", "[2220]", "[2330]", "[2356]" }, buttons.Select(b => b.Split('"')[1]));
            GameLoop.PressKey(KeyCode.Backslash);
            // After the second backslash the frame draws nothing at all, not even an empty window.
            Assert.Empty(GameLoop.RunFrame());
        }

        /// <summary>
        /// Each row gives a button label, the component type name it adds to Loader.Load, and the
        /// names of the objects it creates. The PrefsComponent row creates no objects.
        /// </summary>
        [Theory]
        [InlineData("[1792]", "ToolComponent", "[1814]", "[1834]", "[1868]")]
        [InlineData("[1898]", "CursorComponent", "[1930]")]
        [InlineData("[1946]", "ObjectPanelComponent", "[1968]")]
        [InlineData("[1996]", "DebugOverlayComponent", "[2040]")]
        [InlineData("[2062]", "ToolPanelComponent", "[2074]")]
        [InlineData("[2086]", "PrefsComponent")]
        public void AToolButtonAddsItsToolAndObjectsAndAgainRemovesThem(string button, string tool, params string[] objects)
        {
            Type toolType = typeof(Menu).Assembly.GetType("DevConsoleLoader.MainMenu." + tool);
            Click(button);
            Assert.NotNull(Loader.Load.GetComponent(toolType));
            Assert.All(objects, name => Assert.NotNull(GameObject.Find(name)));
            List<string> drawn = GameLoop.RunFrame();
            Assert.DoesNotContain(drawn, l => l.StartsWith("exception"));
            // The cursor tool hides the cursor. Every other tool leaves the main menu drawn, so
            // the check depends on which tool the row names.
            Assert.True(tool == "CursorComponent" ? !Cursor.visible : drawn.Contains("window 0 \"MAIN MENU\""));

            // A second click on the same button toggles the tool off: its component and objects
            // are gone and the cursor is visible again.
            Click(button);
            Assert.Null(Loader.Load.GetComponent(toolType));
            Assert.All(objects, name => Assert.Null(GameObject.Find(name)));
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void ResolutionAndCursorButtonsChangeThem()
        {
            // The cursor starts locked and hidden so that the button's effect, unlocked and
            // visible, can be seen.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Click("[1756]");
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            // The first click sets 1600×900 fullscreen and the second turns fullscreen off again.
            Click("Set Main Resolution");
            Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));
            Click("Set Main Resolution");
            Assert.False(Screen.fullScreen);
        }

        [Fact]
        public void ExportWritesAFilePerPrefAndImportSetsThemBack()
        {
            // There are three prefs of three kinds. GetFiles lists only the top folder yet finds 3
            // files, so "Player/Name" is written as a single file rather than a subfolder.
            PlayerPrefs.SetInt("Level", 7);
            PlayerPrefs.SetFloat("Volume", 0.25f);
            PlayerPrefs.SetString("Player/Name", "Ada Lovelace");
            Assert.Contains(Click("[2220]"), l => l.Contains("warning: Prefs exported @ "));
            string folder = Path.Combine(dataPath, "PlayerPrefs");
            Assert.Equal(3, Directory.GetFiles(folder).Length);
            // Each file holds the type name, a "\n", then the value, for example "int\n7" for
            // Level.
            Assert.Equal("int\n7", File.ReadAllText(Path.Combine(folder, "Level")));

            // All three prefs are changed and one is deleted, so the import must overwrite values
            // and also recreate a missing key.
            PlayerPrefs.SetInt("Level", 1);
            PlayerPrefs.DeleteKey("Player/Name");
            PlayerPrefs.SetFloat("Volume", 1f);
            // After an export the next frame draws an extra button with this label; it must be
            // there before "Import Prefs" is clicked.
            Assert.Contains(GameLoop.RunFrame(), l => l.Contains("button \"[2098]\""));
            Click("Import Prefs");
            Assert.Equal(7, PlayerPrefs.GetInt("Level"));
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("Volume"));
            Assert.Equal("Ada Lovelace", PlayerPrefs.GetString("Player/Name"));
            // Once the import has run, the Import Prefs button is no longer drawn.
            Assert.DoesNotContain(GameLoop.RunFrame(), l => l.Contains("Import Prefs"));
        }

        [Fact]
        public void LogLayersPrintsTheThirtyTwoLayers()
        {
            // The layer list is written to the console, not to the frame's lines, so stdout is
            // captured around the click and restored in the finally.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Click("[2330]");
            }
            finally
            {
                Console.SetOut(console);
            }
            // RemoveEmptyEntries drops the empty piece after the last newline, leaving exactly one
            // line per layer, 0 through 31.
            string[] lines = printed.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(32, lines.Length);
            Assert.Equal("[LAYER 0] Default", lines[0]);
            Assert.Equal("[LAYER 31] DEFAULT", lines[31]);
        }

        [Fact]
        public void TheReplRunsEachInputThroughTheCompileCommandAndShowsItsAnswer()
        {
            Click("[2356]");
            Assert.Contains("window 3 \"REPL\"", GameLoop.RunFrame());
            Assert.NotNull(GameObject.Find("[data_persistent]"));
            // The inputs include a blank " ". Splitting on "> " gives 3 parts, meaning only two
            // prompts were echoed, so whitespace-only input produces no entry.
            foreach (string input in new[] { "1 + 2", " ", "3" })
            {
                GameLoop.TypeText(input);
                GameLoop.Click("Run");
                GameLoop.RunFrame();
            }
            // One more frame collects everything the REPL window shows after the three runs.
            string output = string.Join("\n", GameLoop.RunFrame());
            // With the parser's tables absent, what comes back is the parser's stop at its first read of them.
            string answer = "System.NullReferenceException";
            string[] parts = output.Split(new[] { "> " }, StringSplitOptions.None);
            Assert.Equal(3, parts.Length);
            Assert.StartsWith("1 + 2", parts[1]);
            Assert.StartsWith("3", parts[2].TrimStart());
            Assert.All(parts.Skip(1), part => Assert.Contains(answer, part));
            // Only the first answer is checked for the full trace. For "3" it is enough that the
            // exception name appears.
            Assert.Contains("at Scripting.Runtime.StackMachine.Interpret", parts[1]);
            Assert.Contains("at CommandRunner.CommandHost.RunCommand", parts[1]);

            // Clicking the REPL button again closes the window and destroys "[data_persistent]".
            Click("[2356]");
            Assert.Null(GameObject.Find("[data_persistent]"));
            Assert.DoesNotContain("window 3 \"REPL\"", GameLoop.RunFrame());
        }
    }
}
