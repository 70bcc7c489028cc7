/*
 * Represents one solid span in a column, running from Min to Max with surface flags and chained to
 * the next span through Next. AllSpans yields every span of every column with depth as the outer
 * loop. The bool conversion treats null or unloaded spans as absent, which ends each walk.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Base.Nav
{
    [System.Serializable]
    public class HeightSpanSolid
    {
        [SerializeField] bool loaded;

        public int Min;
        public int Max;

        public SpanFlags Flags;

        public HeightSpanSolid Next;

        public HeightSpanSolid(int min, int max, SpanFlags flags)
        {
            Min = min;
            Max = max;
            Flags = flags;

            loaded = true;
        }

        public static IEnumerable<HeightSpanSolid> AllSpans(GridCollection<HeightSpanSolid> spans)
        {
            for (int depthIndex = 0; depthIndex < spans.DepthCount; depthIndex++)
            for (int widthIndex = 0; widthIndex < spans.WidthCount; widthIndex++)
            {
                var span = spans[widthIndex, depthIndex];
                while (span)
                {
                    yield return span;
                    span = span.Next;
                }
            }
        }

        /// <summary>
        /// span != null is a reference comparison here, since this class defines no == operator.
        /// </summary>
        public static implicit operator bool(HeightSpanSolid span)
            => span != null && span.loaded;
    }
}
