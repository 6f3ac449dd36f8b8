// Stands in for the engine's physics: Rigidbody integrated with gravity in the fixed step; box, sphere
// and mesh colliders with bounds for Physics.Raycast; mouse presses sent to the collider under the
// mouse. There is no contact detection: the host delivers collisions and triggers (Host.Collide,
// Host.Trigger, in the fixed steps through Host.FixedStep) as the physics engine would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { name = ""; }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_all = new List<Rigidbody>();
        Vector3 _force;

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// A continuous force, applied over the next fixed step.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => _force += force;
        /// A force in the body's own axes.
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => _force += transform.rotation * force;

        protected internal override void OnStandInAwake() { if (!s_all.Contains(this)) s_all.Add(this); }
        protected internal override void OnStandInDestroy() => s_all.Remove(this);

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += ((useGravity ? Physics.gravity : Vector3.zero) + _force / mass) * dt;
                transform.position += velocity * dt;
            }
            _force = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_all = new List<Collider>();

        public PhysicMaterial sharedMaterial { get; set; }
        public bool isTrigger { get; set; }
        /// The body the collider moves with: its own or the nearest one above it.
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// The world-space box around the collider.
        public Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.PositiveInfinity, max = -min;
                foreach (var p in WorldCorners())
                {
                    min = new Vector3(MathF.Min(min.x, p.x), MathF.Min(min.y, p.y), MathF.Min(min.z, p.z));
                    max = new Vector3(MathF.Max(max.x, p.x), MathF.Max(max.y, p.y), MathF.Max(max.z, p.z));
                }
                return min.x > max.x ? new Bounds(transform.position, Vector3.zero) : new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual IEnumerable<Vector3> WorldCorners() { yield break; }
        /// Distance along the ray to the first hit, or NaN.
        internal virtual float Cast(Ray ray, out Vector3 normal) { normal = Vector3.zero; return float.NaN; }

        protected internal override void OnStandInAwake() { if (!s_all.Contains(this)) s_all.Add(this); }
        protected internal override void OnStandInDestroy() => s_all.Remove(this);

        // The box of the object's mesh, when the collider was not sized by hand (as the engine fits a new collider).
        internal Bounds? MeshBox()
        {
            var mesh = GetComponent<MeshFilter>()?.sharedMesh;
            var v = mesh ? mesh.vertices : null;
            if (v == null || v.Length == 0) return null;
            Vector3 min = v[0], max = v[0];
            foreach (var p in v)
            {
                min = new Vector3(MathF.Min(min.x, p.x), MathF.Min(min.y, p.y), MathF.Min(min.z, p.z));
                max = new Vector3(MathF.Max(max.x, p.x), MathF.Max(max.y, p.y), MathF.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // The ray in the transform's local space; a local distance t along it is the same point as t along the world ray.
        internal void ToLocal(Ray ray, out Vector3 origin, out Vector3 dir)
        {
            origin = transform.InverseTransformPoint(ray.origin);
            dir = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
        }

        internal static IEnumerable<Vector3> BoxCorners(Transform t, Vector3 center, Vector3 size)
        {
            for (int i = 0; i < 8; i++)
                yield return t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 _center, _size;
        bool _set;
        void Fit() { if (_set) return; var b = MeshBox(); _center = b?.center ?? Vector3.zero; _size = b?.size ?? Vector3.one; _set = true; }
        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public Vector3 size { get { Fit(); return _size; } set { Fit(); _size = value; } }

        internal override IEnumerable<Vector3> WorldCorners() => BoxCorners(transform, center, size);

        internal override float Cast(Ray ray, out Vector3 normal)
        {
            normal = Vector3.zero;
            ToLocal(ray, out Vector3 o, out Vector3 d);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return float.NaN; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = MathF.Min(tmax, t2);
            }
            if (tmax < tmin || tmax < 0) return float.NaN;
            if (tmin < 0) return 0f;   // the ray starts inside
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            normal = (transform.rotation * n).normalized;
            return tmin;
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 _center;
        float _radius;
        bool _set;
        void Fit() { if (_set) return; var b = MeshBox(); _center = b?.center ?? Vector3.zero; _radius = b.HasValue ? MathF.Max(b.Value.extents.x, MathF.Max(b.Value.extents.y, b.Value.extents.z)) : 0.5f; _set = true; }
        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public float radius { get { Fit(); return _radius; } set { Fit(); _radius = value; } }

        float WorldRadius { get { var s = transform.lossyScale; return radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); } }
        internal override IEnumerable<Vector3> WorldCorners() => new[] { transform.TransformPoint(center) - Vector3.one * WorldRadius, transform.TransformPoint(center) + Vector3.one * WorldRadius };

        internal override float Cast(Ray ray, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0) return float.NaN;
            float t = -b - MathF.Sqrt(disc);
            if (t < 0) { if (-b + MathF.Sqrt(disc) < 0) return float.NaN; t = 0; }
            normal = (ray.GetPoint(t) - c).normalized;
            return t;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh _mesh;
        bool _set;
        public Mesh sharedMesh { get { if (!_set) { _mesh = GetComponent<MeshFilter>()?.sharedMesh; _set = true; } return _mesh; } set { _mesh = value; _set = true; } }

        internal override IEnumerable<Vector3> WorldCorners()
        {
            if (!sharedMesh) yield break;
            foreach (var v in sharedMesh.vertices) yield return transform.TransformPoint(v);
        }

        // The nearest triangle facing the ray (back faces are not hit).
        internal override float Cast(Ray ray, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (!sharedMesh) return float.NaN;
            ToLocal(ray, out Vector3 o, out Vector3 d);
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            float best = float.NaN;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a, n = Vector3.Cross(e1, e2);
                float den = Vector3.Dot(d, n);
                if (den >= -1e-12f) continue;
                Vector3 ao = o - a;
                float t = -Vector3.Dot(ao, n) / den;
                Vector3 q = Vector3.Cross(ao, d);
                float u = -Vector3.Dot(e2, q) / den, w = Vector3.Dot(e1, q) / den;
                if (t < 0 || u < 0 || w < 0 || u + w > 1) continue;
                if (float.IsNaN(best) || t < best)
                {
                    best = t;
                    normal = (transform.rotation * n).normalized;
                }
            }
            return best;
        }
    }

    public static class Physics
    {
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static GameObject s_mouseTarget;

        static bool Counts(Component c) => c && c.gameObject.Live && c.gameObject.activeInHierarchy;

        /// The nearest collider on an active object that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Collider.s_all.ToArray())
            {
                if (!Counts(c)) continue;
                float t = c.Cast(ray, out Vector3 n);
                if (float.IsNaN(t) || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        /// One fixed step for every Rigidbody on an active object.
        internal static void StandInStep(float dt)
        {
            foreach (var rb in Rigidbody.s_all.ToArray()) if (Counts(rb)) rb.Step(dt);
        }

        /// The left button pressed over a collider sends it OnMouseDown; while held, OnMouseDrag; on release, OnMouseUp.
        internal static void StandInDispatchMouse()
        {
            if (Input.GetMouseButtonDown(0))
            {
                s_mouseTarget = null;
                var cam = Camera.main;
                if (cam && Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                {
                    s_mouseTarget = hit.collider.gameObject;
                    s_mouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (Input.GetMouseButton(0))
            {
                if (s_mouseTarget) s_mouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (s_mouseTarget) s_mouseTarget.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                s_mouseTarget = null;
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset() => StandIn.Host.OnReset += () =>
        {
            Collider.s_all.Clear(); Rigidbody.s_all.Clear(); s_mouseTarget = null;
        };
    }
}

namespace StandIn
{
    using UnityEngine;

    public static partial class Host
    {
        /// Each Camera.RenderToCubemap call: the camera, the cubemap and the face mask.
        public static readonly List<(Camera camera, Cubemap cubemap, int faceMask)> CubemapRenders = new();

        /// A collision between target and other, as the physics engine reports it: OnCollisionEnter (or
        /// OnCollisionStay) to both, each with the velocity relative to the other and a head-on contact
        /// whose normal lies along that velocity.
        public static void Collide(GameObject target, GameObject other, Vector3 relativeVelocity, bool stay = false)
        {
            string msg = stay ? "OnCollisionStay" : "OnCollisionEnter";
            Collision Make(Vector3 rv) => new Collision { relativeVelocity = rv, contacts = new[] { new ContactPoint { normal = rv.normalized } } };
            target.SendMessage(msg, Make(relativeVelocity), SendMessageOptions.DontRequireReceiver);
            other.SendMessage(msg, Make(-relativeVelocity), SendMessageOptions.DontRequireReceiver);
        }

        /// Two colliders enter (or stay in) a trigger contact: OnTriggerEnter (or OnTriggerStay) to each, with the other.
        public static void Trigger(Collider a, Collider b, bool stay = false)
        {
            string msg = stay ? "OnTriggerStay" : "OnTriggerEnter";
            a.gameObject.SendMessage(msg, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(msg, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
