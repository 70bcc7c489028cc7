/*
 * Stores a triangle mesh as flat arrays: three xyz floats per vertex, three vertex indices per
 * triangle and one region per triangle.
 */
using System;
using UnityEngine;

namespace Base.Nav
{
    [Serializable]
    public class NavGraph
    {
        /// <summary>
        /// Mesh vertices
        /// </summary>
        public float[] vertices;

        /// <summary>
        /// Per triangle indices of <see cref="vertices"/>
        /// </summary>
        public int[] indices;

        /// <summary>
        /// Per triangle region index
        /// </summary>
        public int[] triangleRegions;

        /// <summary>
        /// Triangle idx uses indices[3*idx .. 3*idx+2], and vertex k sits at vertices[3*k ..
        /// 3*k+2], so triangle 2 reads indices 6, 7 and 8.
        /// </summary>
        public void GetTriangleVerts(int idx, out Vector3 v0, out Vector3 v1, out Vector3 v2)
        {
            var indiceA = this.indices[3 * idx];
            var indiceB = this.indices[3 * idx + 1];
            var indiceC = this.indices[3 * idx + 2];

            v0.x = this.vertices[3 * indiceA];
            v0.y = this.vertices[3 * indiceA + 1];
            v0.z = this.vertices[3 * indiceA + 2];

            v1.x = this.vertices[3 * indiceB];
            v1.y = this.vertices[3 * indiceB + 1];
            v1.z = this.vertices[3 * indiceB + 2];

            v2.x = this.vertices[3 * indiceC];
            v2.y = this.vertices[3 * indiceC + 1];
            v2.z = this.vertices[3 * indiceC + 2];
        }

        /// <summary>
        /// This count comes from triangleRegions, so it matches the number of triangles only while
        /// that array has one entry per three indices.
        /// </summary>
        public int TriangleCount => this.triangleRegions.Length;

        public int VertCount => this.vertices.Length / 3;
    }
}
