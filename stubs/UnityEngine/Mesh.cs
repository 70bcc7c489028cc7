// Plain stand-in for the Unity engine, not the engine: mesh data, the components that hold and
// show a mesh, and a terrain. The mesh keeps what is set and gives it back; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertices = Array.Empty<Vector3>();
        readonly List<int[]> subMeshes = new List<int[]>();

        public int subMeshCount => subMeshes.Count;

        public void Clear(bool keepVertexLayout)
        {
            vertices = Array.Empty<Vector3>();
            subMeshes.Clear();
        }

        public void SetVertices(Vector3[] inVertices) => vertices = (Vector3[])inVertices.Clone();

        public void GetVertices(List<Vector3> result)
        {
            result.Clear();
            result.AddRange(vertices);
        }

        public void SetIndices(List<int> indices, MeshTopology topology, int submesh)
        {
            while (subMeshes.Count <= submesh) subMeshes.Add(Array.Empty<int>());
            subMeshes[submesh] = indices.ToArray();
        }

        public void GetIndices(List<int> result, int submesh)
        {
            result.Clear();
            result.AddRange(subMeshes[submesh]);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class MeshRenderer : Renderer { }

    /// <summary>
    /// The engine keeps a terrain's size and height map in its data asset; the stand-in holds them
    /// itself: heights[z, x] in world units over a grid spread evenly across size.x by size.z.
    /// </summary>
    public sealed class Terrain : Behaviour
    {
        public Vector3 size;
        public float[,] heights;

        /// <summary>
        /// Height of the surface under a world position, relative to the terrain's own y, found
        /// bilinearly in the grid; positions off the terrain take its nearest edge.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            int lastX = heights.GetLength(1) - 1;
            int lastZ = heights.GetLength(0) - 1;
            float fx = Mathf.InverseLerp(0f, size.x, local.x) * lastX;
            float fz = Mathf.InverseLerp(0f, size.z, local.z) * lastZ;
            int x0 = (int)fx;
            int z0 = (int)fz;
            int x1 = Math.Min(x0 + 1, lastX);
            int z1 = Math.Min(z0 + 1, lastZ);

            float near = Mathf.Lerp(heights[z0, x0], heights[z0, x1], fx - x0);
            float far = Mathf.Lerp(heights[z1, x0], heights[z1, x1], fx - x0);
            return Mathf.Lerp(near, far, fz - z0);
        }
    }
}
