/*
 * Builds a box mesh in Start whose six faces are each split into a grid of cells, and attaches it
 * through a new MeshFilter and an existing or added MeshRenderer. createFace appends one face's
 * vertices, UVs and triangle indices to shared lists, offsetting its indices by the vertices
 * already added, and Start then copies the lists into the Mesh. Each face is built twice with one
 * axis reversed, which gives the second copy the opposite winding so the box shows from inside and
 * outside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshGenerator : MonoBehaviour
{
    Vector3 segmentSize;
    public Vector3 size = Vector3.one;
    public Vector3 segments = Vector3.one;

    public bool generateUvs = true;
    public bool generateNormals = true;

    List<Vector3> vertices = new List<Vector3>();
    List<Vector3> normals = new List<Vector3>();
    List<Vector4> tangents = new List<Vector4>();
    List<Vector2> uv = new List<Vector2>();
    List<Vector2> uv2 = new List<Vector2>();
    List<int> triangles = new List<int>();

    public string assetName = "Assets/cube.asset";

    // Use this for initialization
    private void Start()
    {
        // Size of one grid cell along each axis, e.g. size (2,1,1) with segments (4,1,1) gives
        // (0.5,1,1).
        segmentSize = new Vector3(size.x / segments.x, size.y / segments.y, size.z / segments.z);

        Mesh m = new Mesh();

        createFace(Vector3.left, Vector3.back, Vector3.up);
        createFace(Vector3.up, Vector3.right, Vector3.forward);
        createFace(Vector3.right, Vector3.forward, Vector3.up);
        createFace(Vector3.down, Vector3.right, Vector3.back);
        createFace(Vector3.forward, Vector3.up, Vector3.right);
        createFace(Vector3.back, Vector3.down, Vector3.right);

        createFace(Vector3.left, Vector3.forward, Vector3.up);
        createFace(Vector3.up, Vector3.right, Vector3.back);
        createFace(Vector3.right, Vector3.back, Vector3.up);
        createFace(Vector3.down, Vector3.right, Vector3.forward);
        createFace(Vector3.forward, Vector3.down, Vector3.right);
        createFace(Vector3.back, Vector3.up, Vector3.right);

        m.vertices = vertices.ToArray();
        m.triangles = triangles.ToArray();
        // The mesh's UVs come from uv2, where interior coordinates are pulled to 0.5.
        m.uv = uv2.ToArray();

        MeshFilter filter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
        if (renderer == null)
        {
            renderer = gameObject.AddComponent<MeshRenderer>();
        }

        filter.mesh = m;
        // Normals and tangents are computed by Unity from the assigned triangles.
        m.RecalculateNormals();
        m.RecalculateTangents();
    }

    void createFace(Vector3 offset, Vector3 xAxis, Vector3 yAxis)
    {
        Vector3 normal = offset;
        // Scaling a unit axis by segments picks that axis's count, e.g. yAxis up with segments
        // (2,3,4) gives 3; Math.Round turns the float into a whole count.
        int ySegments = (int)Math.Round(Vector3.Scale(yAxis, segments).magnitude);
        int xSegments = (int)Math.Round(Vector3.Scale(xAxis, segments).magnitude);
        Vector3 xOffset = Vector3.Scale(xAxis, size);
        Vector3 yOffset = Vector3.Scale(yAxis, size);
        float xScale = Vector3.Scale(xAxis, segmentSize).magnitude;
        float yScale = Vector3.Scale(yAxis, segmentSize).magnitude;

        xOffset *= -.5f;
        yOffset *= -.5f;

        // The face starts at the centre of its side, half the size along the normal, moved back by
        // half the size along both face axes, e.g. the up face of a unit cube with axes right and
        // forward starts at (-0.5,0.5,-0.5).
        offset.Scale(size);
        offset *= .5f;
        offset += xOffset + yOffset;

        Debug.Log(offset.ToString());
        Debug.Log("xScale: " + xScale);
        Debug.Log("yScale: " + yScale);

        // Index of this face's first vertex in the shared list, so its triangles point at its own
        // vertices; with one segment per axis the second face starts at 4.
        int triangleOffset = vertices.Count;
        Vector4 tangent = xAxis.normalized;
        tangent.w = 1;
        int vCount = 0;
        // A face with n by m cells gets (n+1)(m+1) vertices laid out row by row, x fastest, so
        // vertex (x,y) sits at triangleOffset + y(n+1) + x.
        for (int y = 0; y <= ySegments; y++)
        {
            for (int x = 0; x <= xSegments; x++)
            {
                Debug.Log("x: " + (xAxis * xScale * x).ToString());
                Debug.Log("y: " + (yAxis * yScale * y).ToString());
                Vector3 vector = xAxis * xScale * x + yAxis * yScale * y + offset;
                Debug.Log("x: " + x + ", y: " + y + ": " + vector.ToString());
                vertices.Add(vector);
                normals.Add(normal);
                tangents.Add(tangent);

                float uvX = (float)x / xSegments;
                float uvY = (float)y / ySegments;
                uv.Add(new Vector2(uvX, uvY));

                // Coordinates strictly between 0.1 and 0.9 snap to 0.5, e.g. with 4 segments 0.25,
                // 0.5 and 0.75 all become 0.5 while 0 and 1 stay, so interior vertices all sample
                // the texture centre.
                if (uvX > 0.1f && uvX < 0.9f)
                {
                    uvX = 0.5f;
                }
                if (uvY > 0.1f && uvY < 0.9f)
                {
                    uvY = 0.5f;
                }
                uv2.Add(new Vector2(uvX, uvY));

                vCount++;
            }
        }

        // Two triangles per cell, three indices each.
        int[] tris = new int[xSegments * ySegments * 6];
        int tIndex = 0;
        int triangleIndex = triangleOffset;
        for (int y = 0; y < ySegments; y++)
        {
            for (int x = 0; x < xSegments; x++)
            {
                // The cell whose lower-left vertex is i uses triangles (i, i+n+1, i+1) and (i+1,
                // i+n+1, i+n+2) with n as xSegments; reversing an axis in the caller flips which
                // side these face.
                tris[tIndex] = triangleIndex;
                tris[tIndex + 3] = tris[tIndex + 2] = triangleIndex + 1;
                tris[tIndex + 4] = tris[tIndex + 1] = triangleIndex + xSegments + 1;
                tris[tIndex + 5] = triangleIndex + xSegments + 2;

                tIndex += 6;
                triangleIndex++;
            }
            // Skips the last vertex of each row, which starts no cell, e.g. with 2 cells per row
            // the rows begin at 0 and 3.
            triangleIndex++;
        }
        triangles.AddRange(tris);
    }
}
