// Stands in for the engine's Transform and RectTransform: hierarchy, local and world placement, UI rectangles.
using System.Collections;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _lp = Vector3.zero;
        internal Quaternion _lr = Quaternion.identity;
        internal Vector3 _ls = Vector3.one;

        internal virtual Vector3 GetLocalPosition() => _lp;
        internal virtual void SetLocalPosition(Vector3 v) => _lp = v;

        public Vector3 localPosition { get => GetLocalPosition(); set => SetLocalPosition(value); }
        public Quaternion localRotation { get => _lr; set => _lr = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _lr : _parent.rotation * _lr;
            set => _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// Here lossyScale, like TransformPoint below, is internal, so game code cannot call it;
        /// both are public members of Unity's Transform.
        /// </summary>
        internal Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);

        /// Local point of this transform to world space, through every parent.
        internal Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + _lr * Vector3.Scale(_ls, p);
            return _parent == null ? q : _parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var q = _parent == null ? world : _parent.InverseTransformPoint(world);
            q = Quaternion.Inverse(_lr) * (q - localPosition);
            return new Vector3(Div(q.x, _ls.x), Div(q.y, _ls.y), Div(q.z, _ls.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        /// Turns the forward axis to the point, keeping up towards the world up.
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || p == this) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Engine.Reparent(this, p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !_gameObject.activeInHierarchy) return default;
            var c = _gameObject.GetComponent<T>();
            if (c != null) return c;
            foreach (var ch in _children)
            {
                c = ch.GetComponentInChildren<T>(includeInactive);
                if (c != null) return c;
            }
            return default;
        }
        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) return;
                list.AddRange(t._gameObject.GetComponents<T>());
                foreach (var ch in t._children) Walk(ch);
            }
            Walk(this);
            return list.ToArray();
        }
        internal T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy) continue;
                var c = t._gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 _anchoredPosition = Vector2.zero, _sizeDelta = new Vector2(100f, 100f), _pivot = new Vector2(0.5f, 0.5f);
        internal Vector2? _laidOut;     // the size at the canvases' last layout

        void Drive() => Canvas.DriveRoot(this);
        Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Vector2 anchorMin { get { Drive(); return _anchorMin; } set => _anchorMin = value; }
        public Vector2 anchorMax { get { Drive(); return _anchorMax; } set => _anchorMax = value; }
        public Vector2 pivot { get { Drive(); return _pivot; } set => _pivot = value; }
        public Vector2 sizeDelta { get { Drive(); return _sizeDelta; } set => _sizeDelta = value; }
        public Vector2 anchoredPosition { get { Drive(); return _anchoredPosition; } set => _anchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get { Drive(); return new Vector3(_anchoredPosition.x, _anchoredPosition.y, _lp.z); }
            set { _anchoredPosition = new Vector2(value.x, value.y); _lp.z = value.z; }
        }
        public Vector2 offsetMin
        {
            get { Drive(); return _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                var d = value - offsetMin;
                _sizeDelta -= d;
                _anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { Drive(); return _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                var d = value - offsetMax;
                _sizeDelta += d;
                _anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }
        /// The rectangle in local space: the parent's rect between the anchors plus sizeDelta, placed by the pivot.
        public Rect rect
        {
            get
            {
                Drive();
                var pr = ParentRect;
                float w = pr.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float h = pr.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        Vector2 AnchorReference()
        {
            var pr = ParentRect;
            return new Vector2(pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                               pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
        }
        internal override Vector3 GetLocalPosition()
        {
            Drive();
            var r = AnchorReference();
            return new Vector3(r.x + _anchoredPosition.x, r.y + _anchoredPosition.y, _lp.z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            var r = AnchorReference();
            _anchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
            _lp.z = v.z;
        }
    }
}
