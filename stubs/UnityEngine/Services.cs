// A stand-in of the Unity engine (no rendering, no audio device): time, input, application, screen, debug and resources.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Time steps 1/60 s per frame, scaled by timeScale rather than measured. For example, 30
    /// frames at timeScale 0.5 advance deltaTime totals by 0.25 s. Keys come from sets that World
    /// fills. The platform, screen list and build flag are fixed values.
    /// </summary>
    public static class Time
    {
        const float kFrame = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => kFrame * timeScale;
        public static float unscaledDeltaTime => kFrame;
        public static float time => (float)World.time;
        public static float timeSinceLevelLoad => (float)(World.time - World.levelStart);
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        X = 120,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
    }

    // The host sets what is pressed through World; a frame sees the keys down (pressed this frame) and held.
    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), holdQueue = new HashSet<KeyCode>(), pressQueue = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pressQueue);
            down.UnionWith(holdQueue);
            now = new HashSet<KeyCode>(held);
            now.UnionWith(pressQueue);
            pressQueue.Clear();
            holdQueue.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            holdQueue.Clear();
            pressQueue.Clear();
            ResetInputAxes();
        }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => down.Count > 0;
        // There is no pointer device: the mouse rests at the centre of the screen.
        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        public static void ResetInputAxes()
        {
            down.Clear();
            now.Clear();
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public static string dataPath => World.DataPath;
        public static string persistentDataPath => World.PersistentDataPath;
        public static string streamingAssetsPath => World.StreamingAssetsPath;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name)
        {
            if (World.HasScene(name))
                World.pendingScene = name;
            else
                World.LoadScene(name);  // prints the error
        }

        public static void Quit()
        {
            World.Output("Quit");
            World.QuitRequested = true;
        }

        public static void OpenURL(string url) => World.Output("OpenURL: " + url);
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        static Resolution display = new Resolution { width = 800, height = 600 };
        public static bool fullScreen { get; set; }
        public static int width { get; private set; } = 800;
        public static int height { get; private set; } = 600;
        public static Resolution currentResolution => display;
        /// <summary>
        /// The list always holds the single 800 by 600 display, whatever SetResolution chose.
        /// </summary>
        public static Resolution[] resolutions => new[] { display };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(800, 600, false);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => World.Output("Log: " + message);
        public static void LogError(object message) => World.Output("Error: " + message);
    }

    public static class Resources
    {
        public static Object Load(string path) => World.Load(path);
        public static T Load<T>(string path) where T : Object => World.Load(path) as T;
    }
}
