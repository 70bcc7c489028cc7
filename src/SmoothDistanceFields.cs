/*
 * Smooths each span's DistanceToBorder with a 3 by 3 average, raising values at or below
 * SmoothingThreshold to the threshold, then recomputes the height field's border distance range.
 * New values go into a dictionary first, so every average reads unsmoothed distances. A threshold
 * of 0 or less leaves everything unchanged and yields no status.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class SmoothDistanceFields : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;
            if(config.SmoothingThreshold <= 0)
                yield break;

            var newDists = new Dictionary<HeightSpanOpen, int>(hf.Spans.Count);
            foreach(var span in hf.AllSpans())
            {
                //Get average distance for the current center and 8 neighbours
                int d = span.DistanceToBorder;
                if(d <= config.SmoothingThreshold)
                {
                    newDists[span] = config.SmoothingThreshold;
                    continue;
                }
                
                int sum = d;
                for(int i = 0; i < 4; i++)
                {
                    var neighbour = span.GetNeighbour(i);
                    if(!neighbour)
                    {
                        // A missing neighbour counts the span's own distance twice, once for
                        // itself and once for the diagonal reached through it; for example d = 6
                        // adds 12.
                        sum += 2 * d;
                        continue;
                    }
                    sum += neighbour.DistanceToBorder;

                    neighbour = neighbour.GetNeighbour((i + 1) % 4);
                    if(!neighbour)
                    {
                        // A missing diagonal counts d once.
                        sum += d;
                        continue;
                    }
                    sum += neighbour.DistanceToBorder;
                }

                // Example: sum 50 gives 50 / 9 = 5.56, which rounds to 6.
                newDists.Add(span, NavUtils.RoundToInt(sum / 9.0f));
            }

            // The range starts inverted so the first value sets both bounds.
            hf.BorderMinDistance = int.MaxValue;
            hf.BorderMaxDistance = int.MinValue;
            foreach(var item in newDists)
            {
                item.Key.DistanceToBorder = item.Value;
                hf.BorderMaxDistance = NavUtils.Max(hf.BorderMaxDistance, item.Value);
                hf.BorderMinDistance = NavUtils.Min(hf.BorderMinDistance, item.Value);
            }

            yield return new BakeProcessStatus(data, this);
        }
    }
}
