/*
 * Stores one int per cell over a rectangular patch of the grid that starts at minWidthIdx,
 * minDepthIdx, with entries laid out width-major.
 */
using System;
using UnityEngine;

namespace Base.Nav
{
    [Serializable]
    public class VerticalOffset
    {
        public const int UNSET = int.MaxValue;

        public int minWidthIdx;

        public int minDepthIdx;

        public int width;

        public int depth;

        public int[] data;

        /// <summary>
        /// Entry (w, d) sits at (w - minWidthIdx) * depth + (d - minDepthIdx), so with a depth of
        /// 3, offset (2, 1) is entry 7. Reads clamp to the nearest patch edge; writes do not.
        /// </summary>
        public int this[int w, int d]
        {
            get
            {
                var xi = NavUtils.Max(w - minWidthIdx, 0);
                var zi = NavUtils.Max(d - minDepthIdx, 0);
                var idx = NavUtils.Min(xi, width - 1) * depth + NavUtils.Min(zi, depth - 1);
                return data[idx];
            }
            set
            {
                var xi = (w - minWidthIdx) * depth;
                var zi = d - minDepthIdx;
                data[xi + zi] = value;
            }
        }

        public bool InPatch(int globalWidthIdx, int globalDepthIdx)
        {
            return
                globalWidthIdx >= minWidthIdx &&
                globalDepthIdx >= minDepthIdx &&
                globalWidthIdx < minWidthIdx + width &&
                globalDepthIdx < minDepthIdx + depth;
        }

        /// <summary>
        /// Fills every entry with UNSET; when data is null there is nothing to fill.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < data?.Length; i++)
            {
                data[i] = UNSET;
            }
        }
    }
}
