// Stands in for the engine's UnityEngine.Object: names, destroyed-equals-null, Destroy, Instantiate, DontDestroyOnLoad.
namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int _id = ++s_nextId;
        internal bool _destroyed;
        string _name;
        /// <summary>
        /// Reading name on a destroyed object still gives its stored name in this stub, unlike
        /// Unity, which throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get => _name; set => _name = value; }

        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && !this);
        public override int GetHashCode() => _id;

        static bool IsNull(Object o) => o is null || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// Destroys at the end of the frame, or at the end of the first frame t seconds (scaled) later.
        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Engine.DeferDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.KeepAcrossLoads(target); }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Instantiate(original, parent, worldPositionStays);
    }
}
