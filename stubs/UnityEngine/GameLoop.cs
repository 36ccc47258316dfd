/*
 * The stand-in engine's player loop, which the host (stubs/GameHost) and the tests drive. It keeps
 * the live GameObjects, takes the host's input for the next frame (a key press, a button click,
 * typed text) and runs a frame: Start for behaviours not yet started, Update, then one OnGUI pass
 * (a MouseUp event when a click is pending, else a Repaint event), then the destructions queued
 * during the frame (OnDisable, OnDestroy). Every window, control, log line and engine change of a
 * frame is recorded as a line of text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class GameLoop
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<string> output = new List<string>();
        private static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        private static readonly List<string> pendingClicks = new List<string>();
        private static readonly List<string> clicks = new List<string>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static string pendingTyped;
        private static string typed;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static int frameCount;
        internal static int depth;

        public static int FrameCount
        {
            get { return frameCount; }
        }

        /// <summary>Sets what Application reports: the prefs' registry key and the data folder.</summary>
        public static void Configure(string companyName, string productName, string dataPath)
        {
            Application.companyName = companyName;
            Application.productName = productName;
            Application.dataPath = dataPath;
        }

        /// <summary>Input.GetKeyDown(key) answers true during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressedKeys.Add(key);
        }

        /// <summary>The next frame's first button drawn with this text answers true.</summary>
        public static void Click(string buttonText)
        {
            pendingClicks.Add(buttonText);
        }

        /// <summary>The next frame's first text field gets this text added to its content.</summary>
        public static void TypeText(string text)
        {
            pendingTyped += text;
        }

        public static List<string> RunFrame()
        {
            frameCount++;
            keysDown.Clear();
            keysDown.UnionWith(pressedKeys);
            pressedKeys.Clear();
            clicks.Clear();
            clicks.AddRange(pendingClicks);
            pendingClicks.Clear();
            typed = pendingTyped;
            pendingTyped = null;

            // Behaviours added during this frame wait for the next one, as in the engine.
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (Object o in LiveObjects(typeof(MonoBehaviour)))
            {
                behaviours.Add((MonoBehaviour)o);
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Runs(b))
                {
                    Send(b, "Update");
                }
            }
            Event.current = new Event { type = clicks.Count > 0 ? EventType.MouseUp : EventType.Repaint };
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Runs(b))
                {
                    GUI.color = Color.white;
                    GUI.backgroundColor = Color.white;
                    depth = 0;
                    Send(b, "OnGUI");
                }
            }
            Event.current = null;
            depth = 0;

            foreach (string click in clicks)
            {
                Record("click \"" + click + "\": no button with that text in this frame");
            }
            if (typed != null)
            {
                Record("type \"" + typed + "\": no text field in this frame");
            }
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o, true);
            }
            return TakeOutput();
        }

        /// <summary>The lines recorded since the last call, such as those of loading a plug-in.</summary>
        public static List<string> TakeOutput()
        {
            List<string> lines = new List<string>(output);
            output.Clear();
            return lines;
        }

        /// <summary>Forgets every object and all input and state, for a fresh game.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            destroyQueue.Clear();
            output.Clear();
            pressedKeys.Clear();
            keysDown.Clear();
            pendingClicks.Clear();
            clicks.Clear();
            pendingTyped = null;
            typed = null;
            frameCount = 0;
            depth = 0;
            Screen.Reset();
            Cursor.Reset();
            Input.mousePosition = Vector3.zero;
        }

        /// <summary>Lines of a multi-line text go on indented under the first.</summary>
        internal static void Record(string line)
        {
            output.Add(Indent() + line.Replace("\n", "\n" + Indent() + "    "));
        }

        internal static string Indent()
        {
            return new string(' ', depth * 2);
        }

        internal static bool TakeClick(string text)
        {
            return clicks.Remove(text);
        }

        internal static string TakeTyped(string text)
        {
            if (typed == null)
            {
                return text;
            }
            text += typed;
            typed = null;
            return text;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            Record("object + \"" + go.name + "\"");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        /// <summary>The live GameObjects, or live components, of the given type, oldest first.</summary>
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        /// <summary>Calls a MonoBehaviour's message by name whatever its visibility; an exception
        /// is logged, as the engine does, and the frame goes on.</summary>
        internal static void Send(Component component, string message)
        {
            if (!(component is MonoBehaviour))
            {
                return;
            }
            Type type = component.GetType();
            string key = type.AssemblyQualifiedName + ":" + message;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                                           | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                string[] stack = (inner.StackTrace ?? "").Split('\n');
                Record("exception in " + type.Name + "." + message + ": " + inner.GetType().Name + ": "
                       + inner.Message + " " + stack[0].Trim());
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && !b.gameObject.destroyed;
        }

        private static void DestroyNow(Object obj, bool report)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject, true);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c, false);
                    }
                }
                go.transform.SetParent(null);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
                Record("object - \"" + go.name + "\"");
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is Behaviour behaviour && behaviour.enabled)
                {
                    Send(component, "OnDisable");
                }
                Send(component, "OnDestroy");
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                if (report)
                {
                    Record("component - " + component.GetType().Name + " on \"" + component.gameObject.name + "\"");
                }
            }
        }
    }
}
