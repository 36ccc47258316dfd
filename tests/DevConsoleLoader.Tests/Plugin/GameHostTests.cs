/*
 * Runs the game host's Main, as `mono GameHost.exe` would, with commands piped in: the menu shows,
 * a tool comes and goes, the prefs go out, the layers are printed, the REPL opens, and backslash
 * hides the menu again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace DevConsoleLoader.Tests.Plugin
{
    /// <summary>
    /// Runs the host's real entry point in-process with stdin and stdout swapped, so the plug-in is
    /// driven only through the text commands the host reads.
    /// </summary>
    public class GameHostTests
    {
        [Fact]
        public void PipedCommandsDriveThePlugInThroughTheHost()
        {
            // GameLoop is static and shared, so it is reset before the run and again in the
            // finally; otherwise another test's objects or queued input would appear in this run's
            // output.
            GameLoop.Reset();
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            StringWriter printed = new StringWriter();
            // Each "frame" command prints a "--- frame N" header. The later split then puts frame
            // N's output in frames[N]. The script's "frame 2" accounts for frames 7 and 8, which
            // is why the REPL window is looked for in frames[8] and the frame after the second
            // backslash is frames[9].
            Console.SetIn(new StringReader(string.Join("\n", "frame", "key Backslash", "frame", "click [1792]",
                "frame", "click [1792]", "frame", "click [2220]", "frame", "click [2330]", "frame", "click [2356]",
                "frame 2", "key Backslash", "frame", "quit")));
            Console.SetOut(printed);
            try
            {
                // Main is found by reflection as a static non-public method of GameHost.Program.
                // It is called with an empty argument array and must return 0 once the script's
                // "quit" is read.
                MethodInfo main = Assembly.Load("GameHost").GetType("GameHost.Program")
                    .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                Assert.Equal(0, main.Invoke(null, new object[] { new string[0] }));
            }
            finally
            {
                // Restoring the console in the finally keeps a throwing Main from leaving the test
                // runner's console redirected.
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                GameLoop.Reset();
            }

            // Dropping "\r" makes the split and the exact "9\n" check hold whatever line ending
            // Console writes. frames[0] is everything printed before the first frame, which is the
            // loader's log.
            string[] frames = printed.ToString().Replace("\r", "").Split(new[] { "--- frame " }, StringSplitOptions.None);
            Assert.StartsWith("[Info   :   BepInEx] Loading [DevConsole 1.0.0]", frames[0]);
            Assert.DoesNotContain("MAIN MENU", frames[1]);
            Assert.Equal(11, frames[2].Split('\n').Count(l => l.StartsWith("  button ")));
            Assert.Contains("  object + \"[1814]\"", frames[3]);
            Assert.Contains("object - \"[1814]\"", frames[4]);
            Assert.Contains("warning: Prefs exported @ ", frames[5]);
            Assert.Equal(32, frames[6].Split('\n').Count(l => l.StartsWith("[LAYER ")));
            Assert.Contains("window 3 \"REPL\"", frames[8]);
            Assert.Equal("9\n", frames[9]);
        }
    }
}
