// Stands in for the engine's UnityEngine.SceneManagement and AsyncOperation: scenes are registered by the host as code that builds them.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int _index = -1, _readyFrame, _allowedFrame;
        internal bool _single, _async, _isDone, _allow = true;
        internal float _progress;
        internal SceneData _unload;

        public bool isDone => _isDone;
        public float progress => _progress;
        /// While false an async load stops at 0.9 progress; it activates in the frame after it is allowed.
        public bool allowSceneActivation
        {
            get => _allow;
            set { if (value && !_allow) _allowedFrame = Time._frameCount; _allow = value; }
        }
        internal void Finish() { _progress = 1f; _isDone = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData _d;
        internal Scene(SceneData d) { _d = d; }
        public int buildIndex => _d?.buildIndex ?? -1;
        /// <summary>
        /// An invalid scene gives an empty array in this stub, unlike Unity, which throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects() => _d == null ? new GameObject[0] : _d.roots.ToArray();
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(Engine.IndexOf(sceneName), mode, false);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(Engine.IndexOf(sceneName), mode, true);

        static AsyncOperation Queue(int index, LoadSceneMode mode, bool async)
        {
            if (index < 0 || index >= Engine.registered.Count)
            {
                if (index >= 0) Debug.LogError("Scene with build index " + index + " couldn't be loaded: it has not been registered.");
                return null;
            }
            var op = new AsyncOperation { _index = index, _single = mode == LoadSceneMode.Single, _async = async, _readyFrame = Time._frameCount + 1, _allowedFrame = Time._frameCount };
            Engine.pendingOps.Add(op);
            return op;
        }

        /// The scene is unloaded at the start of the next frame.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene._d == null || !Engine.scenes.Contains(scene._d)) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation { _unload = scene._d };
            Engine.pendingOps.Add(op);
            return op;
        }

        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.FirstOrDefault(s => s.name == name && s.loaded));
        public static Scene GetActiveScene() => new Scene(Engine.active);

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go._transform._parent != null) { Debug.LogError("Gameobject is not a root in a scene"); return; }
            if (scene._d == null || !scene._d.loaded) { Debug.LogError("Scene is invalid or not loaded"); return; }
            Engine.MoveToScene(go, scene._d);
        }
    }
}
