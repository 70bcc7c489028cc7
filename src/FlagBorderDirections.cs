/*
 * Sets each span's Flags to a 4-bit mask with bit i set where neighbour i is missing or in another
 * region. Null spans get 0. Spans with all four bits set are cleared and counted into
 * DiscardedContours, which is added to rather than reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class FlagBorderDirections : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;
            int numDiscarded = data.DiscardedContours;
            foreach(var span in hf.AllSpans())
            {
                span.Flags = 0;

                if(span.RegionID == -1)
                    continue;

                for(int i = 0; i < 4; i++)
                {
                    var neighbour = span.GetNeighbour(i);
                    if(!neighbour || span.RegionID != neighbour.RegionID)
                        continue;

                    span.Flags |= 1 << i;
                }

                // Example: only neighbour 0 in the same region gives 0001, which the flip turns
                // into 1110 (14).
                span.Flags ^= 15;
                if(span.Flags == 15)
                {
                    numDiscarded++;
                    span.Flags = 0;
                }
            }

            data.DiscardedContours = numDiscarded;

            yield return new BakeProcessStatus(data, this);
        }
    }
}
