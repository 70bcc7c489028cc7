/*
 * Flattens the triangles of scene mesh renderers into one world-space vertex array with shared
 * vertices, an index array of three entries per triangle, and one bounding box per triangle, all
 * stored in a binary-serialized asset. Build gathers the meshes and welds vertices that share an
 * exact position. RecalculateBounds then derives the boxes from that result. Count and GetBounds
 * are indexed by triangle, the same way as GetTriangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Base
{
    [PreferBinarySerialization]
    [CreateAssetMenu(fileName = "SceneGeometry", menuName = "BL/Navigation/SceneGeometry")]
    public class SceneGeometry : ScriptableObject
    {
        [HideInInspector, SerializeField] Vector3[] vertices;
        [HideInInspector, SerializeField] int[] indices;
        [HideInInspector, SerializeField] Bounds[] bounds;

        public int Count => bounds.Length;
        public int VertCount => vertices.Length;
        public int TriangleCount => indices.Length / 3;

        public Bounds GetBounds(int idx) => bounds[idx];

        public void Clear()
        {
            vertices = Array.Empty<Vector3>();
            indices = Array.Empty<int>();
            bounds = Array.Empty<Bounds>();
        }

        public void GetTriangle(int triangleID, out Vector3 v0, out Vector3 v1, out Vector3 v2)
        {
            int tri0 = indices[3 * triangleID];
            int tri1 = indices[3 * triangleID + 1];
            int tri2 = indices[3 * triangleID + 2];

            v0 = vertices[tri0];
            v1 = vertices[tri1];
            v2 = vertices[tri2];
        }

        [ContextMenu("Build All")]
        public void Build() => Build(FindObjectsOfType<MeshRenderer>());

        public void Build(IEnumerable<MeshRenderer> renderers)
        {
            // Maps each distinct world position to its index in first-seen order, and later
            // becomes the vertex array.
            Dictionary<Vector3, int> vertsOrdered = new Dictionary<Vector3, int>();
            List<int> inds = new List<int>();
            List<Vector3> verts = new List<Vector3>();
            List<int> meshInds = new List<int>();

            // Setting w = 1 makes the matrix multiply apply translation as well as rotation and
            // scale. Assigning the Vector4 result to a Vector3 drops w.
            Vector4 V4(Vector3 v) => new Vector4(v.x, v.y, v.z, 1);

            foreach (var rend in renderers)
            {
                // Disabled renderers, and renderers without a MeshFilter or a shared mesh, are
                // left out.
                if (!rend.enabled) continue;

                var filter = rend.GetComponent<MeshFilter>();
                if (filter == null || !filter.sharedMesh) continue;

                var localToWorld = filter.transform.localToWorldMatrix;
                var mesh = filter.sharedMesh;

                verts.Clear();
                mesh.GetVertices(verts);
                // The indices of every submesh are taken three at a time as triangles.
                for (int subMesh = 0; subMesh < mesh.subMeshCount; subMesh++)
                {
                    meshInds.Clear();
                    mesh.GetIndices(meshInds, subMesh);

                    for (int iMeshInd = 0; iMeshInd < meshInds.Count; iMeshInd += 3)
                    {
                        int i = meshInds[iMeshInd];
                        int j = meshInds[iMeshInd + 1];
                        int k = meshInds[iMeshInd + 2];

                        var v0 = localToWorld * V4(verts[i]);
                        var v1 = localToWorld * V4(verts[j]);
                        var v2 = localToWorld * V4(verts[k]);

                        // Remaps mesh-local indices to the shared ones. Because Dictionary uses
                        // Vector3.Equals, which compares exactly, only corners at identical float
                        // positions are merged.
                        i = GetVertIndex(vertsOrdered, v0);
                        j = GetVertIndex(vertsOrdered, v1);
                        k = GetVertIndex(vertsOrdered, v2);

                        inds.Add(i);
                        inds.Add(j);
                        inds.Add(k);
                    }
                }
            }

            indices = inds.ToArray();
            // Sorting by assigned index puts each position at the index the triangles reference.
            vertices = vertsOrdered.OrderBy(kv => kv.Value).Select(kv => kv.Key).ToArray();
            RecalculateBounds();
        }

        void RecalculateBounds()
        {
            // Resizes to one box per triangle, keeping existing elements.
            Array.Resize(ref bounds, indices.Length / 3);
            for (int i = 0; i < bounds.Length; i++)
            {
                int tri0 = indices[3 * i];
                int tri1 = indices[3 * i + 1];
                int tri2 = indices[3 * i + 2];

                Vector3 a = vertices[tri0];
                Vector3 b = vertices[tri1];
                Vector3 c = vertices[tri2];
                Vector3 min = default;
                Vector3 max = default;
                // The Vector3 indexer values 0, 1 and 2 cover x, y and z.
                for (int v = 0; v < 3; v++)
                {
                    min[v] = Mathf.Min(a[v], b[v], c[v]);
                    max[v] = Mathf.Max(a[v], b[v], c[v]);
                }
                bounds[i].SetMinMax(min, max);
            }
        }

        int GetVertIndex(Dictionary<Vector3, int> vertices, Vector3 vertex)
        {
            if (vertices.TryGetValue(vertex, out int vertIndex)) return vertIndex;

            // A new position gets the dictionary's size before insertion as its index, so the
            // third distinct position gets 2.
            vertIndex = vertices.Count;
            vertices[vertex] = vertIndex;

            return vertIndex;
        }
    }
}
