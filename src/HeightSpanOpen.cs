/*
 * Represents one open span in a heightfield column: a floor and height in cell units, a link to
 * the next span in the column, four neighbour links, and region and distance fields. A span counts
 * as present only when it is not null and loaded, which the bool conversion checks and which chain
 * walks rely on. The equality operators throw when exactly one side is null, so null checks must
 * use the bool conversion.
 */
using System;

using UnityEngine;

namespace Base.Nav
{
    [System.Serializable]
    public class HeightSpanOpen
    {
        [SerializeField] bool loaded;
        [SerializeField] SpanFlags flags;

        public int Flags;

        public readonly int w;
        public readonly int d;

        public int RegionID;
        public int Floor => floor;
        public int Height => height;
        /// <summary>
        /// Ceiling is floor plus height, so floor 4 with height 3 gives 7.
        /// </summary>
        public int Ceiling => Floor + Height;

        /*
         *  height[n]
         *         _____
         *        /     \
         *  ____/       \____
         *          |
         *     floor[n] 
         */
        [SerializeField] int distanceToRegionCore;
        [SerializeField] public int DistanceToBorder;

        [SerializeField] int floor;
        [SerializeField] int height;

        /// <summary>
        /// Without SerializeField, the Next and neighbour links are not part of Unity
        /// serialization.
        /// </summary>
        HeightSpanOpen next;
        readonly HeightSpanOpen[] neighbours;

        public HeightSpanOpen GetNeighbour(int idx) => neighbours[idx];
        public void SetNeighbour(int idx, HeightSpanOpen value) => neighbours[idx] = value;

        public int DistanceToRegionCore
        {
            get => distanceToRegionCore;
            set => distanceToRegionCore = value;
        }

        public HeightSpanOpen Next
        {
            get => next;
            set => next = value;
        }

        public HeightSpanOpen(int w, int d, int floor, int height)
        {
            this.w = w;
            this.d = d;
            this.floor = floor;
            this.height = height;

            neighbours = new HeightSpanOpen[4];
            // A value of -1 marks the distances and the region as not yet assigned.
            DistanceToBorder = -1;
            distanceToRegionCore = -1;
            RegionID = -1;

            // Setting loaded here is what makes the bool conversion report the span as present.
            loaded = true;
        }

        /// <summary>
        /// Writes 8 region IDs starting at insertIndex: the direct neighbours in slots 0 to 3 by
        /// direction, and the diagonals in slots 4 to 7. A slot stays -1 where no span is reached.
        /// </summary>
        public void GetDetailedRegionMap(int[] outv, int insertIndex)
        {
            for (int i = 0; i < 8; i++) outv[insertIndex + i] = -1;

            for (int i = 0; i < 4; i++)
            {
                var neighbour = GetNeighbour(i);
                if (!neighbour) continue;

                outv[insertIndex + i] = neighbour.RegionID;

                // (i + 1) & 3 wraps to the next direction, so from neighbour i this reaches the
                // diagonal stored at slot i + 4.
                var neighbourClock = neighbour.GetNeighbour((i + 1) & 0x3);
                if (neighbourClock)
                    outv[insertIndex + i + 4] = neighbourClock.RegionID;

                // (i + 3) & 3 is the previous direction, so from neighbour 0 the diagonal goes to
                // slot 3 + 4 = 7. Each diagonal can be reached from two sides, and the later write
                // wins.
                neighbourClock = neighbour.GetNeighbour((i + 3) & 0x3);
                if (neighbourClock)
                    outv[insertIndex + ((i + 3) & 0x3) + 4] = neighbourClock.RegionID;
            }
        }

        public static implicit operator bool(HeightSpanOpen span)
            => !ReferenceEquals(span, null) && span.loaded;

        public static bool operator ==(HeightSpanOpen span1, HeightSpanOpen span2)
        {
            if (ReferenceEquals(span1, null) && ReferenceEquals(span2, null)) return true;
            if (ReferenceEquals(span1, null) || ReferenceEquals(span2, null))
                throw new Exception("Shouldn't compare span to null, use bool operator instead");

            // This class doesn't override Equals, so this compares references.
            return span1.Equals(span2);
        }

        public static bool operator !=(HeightSpanOpen span1, HeightSpanOpen span2)
            => !(span1 == span2);
    }
}
