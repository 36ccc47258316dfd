/*
 * Draws a draggable IMGUI developer menu that the backslash key shows and hides. Its buttons
 * attach or remove helper components on the object held by Loader.Load and flip a matching flag
 * for each tool. Update flips the visibility flag, Start places the windows from the screen size,
 * and OnGUI builds the main window and any optional windows. All windows are routed through
 * DrawWindow, which tells them apart by window id. Each bool field both records whether a tool is
 * on and picks its button color, so a flag must change only together with its add or remove step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DevConsoleLib.PlayerPref;
using Messages;
using REPLPlugin.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DevConsoleLoader.MainMenu
{
    public class Menu : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Process working directory, captured once by the static constructor when the type is
        /// first initialized.
        /// </summary>
        public static string baseDirectory;
        private Rect windowRect = new Rect();
        /// <summary>
        /// Flipped by backslash in Update; OnGUI draws the menu only while this is true, so the
        /// menu starts hidden.
        /// </summary>
        private bool menuVisible;
        /// <summary>
        /// Drawn with window id 2's sibling id 1; DrawWindow gives this window only a drag handle.
        /// </summary>
        private Rect devWindow = new Rect();
        private bool showDevWindow;

        /// <summary>
        /// Drawn with window id 2 while showConsole is set; like devWindow it has no content beyond
        /// dragging.
        /// </summary>
        private Rect consoleWindow = new Rect();
        private bool showConsole;

        private Vector2 scrollPosition = Vector2.zero;
        private Camera _cam;
        public EventSystem eventSystem;
        /// <summary>
        /// Flipped by the resolution button; that button is green while this is false.
        /// </summary>
        private bool isFullscreen;
        private bool cursorEnabled;
        private bool toolEnabled;
        private bool debugOverlayEnabled;
        private bool toolPanelEnabled;
        private bool prefsEnabled;
        private bool prefsMenuOpen;
        private bool prefsImported;
        private bool objectPanelEnabled;
        /// <summary>
        /// Created lazily in OnGUI while showRepl is set and set back to null once showRepl is
        /// cleared, so each reopening builds a fresh window.
        /// </summary>
        private REPLWindow cmdWindow;
        private bool showRepl;
        /// <summary>
        /// Bindings to native Windows functions in kernel32 and the C runtime.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetStdHandle(uint nStdHandle);
        [DllImport("kernel32.dll")]
        private static extern void SetStdHandle(uint nStdHandle, IntPtr handle);

        [DllImport("kernel32", EntryPoint = "AllocConsole")]
        private static extern bool AllocConsole(int contextId);
        [DllImport("msvcrt.dll")]
        public static extern int system(string cmd);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Menu()
        {
            baseDirectory = Environment.CurrentDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisable()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnable()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            // Falls back to Camera.current when no camera is tagged main; if both are null, only
            // an error is logged and _cam stays null.
            _cam = Camera.main;
            if (_cam == null)
            {
                _cam = Camera.current;
                if (_cam == null)
                {
                    Debug.LogError("[ERROR] [DevConsoleLoader] No camera found!");
                }
            }

            // Keeps the first EventSystem found in the scene, or null if there is none.
            eventSystem = FindObjectOfType<EventSystem>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Start()
        {
            // Centers the main window from integer screen halves; on a 1920 by 1080 screen this
            // gives x = 960 - 150 = 810 and y = 540 - 250 = 290.
            windowRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 250, 250f, 150f);
            // Puts the second window 260 to the right of the main one, which leaves a 10 pixel gap
            // past the main window's 250 width (x = 1070 in the example above).
            devWindow = new Rect(windowRect.x + 260f, Screen.height / 2 - 250, 250f, 150f);
            consoleWindow = new Rect(20f, 20f, 600f, 450f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            // GetKeyDown is true only on the frame the key goes down, so holding the key toggles
            // the menu once.
            if (Input.GetKeyDown(KeyCode.Backslash))
            {
                menuVisible = !menuVisible;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGUI()
        {
            if (!menuVisible)
            {
                return;
            }

            GUI.backgroundColor = Color.black;
            GUIStyle guiStyle = new GUIStyle(GUI.skin.window);
            guiStyle.normal.textColor = Color.green;
            // Resets the size to 250 by 150 before each call, so GUILayout.Window starts from that
            // size every frame instead of from the size it returned last time.
            windowRect = new Rect(windowRect.x, windowRect.y, 250f, 150f);
            windowRect = GUILayout.Window(0, windowRect, DrawWindow, "MAIN MENU", guiStyle,
                new GUILayoutOption[0]);

            if (showRepl)
            {
                if (cmdWindow == null)
                {
                    // The instance is kept across frames and is only rebuilt after showRepl has
                    // been cleared.
                    cmdWindow = new REPLWindow(3);
                }

                cmdWindow.Show();
            }
            else
            {
                // Runs on every OnGUI pass while the REPL is hidden: any object named
                // "[data_persistent]" is destroyed and the window reference is dropped.
                GameObject gameObject = GameObject.Find("[data_persistent]");
                if (gameObject != null)
                {
                    Destroy(gameObject.gameObject);
                }

                cmdWindow = null;
            }

            if (showDevWindow)
            {
                // The ids 0, 1 and 2 passed here are the ones DrawWindow switches on.
                devWindow = GUILayout.Window(1, devWindow, DrawWindow, "SArray Observer", guiStyle,
                    new GUILayoutOption[0]);
            }

            if (showConsole)
            {
                consoleWindow = GUILayout.Window(2, consoleWindow, DrawWindow, "DevConsole", guiStyle,
                    new GUILayoutOption[0]);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawWindow(int windowId)
        {
            GUIStyle labelStyle = new GUIStyle();
            labelStyle.normal.textColor = Color.green;
            labelStyle.alignment = TextAnchor.MiddleCenter;

            // Windows 1 and 2 get only a drag handle covering the whole window; only window 0
            // builds the button list.
            if (windowId != 0)
            {
                GUI.DragWindow();
                return;
            }

            GUI.color = Color.green;
            GUILayout.Label("----- Dev Cheats Menu -----", labelStyle);
            GUI.color = Color.white;
            // Makes the cursor visible and unlocked without touching any tool flag.
            if (GUILayout.Button(StringTable.XXj41KveaYT(1756)))
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }

            GUI.color = Color.white;
            // Green marks the windowed state, since the flag is true after an odd number of
            // clicks.
            GUI.color = isFullscreen ? Color.white : Color.green;
            if (GUILayout.Button("Set Main Resolution"))
            {
                isFullscreen = !isFullscreen;
                // Always requests 1600 by 900 and passes the newly flipped flag as the fullscreen
                // argument.
                Screen.SetResolution(1600, 900, isFullscreen);
                Cursor.lockState = CursorLockMode.None;
            }

            GUI.color = Color.white;
            GUI.color = toolEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(1792)))
            {
                // Turning off removes the component and up to three objects found by name,
                // destroying each only if it was found.
                if (toolEnabled)
                {
                    ToolComponent tool = Loader.Load.GetComponent<ToolComponent>();
                    if (tool != null)
                    {
                        Destroy(tool);
                    }

                    GameObject toolObject = GameObject.Find(StringTable.XXj41KveaYT(1814));
                    if (toolObject != null)
                    {
                        Destroy(toolObject.gameObject);
                    }

                    toolObject = GameObject.Find(StringTable.XXj41KveaYT(1834));
                    if (toolObject != null)
                    {
                        Destroy(toolObject.gameObject);
                    }

                    toolObject = GameObject.Find(StringTable.XXj41KveaYT(1868));
                    if (toolObject != null)
                    {
                        Destroy(toolObject.gameObject);
                    }
                }
                else
                {
                    Loader.Load.AddComponent<ToolComponent>();
                }

                toolEnabled = !toolEnabled;
            }

            GUI.color = Color.white;
            GUI.color = cursorEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(1898)))
            {
                // Turning off also forces the system cursor visible after the component and its
                // named object are removed.
                if (cursorEnabled)
                {
                    CursorComponent cursorComponent = Loader.Load.GetComponent<CursorComponent>();
                    if (cursorComponent != null)
                    {
                        Destroy(cursorComponent);
                    }

                    GameObject cursorObject = GameObject.Find(StringTable.XXj41KveaYT(1930));
                    if (cursorObject != null)
                    {
                        Destroy(cursorObject.gameObject);
                    }

                    cursorEnabled = !cursorEnabled;
                    Cursor.visible = true;
                }
                else
                {
                    Loader.Load.AddComponent<CursorComponent>();
                    cursorEnabled = !cursorEnabled;
                }
            }

            GUI.color = Color.white;
            GUI.color = objectPanelEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(1946)))
            {
                // Same add or remove pattern as the tool button; the flag flips after either
                // branch.
                if (objectPanelEnabled)
                {
                    ObjectPanelComponent objectPanel = Loader.Load.GetComponent<ObjectPanelComponent>();
                    if (objectPanel != null)
                    {
                        Destroy(objectPanel);
                    }

                    GameObject panelObject = GameObject.Find(StringTable.XXj41KveaYT(1968));
                    if (panelObject != null)
                    {
                        Destroy(panelObject.gameObject);
                    }
                }
                else
                {
                    Loader.Load.AddComponent<ObjectPanelComponent>();
                }

                objectPanelEnabled = !objectPanelEnabled;
            }

            GUI.color = Color.white;
            GUI.color = debugOverlayEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(1996)))
            {
                // Turning off destroys the named overlay object first, then the component on
                // Loader.Load.
                if (debugOverlayEnabled)
                {
                    GameObject overlayObject = GameObject.Find(StringTable.XXj41KveaYT(2040));
                    if (overlayObject != null)
                    {
                        Destroy(overlayObject.gameObject);
                    }

                    Destroy(Loader.Load.GetComponent<DebugOverlayComponent>());
                }
                else
                {
                    Loader.Load.AddComponent<DebugOverlayComponent>();
                }

                debugOverlayEnabled = !debugOverlayEnabled;
            }

            GUI.color = Color.white;
            GUI.color = toolPanelEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(2062)))
            {
                // Mirrors the debug overlay branch for the tool panel component and its named
                // object.
                if (toolPanelEnabled)
                {
                    GameObject panelObject = GameObject.Find(StringTable.XXj41KveaYT(2074));
                    if (panelObject != null)
                    {
                        Destroy(panelObject.gameObject);
                    }

                    Destroy(Loader.Load.GetComponent<ToolPanelComponent>());
                }
                else
                {
                    Loader.Load.AddComponent<ToolPanelComponent>();
                }

                toolPanelEnabled = !toolPanelEnabled;
            }

            GUI.color = Color.white;
            GUI.color = prefsEnabled ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(2086)))
            {
                // Before destroying the existing component, calls its SaveAndClear method.
                if (prefsEnabled)
                {
                    PrefsComponent prefs = Loader.Load.GetComponent<PrefsComponent>();
                    if (prefs != null)
                    {
                        prefs.SaveAndClear();
                        Destroy(prefs);
                    }
                }
                else if (Loader.Load.GetComponent<PrefsComponent>() == null)
                {
                    Loader.Load.AddComponent<PrefsComponent>();
                }

                prefsEnabled = !prefsEnabled;
            }

            GUI.color = Color.white;
            // Two-step flow: an export opens this state, which shows a marker button with no
            // action plus a one-time import button; a finished import closes it again.
            if (prefsMenuOpen)
            {
                GUI.color = Color.green;
                // The return value is ignored, so clicking this button does nothing.
                GUILayout.Button(StringTable.XXj41KveaYT(2098));
                if (!prefsImported)
                {
                    GUI.color = Color.white;
                    if (GUILayout.Button("Import Prefs"))
                    {
                        // Sets prefsImported and closes the state, so the import button goes away
                        // until the next export clears prefsImported.
                        FileBasedPrefs.ImportPrefs();
                        Debug.LogWarning("The prefs file isn't writable for some reason! Check if the data folder ("
                                         + Application.companyName + "_" + Application.productName);
                        prefsImported = true;
                        prefsMenuOpen = false;
                    }
                }
            }
            else
            {
                GUI.color = Color.white;
                if (GUILayout.Button(StringTable.XXj41KveaYT(2220)))
                {
                    // Empties the shared FileBasedPrefs.keyValuePairs before EnumUnityPlayerPrefs
                    // runs, so the enumeration starts from an empty collection.
                    FileBasedPrefs.keyValuePairs.Clear();
                    FileBasedPrefs.EnumUnityPlayerPrefs();
                    // Logs the full path of the PlayerPrefs folder under Application.dataPath.
                    Debug.LogWarning("Prefs exported @ "
                                     + Path.GetFullPath(Application.dataPath + @"\PlayerPrefs\"));
                    // prefsMenuOpen is false in this branch, so flipping it always opens the
                    // import step.
                    prefsMenuOpen = !prefsMenuOpen;
                    prefsImported = false;
                }
            }

            GUI.color = Color.white;
            GUI.color = Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(2330)))
            {
                LogLayers();
            }

            GUI.color = Color.white;
            GUI.color = showRepl ? Color.green : Color.white;
            if (GUILayout.Button(StringTable.XXj41KveaYT(2356)))
            {
                // OnGUI reacts to this flag on its next pass by showing the REPL window or tearing
                // it down.
                showRepl = !showRepl;
            }

            GUI.color = Color.white;
            GUILayout.Space(5f);
            GUI.color = Color.green;
            GUILayout.Label(StringTable.XXj41KveaYT(2400), labelStyle);
            // Lets the main window be dragged from any point not taken by a control.
            GUI.DragWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPointerClick(PointerEventData eventData)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Clear()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogLayers()
        {
            // Walks all layer indices from 0 to 31. An unnamed layer returns an empty string and
            // is printed as DEFAULT, for example "[LAYER 7] DEFAULT".
            for (int num = 0; num < 32; num++)
            {
                string text = LayerMask.LayerToName(num);
                if (text == string.Empty)
                {
                    text = "DEFAULT";
                }

                // Writes to standard output through Console, not to the Unity log.
                Console.WriteLine("[LAYER " + num + "] " + text);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GameObject GetFocusedGameObject()
        {
            // Makes sure the current EventSystem has an enabled StandaloneInputModule, adding one
            // and activating it when needed, before reading its focus.
            StandaloneInputModule currentInputModule =
                EventSystem.current.GetComponent<StandaloneInputModule>();
            if (currentInputModule == null)
            {
                currentInputModule =
                    EventSystem.current.gameObject.AddComponent<StandaloneInputModule>();
            }

            if (!currentInputModule.enabled)
            {
                currentInputModule.enabled = true;
                currentInputModule.ActivateModule();
            }

            // Reads the private m_CurrentFocusedGameObject field of StandaloneInputModule through
            // reflection, since it is not exposed publicly.
            FieldInfo field = ReflectionHelper.GetFieldValue(typeof(StandaloneInputModule),
                "m_CurrentFocusedGameObject");
            // Returns the focused object only when the EventSystem reports an active input module,
            // and null otherwise.
            if (EventSystem.current.currentInputModule != null)
            {
                return (GameObject)field.GetValue(currentInputModule);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<RaycastResult> RaycastUI()
        {
            // Uses the pointer position reported by the current input module's input source rather
            // than Input.mousePosition.
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                position = EventSystem.current.currentInputModule.input.mousePosition
            };
            List<RaycastResult> list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, list);
            // Prints the name of every UI object hit, in the order RaycastAll sorted them.
            list.ForEach(delegate(RaycastResult result) { Console.WriteLine(result.gameObject.name); });
            // Returns null rather than an empty list when nothing is hit, so callers must check
            // for null.
            if (list.Count > 0)
            {
                return list;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GameObject RaycastGraphic(GraphicRaycaster raycaster)
        {
            // Casts against a single given raycaster and returns the first result, or null when
            // the list is empty.
            PointerEventData pointerEventData = new PointerEventData(null);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> list = new List<RaycastResult>();
            raycaster.Raycast(pointerEventData, list);
            if (list.Count > 0)
            {
                RaycastResult raycastResult = list[0];
                return raycastResult.gameObject;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RaycastHit RaycastWorld()
        {
            // Uses Camera.main directly rather than the cached _cam, with no distance limit on the
            // ray.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out var hitInfo, float.PositiveInfinity))
            {
                return hitInfo;
            }

            // When nothing is hit, returns the default struct, whose collider is null, so a caller
            // can test the collider to detect a miss.
            return default;
        }
    }
}
