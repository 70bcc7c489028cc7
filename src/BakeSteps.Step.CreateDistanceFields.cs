/*
 * Computes, for each open span, a distance to the nearest border span through repeated passes.
 * Each pass reads the neighbour distances left by the previous pass and writes its results to a
 * cache, then copies the cache back, so no thread reads a half-updated span. Passes repeat while
 * any span is still negative. Positive distances are then scaled down, and the field's largest and
 * smallest values are recorded.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Base.Nav
{
    public class CreateDistanceFields : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            HeightFieldOpen target = data.HeightFieldOpen;

            // GroupBy removes duplicate spans, and -1 marks a distance not yet found.
            var cache = new ConcurrentDictionary<HeightSpanOpen, int>(target.AllSpans()
                .GroupBy(s => s)
                .ToDictionary(s => s.Key, x => -1));

            bool iterate = false;
            do
            {
                Parallel.ForEach(cache.Keys, (span, state) =>
                {
                    // A span already at 0 is a border and stays fixed.
                    if (span.DistanceToBorder == 0)
                    {
                        return;
                    }

                    cache[span] = span.DistanceToBorder;

                    for (int dir = 0; dir < 4; dir++)
                    {
                        var nSpan = span.GetNeighbour(dir);
                        // A span with a missing neighbour in any direction is itself a border.
                        if (!nSpan)
                        {
                            cache[span] = 0;
                            return;
                        }

                        if (nSpan.DistanceToBorder >= 0)
                        {
                            // An orthogonal step costs 10 and a diagonal step costs 15. The
                            // diagonal is reached through the neighbour's next direction, and a
                            // missing diagonal makes the distance 0.
                            int distance = nSpan.DistanceToBorder + 10;
                            var diNSpan = nSpan.GetNeighbour((dir + 1) % 4);
                            if (!diNSpan)
                            {
                                distance = NavUtils.Min(distance, 0);
                            }
                            else if (diNSpan.DistanceToBorder != -1)
                            {
                                distance = NavUtils.Min(distance, diNSpan.DistanceToBorder + 15);
                            }

                            // The smallest candidate is kept; a negative cache entry means there
                            // is no candidate yet.
                            if (cache[span] < 0)
                            {
                                cache[span] = distance;
                            }
                            else
                            {
                                cache[span] = NavUtils.Min(cache[span], distance);
                            }
                        }
                    }
                });

                iterate = false;

                Parallel.ForEach(cache.Keys, (span, state) =>
                {
                    span.DistanceToBorder = cache[span];
                    if (span.DistanceToBorder < 0)
                    {
                        iterate = true;
                    }
                });
            } while (iterate);

            Parallel.ForEach(cache.Keys, (span) =>
            {
                if (span.DistanceToBorder > 0)
                {
                    // Dividing by 5 makes one orthogonal step worth 2: a span beside a border gets
                    // 10, which becomes 2.
                    span.DistanceToBorder /= 5;
                    lock (target)
                    {
                        target.BorderMaxDistance = NavUtils.Max(target.BorderMaxDistance, span.DistanceToBorder);
                        target.BorderMinDistance = NavUtils.Min(target.BorderMinDistance, span.DistanceToBorder);
                    }
                }
            });

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
