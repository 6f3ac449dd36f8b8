// Stands in for the engine's Application, Screen, Input and KeyCode: values the host sets, never the hardware.
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        internal static bool _quitRequested;
        /// Recorded for the host; the process is not ended.
        public static void Quit() { _quitRequested = true; Debug.Log("Application.Quit"); }
        public static string persistentDataPath => StandIn.Host.PersistentDataPath;
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        internal static int _width = 1080, _height = 1920;
        public static int width => _width;
        public static int height => _height;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static Vector3 _mouse;
        internal static readonly bool[] _button = new bool[3], _buttonPrev = new bool[3], _buttonNow = new bool[3];
        internal static readonly HashSet<KeyCode> _keysPressed = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition => _mouse;
        public static bool GetMouseButton(int b) => _buttonNow[b];
        public static bool GetMouseButtonDown(int b) => _buttonNow[b] && !_buttonPrev[b];
        public static bool GetMouseButtonUp(int b) => !_buttonNow[b] && _buttonPrev[b];
        public static bool GetKeyDown(KeyCode k) => _keysDown.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _keysUp.Contains(k);

        /// At the start of a frame: the host's latest mouse state becomes this frame's; keys pressed by the host
        /// go down in this frame and come up in the next.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { _buttonPrev[i] = _buttonNow[i]; _buttonNow[i] = _button[i]; }
            _keysUp.Clear(); _keysUp.UnionWith(_keysDown);
            _keysDown.Clear(); _keysDown.UnionWith(_keysPressed);
            _keysPressed.Clear();
        }
        internal static void Reset()
        {
            _mouse = Vector3.zero;
            Array.Clear(_button); Array.Clear(_buttonPrev); Array.Clear(_buttonNow);
            _keysPressed.Clear(); _keysDown.Clear(); _keysUp.Clear();
        }
    }
}
