/*
 * Stands in for the engine's services: Input (keys the host pressed this frame), Cursor and Screen
 * (keep what they are set to and report each change), Application, Time, Debug (lines the host
 * prints), Camera and Physics (no scene to hit).
 */
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>True only in the frame in which the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return GameLoop.keysDown.Contains(key);
        }

        public static Vector3 mousePosition { get; internal set; }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        private static bool _visible = true;
        private static CursorLockMode _lockState;

        public static bool visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    GameLoop.Record("cursor visible " + value);
                }
            }
        }

        public static CursorLockMode lockState
        {
            get { return _lockState; }
            set
            {
                if (_lockState != value)
                {
                    _lockState = value;
                    GameLoop.Record("cursor lockState " + value);
                }
            }
        }

        internal static void Reset()
        {
            _visible = true;
            _lockState = CursorLockMode.None;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            GameLoop.Record("screen " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }
    }

    public static class Application
    {
        public static string companyName { get; internal set; } = "DefaultCompany";
        public static string productName { get; internal set; } = "GameStandIn";
        /// <summary>The game's data folder; the host and tests choose it.</summary>
        public static string dataPath { get; internal set; } = "GameStandIn_Data";
    }

    public static class Time
    {
        public static int frameCount
        {
            get { return GameLoop.frameCount; }
        }

        /// <summary>Each frame of the stand-in lasts a sixtieth of a second.</summary>
        public static float time
        {
            get { return GameLoop.frameCount / 60f; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            GameLoop.Record("log: " + message);
        }

        public static void LogWarning(object message)
        {
            GameLoop.Record("warning: " + message);
        }

        public static void LogError(object message)
        {
            GameLoop.Record("error: " + message);
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first live camera whose object is tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Set only while a camera renders, and the stand-in renders nothing.</summary>
        public static Camera current
        {
            get { return null; }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(position, new Vector3(0f, 0f, 1f));
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }
}
