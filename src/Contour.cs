/*
 * Stores one region's outline as flat integer arrays with four values per vertex, kept as both raw
 * and final vertices. ContourSet collects these outlines for the whole open heightfield. The
 * getters read the first three values of a vertex and skip the fourth.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Base.Nav
{
    [System.Serializable]
    public class Contour
    {
        public int RegionID;

        /// Region verts [(x, y, z, region) * n]
        public int[] rawVerts;

        /// Final verts [(x, y, z, region) * n]
        public int[] verts;

        /// <summary>
        /// Counts the four-value groups, so an array of length 12 gives 3 vertices.
        /// </summary>
        public int RawVertsCount => rawVerts.Length / 4;
        public int vertCount => verts.Length / 4;

        public void GetVert(int idx, out int px, out int py, out int pz)
        {
            // Vertex idx starts at 4*idx, so idx 2 reads entries 8, 9 and 10.
            px = verts[4 * idx];
            py = verts[4 * idx + 1];
            pz = verts[4 * idx + 2];
        }

        public void GetRawVert(int idx, out int px, out int py, out int pz)
        {
            px = rawVerts[4 * idx];
            py = rawVerts[4 * idx + 1];
            pz = rawVerts[4 * idx + 2];
        }

        public Contour(int regionID, IEnumerable<int> rawVerts, IEnumerable<int> verts)
        {
            RegionID = regionID;

            // Both sequences are copied into new arrays, so later changes to the sources don't
            // reach the contour.
            this.rawVerts = rawVerts.ToArray();
            this.verts = verts.ToArray();
        }
    }

    /// Collection of <see cref="Contour"/> objects that span complete heightfield open span
    /// set
    [System.Serializable]
    public class ContourSet : IEnumerable<Contour>
    {
        [SerializeField] List<Contour> contours;

        public ContourSet(int initialSize)
        {
            contours = new List<Contour>(initialSize);
        }

        /// <summary>
        /// Out-of-range indices return null instead of throwing.
        /// </summary>
        public Contour this[int idx] => idx < 0 || idx >= Count ? null : contours[idx];

        public void Add(Contour contour)
        {
            contours.Add(contour);
        }

        public int Count => contours.Count;

        /// <summary>
        /// Indexing fresh on each step means contours added during iteration are also visited,
        /// where List enumeration would throw.
        /// </summary>
        public IEnumerator<Contour> GetEnumerator()
        {
            for (int i = 0; i < contours.Count; i++)
            {
                yield return contours[i];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            => GetEnumerator();
    }
}
