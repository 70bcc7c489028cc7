/*
 * Stores one item per cell of a width-by-depth grid in a flat array. The layout is width-major, so
 * each width index owns a run of depthCount consecutive slots. Id2Idx and Idx2Id convert between
 * (w, d) pairs and flat indices.
 */
using System;

using UnityEngine;

namespace Base.Nav
{

    [Serializable]
    public class GridCollection<T>
    {
        [SerializeField] T[] spans;
        [SerializeField] int widthCount;
        [SerializeField] int depthCount;

        public int WidthCount => widthCount;
        public int DepthCount => depthCount;

        public GridCollection(int widthCount, int depthCount)
        {
            this.widthCount = widthCount;
            this.depthCount = depthCount;
            // Every slot starts as default(T), which is null for class types.
            spans = new T[widthCount * depthCount];
        }

        public int Count => spans.Length;
        public int Length => spans.Length;

        public T this[int idx] => spans[idx];
        public T this[int w, int d] => spans[Id2Idx(w, d)];

        /// <summary>
        /// With depthCount 5, (w 2, d 3) maps to 2*5+3 = 13, and Idx2Id on 13 gives back w 2, d 3.
        /// </summary>
        public int Id2Idx(int w, int d) => w * depthCount + d;
        int Idx2Row(int idx) => idx / depthCount;
        int Idx2Col(int idx) => idx % depthCount;

        public void Idx2Id(int idx, out int w, out int d)
        {
            w = Idx2Row(idx);
            d = Idx2Col(idx);
        }

        public void Replace(int w, int d, T span)
        {
            int idx = Id2Idx(w, d);
            Replace(idx, span);
        }

        public void Replace(int idx, T span)
        {
            spans[idx] = span;
        }

        public void Add(int w, int d, T span)
        {
            int idx = Id2Idx(w, d);
            Add(idx, span);
        }

        /// <summary>
        /// Add overwrites the slot just as Replace does.
        /// </summary>
        public void Add(int idx, T span)
        {
            spans[idx] = span;
        }
        
        /// <summary>
        /// Coordinates outside the grid return default(T) instead of throwing.
        /// </summary>
        public T GetSafely(int w, int d)
        {
            if (w < 0 || w >= widthCount) return default;
            if (d < 0 || d >= depthCount) return default;
            
            return this[w, d];
        }
    }
}
