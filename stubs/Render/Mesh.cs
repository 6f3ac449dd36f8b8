// Stands in for the engine's Mesh and MeshFilter: mesh data kept as given, normals and tangents
// computed from it, and MeshFilter.mesh giving each object its own copy on first use.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector4[] _tangents = new Vector4[0];
        Vector2[] _uv = new Vector2[0];
        List<int[]> _subMeshes = new List<int[]> { new int[0] };
        internal MeshFilter standInOwner;

        public Mesh() { name = ""; }

        // The engine hands out copies of its arrays; changes count only once assigned back.
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])_tangents.Clone(); set => _tangents = (Vector4[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
        public int subMeshCount => _subMeshes.Count;

        /// <summary>All sub-meshes' indices in order; setting makes a single sub-mesh.</summary>
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in _subMeshes) all.AddRange(s); return all.ToArray(); }
            set => _subMeshes = new List<int[]> { (int[])value.Clone() };
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (_subMeshes.Count <= submesh) _subMeshes.Add(new int[0]);
            _subMeshes[submesh] = (int[])triangles.Clone();
        }

        /// <summary>Each vertex gets the normalised sum of its triangles' area-weighted face normals.</summary>
        public void RecalculateNormals()
        {
            var sum = new Vector3[_vertices.Length];
            foreach (var tris in _subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = _vertices[tris[i]], b = _vertices[tris[i + 1]], c = _vertices[tris[i + 2]];
                    Vector3 n = Cross(Sub(b, a), Sub(c, a));
                    for (int k = 0; k < 3; k++) sum[tris[i + k]] = Add(sum[tris[i + k]], n);
                }
            for (int i = 0; i < sum.Length; i++) sum[i] = Normalise(sum[i]);
            _normals = sum;
        }

        /// <summary>
        /// Tangents along the direction in which the first uv coordinate grows, made perpendicular to
        /// the normals; w is -1 where the uv mapping is mirrored (the bitangent is cross(normal, tangent) * w).
        /// </summary>
        public void RecalculateTangents()
        {
            int count = _vertices.Length;
            var tan = new Vector3[count];
            var bitan = new Vector3[count];
            foreach (var tris in _subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int i1 = tris[i], i2 = tris[i + 1], i3 = tris[i + 2];
                    Vector3 e1 = Sub(_vertices[i2], _vertices[i1]), e2 = Sub(_vertices[i3], _vertices[i1]);
                    Vector2 w1 = UvAt(i1), w2 = UvAt(i2), w3 = UvAt(i3);
                    float s1 = w2.x - w1.x, t1 = w2.y - w1.y, s2 = w3.x - w1.x, t2 = w3.y - w1.y;
                    float det = s1 * t2 - s2 * t1;
                    if (det == 0f) continue; // no uv area: this triangle gives no direction
                    float r = 1f / det;
                    var sdir = new Vector3((t2 * e1.x - t1 * e2.x) * r, (t2 * e1.y - t1 * e2.y) * r, (t2 * e1.z - t1 * e2.z) * r);
                    var tdir = new Vector3((s1 * e2.x - s2 * e1.x) * r, (s1 * e2.y - s2 * e1.y) * r, (s1 * e2.z - s2 * e1.z) * r);
                    foreach (int v in new[] { i1, i2, i3 }) { tan[v] = Add(tan[v], sdir); bitan[v] = Add(bitan[v], tdir); }
                }
            var result = new Vector4[count];
            for (int i = 0; i < count; i++)
            {
                Vector3 n = i < _normals.Length ? _normals[i] : new Vector3(0, 0, 0);
                Vector3 t = Normalise(Sub(tan[i], Scale(n, Dot(n, tan[i]))));
                if (Dot(t, t) == 0f) // no uv direction reached this vertex: any direction across the normal
                    t = Normalise(System.Math.Abs(n.x) < 0.9f ? Cross(n, new Vector3(1, 0, 0)) : Cross(n, new Vector3(0, 1, 0)));
                float w = Dot(Cross(n, t), bitan[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(t.x, t.y, t.z, w);
            }
            _tangents = result;
        }

        /// <summary>The copy MeshFilter.mesh makes for one object.</summary>
        internal Mesh StandInCopy()
        {
            var m = new Mesh { name = name + " Instance", _vertices = _vertices, _normals = _normals, _tangents = _tangents, _uv = _uv };
            m._subMeshes = new List<int[]>(_subMeshes);
            return m; // arrays are shared until replaced: every setter stores a fresh array
        }

        Vector2 UvAt(int i) => i < _uv.Length ? _uv[i] : new Vector2(0, 0);
        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        static Vector3 Scale(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        static Vector3 Normalise(Vector3 a)
        {
            float len = (float)System.Math.Sqrt(Dot(a, a));
            return len > 1e-12f ? Scale(a, 1f / len) : new Vector3(0, 0, 0);
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }

        /// <summary>
        /// This object's own mesh: the first read copies the shared mesh (or makes an empty one) so
        /// that changes reach no other user of it. Setting assigns the given mesh.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null || _mesh.standInOwner != this)
                {
                    _mesh = _mesh == null ? new Mesh() : _mesh.StandInCopy();
                    _mesh.standInOwner = this;
                }
                return _mesh;
            }
            set => _mesh = value;
        }
    }
}
