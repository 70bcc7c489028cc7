/*
 * Holds the open heightfield: a grid of span chains, one head per column, plus border-distance and
 * region-count fields that callers fill. AllSpans walks the columns from the first to the last and
 * follows each chain through Next. AllSpansInverted walks the columns in reverse order but still
 * follows each chain forward.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Base.Nav
{

    [System.Serializable]
    public class HeightFieldOpen
    {
        public GridCollection<HeightSpanOpen> Spans;
        public int BorderMinDistance;
        public int BorderMaxDistance;
        public int RegionCount;

        public HeightSpanOpen this[int idx] => Spans[idx];
        public HeightSpanOpen this[int w, int d] => Spans[w, d];

        public HeightFieldOpen(BakeArea area)
        {
            // Grid dimensions come from the area's cell counts, and every column starts empty.
            Spans = new GridCollection<HeightSpanOpen>(area.WidthCount, area.DepthCount);
        }

        public IEnumerable<HeightSpanOpen> AllSpans()
        {
            // Depth is the outer loop, so the output runs depth by depth, unlike the grid's
            // width-major storage.
            for (int depthIndex = 0; depthIndex < Spans.DepthCount; depthIndex++)
            for (int widthIndex = 0; widthIndex < Spans.WidthCount; widthIndex++)
            {
                var span = Spans[widthIndex, depthIndex];
                // The bool conversion stops at null or an unloaded span, which ends the chain.
                while (span)
                {
                    yield return span;
                    span = span.Next;
                }
            }
        }

        public IEnumerable<HeightSpanOpen> AllSpansInverted()
        {
            for (int depthIndex = Spans.DepthCount - 1; depthIndex >= 0; depthIndex--)
            for (int widthIndex = Spans.WidthCount - 1; widthIndex >= 0; widthIndex--)
            {
                var span = Spans[widthIndex, depthIndex];
                while (span)
                {
                    yield return span;
                    span = span.Next;
                }
            }
        }
        
        /// <summary>
        /// Checks only the two grid indices, not height.
        /// </summary>
        public bool InsideBounds(int widthIdx, int depthIdx)
        {
            return widthIdx >= 0 && depthIdx >= 0 && widthIdx < Spans.WidthCount &&
                   depthIdx < Spans.DepthCount;
        }
    }
}
