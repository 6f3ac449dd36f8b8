 /*
  * At start, turns the mesh inside out by negating every normal and flipping every triangle's
  * winding in each submesh, then gives the result to the mesh collider.
  */
 using UnityEngine;
 using UnityEngine.SceneManagement;
 
 [RequireComponent(typeof(MeshFilter))]
 public class ReverseNormals : MonoBehaviour 
 {
     void Start()
     {
         MeshFilter filter = GetComponent<MeshFilter>();
         if (filter != null)
         {
             // filter.mesh gives this object its own copy of the mesh, so other users of the
             // shared mesh are unchanged.
             Mesh mesh = filter.mesh;
             Vector3[] normals = mesh.normals;
             for (int i = 0; i < normals.Length; i++)
                 normals[i] = -normals[i];
             mesh.normals = normals;
 
             for (int m = 0; m < mesh.subMeshCount; m++)
             {
                 int[] triangles = mesh.GetTriangles(m);
                 for (int i = 0; i < triangles.Length; i += 3)
                 {
                     // Swapping two indices reverses the winding: 0,1,2 becomes 1,0,2.
                     int temp = triangles[i + 0];
                     triangles[i + 0] = triangles[i + 1];
                     triangles[i + 1] = temp;
                 }
                 mesh.SetTriangles(triangles, m);
             }
         }
         MeshCollider collider = GetComponent<MeshCollider>();
         collider.sharedMesh = filter.mesh;
     }
 }
