using System;
using UnityEngine;

namespace Base.Nav
{
    [Serializable]
    public class PolyMeshField
    {
        public const int NULL_INDEX = -1;

        /// <summary>
        /// Fixed at construction because both the polys layout and PolyCount depend on it.
        /// </summary>
        public readonly int MaxVertsPerPoly;

        /// <summary>
        /// Mesh vertices
        /// </summary>
        public int[] verts;

        /// <summary>
        /// Per Poly (2 * MaxVertsPerPoly) : MaxVertsPerPoly: indices of vertices, MaxVertsPerPoly: adjacent poly indices
        /// </summary>
        public int[] polys;

        /// <summary>
        /// Per Poly region index
        /// </summary>
        public int[] polyRegions;

        /// <summary>
        /// Each poly takes 2 * MaxVertsPerPoly ints, so with 6 verts per poly, 120 ints give 10
        /// polys.
        /// </summary>
        public int PolyCount => polys.Length / (2 * MaxVertsPerPoly);
        public int VertCount => verts.Length / 3;

        public PolyMeshField(int maxVertsPerPoly)
        {
            this.MaxVertsPerPoly = maxVertsPerPoly;
        }
    }
}
