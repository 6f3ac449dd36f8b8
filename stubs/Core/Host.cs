// The host's side of the stand-in (not the engine's API): scenes, prefabs, assets, frames, screen, mouse, keys, pause, log.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static partial class Host
    {
        /// Each helper's static state clears here; run by Reset after the core's own state is cleared.
        public static event Action OnReset;
        /// Every line written through Debug, errors prefixed with "Error: ".
        public static List<string> Log { get; } = new List<string>();
        /// Raised at the end of each fixed step, after the physics step, where the physics engine sends its contacts.
        public static event Action FixedStep;
        internal static void EndFixedStep() => FixedStep?.Invoke();
        /// Frames per simulated second, the game's target frame rate once set, else 60: each RunFrame advances the clocks by 1/FrameRate.
        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        static string s_dataPath;
        /// The folder for Application.persistentDataPath: STANDIN_DATA, else ~/.local/share/ballgame-standin.
        public static string PersistentDataPath
        {
            get
            {
                if (s_dataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("STANDIN_DATA");
                    s_dataPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ballgame-standin");
                }
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
            set { s_dataPath = value; PlayerPrefs.Forget(); }
        }

        internal static void WriteLog(string level, object message)
        {
            var line = level == "Log" ? message?.ToString() ?? "Null" : level + ": " + message;
            Console.Error.WriteLine(line);
            Log.Add(line);
        }

        /// Clears all engine state so that the next test starts fresh; every object made so far counts as destroyed.
        /// With clearPrefs the persistent data folder is emptied too.
        public static void Reset(bool clearPrefs = false)
        {
            UnityEngine.Engine.Reset();
            UnityEngine.Time.Reset();
            Input.Reset();
            Screen._width = 1080; Screen._height = 1920; Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.targetFrameRate = -1; Application._quitRequested = false;
            FixedStep = null;
            PlayerPrefs.Forget();
            if (clearPrefs && Directory.Exists(PersistentDataPath))
            {
                foreach (var f in Directory.GetFiles(PersistentDataPath)) File.Delete(f);
                foreach (var d in Directory.GetDirectories(PersistentDataPath)) Directory.Delete(d, true);
            }
            Log.Clear();
            OnReset?.Invoke();
        }

        /// A scene is code that builds its objects; its build index is the order of registration.
        public static void RegisterScene(string name, Action build) => UnityEngine.Engine.registered.Add((name, build));

        /// Loads the scene of build index 0 at once, as the player does at start: built, then every active object wakes.
        public static void LoadFirstScene() => UnityEngine.Engine.Build(0, true);

        public static void RunFrame() => UnityEngine.Engine.RunFrame(1f / FrameRate);
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        public static void RunSeconds(float s) => RunFrames((int)Math.Ceiling(s * FrameRate - 1e-4));

        /// A GameObject in no scene and with no lifecycle until instantiated; objects made inside build are prefab parts too.
        public static GameObject MakePrefab(string name, Action<GameObject> build = null)
        {
            UnityEngine.Engine.prefabMode++;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { UnityEngine.Engine.prefabMode--; }
        }

        /// A ScriptableObject asset whose fields are set before its Awake and OnEnable, as loading an asset does.
        public static T MakeAsset<T>(Action<T> set = null) where T : ScriptableObject
            => (T)UnityEngine.Engine.CreateAsset(typeof(T), set == null ? null : o => set((T)o));

        public static void SetScreen(int width, int height) { Screen._width = width; Screen._height = height; }
        /// The mouse as the next frame sees it (button 0 held while down).
        public static void SetMouse(Vector2 position, bool down) { Input._mouse = new Vector3(position.x, position.y, 0f); Input._button[0] = down; }
        /// The key goes down in the next frame and comes up in the one after.
        public static void PressKey(KeyCode key) => Input._keysPressed.Add(key);
        /// Sends OnApplicationPause(paused) to every active script.
        public static void PauseApplication(bool paused) => UnityEngine.Engine.SendToAll("OnApplicationPause", paused);
        public static bool QuitRequested => Application._quitRequested;

        /// Root objects of every loaded scene, the kept-across-loads one last.
        public static GameObject[] AllRoots() => UnityEngine.Engine.AllLoadedRoots().ToArray();
        /// The first object of that name in the loaded scenes, depth first; inactive ones only when asked.
        public static GameObject FindByName(string name, bool includeInactive = false)
        {
            foreach (var r in AllRoots())
                foreach (var t in r.GetComponentsInChildren<Transform>(includeInactive))
                    if (t.gameObject.name == name) return t.gameObject;
            return null;
        }
    }
}
