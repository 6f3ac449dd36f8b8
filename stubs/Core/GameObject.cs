// Stands in for the engine's GameObject: components, activation, layer, tag, scene, messages, primitives.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    /// <summary>
    /// Only Sphere is defined, while Unity's PrimitiveType also has Capsule, Cylinder, Cube, Plane
    /// and Quad.
    /// </summary>
    public enum PrimitiveType { Sphere }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;          // set on root objects only; null for prefabs
        internal Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.SceneForNewObject(), components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            _scene?.roots.Add(this);
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        /// An object in the given scene's keeping but not yet among its roots (Instantiate places it).
        internal GameObject(string name, SceneData scene, bool rect)
        {
            this.name = name;
            _scene = scene;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.made.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any value is stored as the layer, whereas Unity logs an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, whereas Unity throws when a tag that is not defined in
        /// its tag manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => _activeSelf;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);
        public Scene scene => new Scene(Root._scene);
        internal GameObject Root { get { var t = _transform; while (t._parent != null) t = t._parent; return t._gameObject; } }
        /// In a loaded scene that is not being built: components get their lifecycle.
        internal bool Live { get { var s = Root._scene; return s != null && !s.building && !_destroyed; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = Live && activeInHierarchy;
            _activeSelf = value;
            bool now = Live && activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added, whereas Unity adds each of
            // its up to three required types.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
                {
                    if (rc.m_Type0 == typeof(RectTransform)) Engine.MakeRectTransform(this);
                    else AddComponent(rc.m_Type0);
                }
            if (type == typeof(RectTransform)) { Engine.MakeRectTransform(this); return _transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Serializer.ApplyDefaults(c);
            if (Live && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _transform.GetComponentInParent<T>();

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            void Walk(GameObject g)
            {
                any |= Engine.SendTo(g, methodName, parameter);
                foreach (var child in g._transform._children.ToArray()) if (child._gameObject._activeSelf) Walk(child._gameObject);
            }
            Walk(this);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// A sphere with a mesh filter, a renderer and a sphere collider (its mesh is set by the caller).
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider));
            return go;
        }
    }
}
