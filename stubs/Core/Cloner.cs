// Stands in for the engine's Instantiate: copies a whole hierarchy, its components and their kept fields.
namespace UnityEngine
{
    /// <summary>
    /// CopyTree first builds the copied objects depth first, with blank components, and records
    /// every source object against its copy, so that CopyFields, run afterwards over the component
    /// pairs, can point references inside the hierarchy at the copies before the root is parented
    /// or placed in a scene and activated.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?._gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Engine.made.Add(copy); Engine.Call(copy, "Awake"); Engine.Call(copy, "OnEnable"); }
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = CopyTree(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                Serializer.CopyFields(s, d, map);
                if (s is Behaviour sb) ((Behaviour)d)._enabled = sb._enabled;
                Serializer.ApplyDefaults(d);
            }

            var rt = root._transform;
            var st = srcRoot._transform;
            if (parent != null)
            {
                rt._parent = parent;
                parent._children.Add(rt);
                if (worldPositionStays) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            else
            {
                rt.localPosition = st.position; rt.localRotation = st.rotation;
                root._scene = Engine.SceneForNewObject();
                root._scene?.roots.Add(root);
            }
            if (root.Live && root.activeInHierarchy) Engine.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, null, src._transform is RectTransform) { _activeSelf = src._activeSelf, layer = src.layer, tag = src.tag };
            map[src] = g;
            var st = src._transform; var t = g._transform;
            map[st] = t;
            t._lp = st._lp; t._lr = st._lr; t._ls = st._ls;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r._anchorMin = sr._anchorMin; r._anchorMax = sr._anchorMax; r._anchoredPosition = sr._anchoredPosition;
                r._sizeDelta = sr._sizeDelta; r._pivot = sr._pivot;
            }
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._gameObject = g;
                g._components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st._children)
            {
                var cg = CopyTree(ch._gameObject, map, pairs);
                cg._transform._parent = t;
                t._children.Add(cg._transform);
            }
            return g;
        }
    }
}
