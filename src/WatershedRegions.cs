/*
 * Divides spans into regions by a watershed on DistanceToBorder. Each local maximum above the
 * minimum distance seeds a region, and touching seeds are merged. Each region then gets a core
 * span near its centre and IDs are renumbered, after which regions grow level by level from the
 * highest distance down. The Region list is appended to data.Regions, and its count becomes
 * RegionCount.
 */
using System.Collections.Generic;
using System.Linq;

namespace Base.Nav
{
    public class WatershedRegions : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;
            var regions = new List<Region>();

            int minDistance = int.MaxValue;
            int maxDistance = int.MinValue;
            foreach(var cell in hf.AllSpans())
            {
                // All spans start unassigned so the flood below can claim them.
                cell.RegionID = -1;
                maxDistance = NavUtils.Max(maxDistance, cell.DistanceToBorder);
                minDistance = NavUtils.Min(minDistance, cell.DistanceToBorder);
            }

            for(int z = 0; z < area.DepthCount; z++)
            {
                for(int x = 0; x < area.WidthCount; x++)
                {
                    for(HeightSpanOpen cell = hf[x, z]; cell; cell = cell.Next)
                    {
                        // Spans at the minimum distance never seed a region.
                        if(cell.DistanceToBorder <= minDistance)
                            continue;

                        if(!IsLocalMax(cell))
                            continue;

                        // Seed IDs equal list indices only until merging removes entries;
                        // AdjustRegions renumbers them.
                        cell.RegionID = regions.Count;
                        regions.Add(new Region(cell, cell.RegionID));
                    }
                }
            }

            MergeNeighbouringMaxima(regions);
            AdjustRegions(regions);

            // Each flood grows a region by one ring, so at each level all regions are flooded again
            // until none grows; a region then holds every span it reaches at or above the level.
            int h = maxDistance;
            var processed = new HashSet<HeightSpanOpen>();
            for(; h >= minDistance; h--)
            {
                bool grown;
                do
                {
                    grown = false;
                    for(int i = 0; i < regions.Count; i++)
                    {
                        // processed is cleared for each region, so two regions may test the same
                        // span in one round; the one earlier in the list claims it first.
                        processed.Clear();
                        grown |= FloodNeighbours(regions[i], h, processed);
                    }
                } while(grown);
            }

            data.Regions.AddRange(regions);
            hf.RegionCount = regions.Count;

            yield return new BakeProcessStatus(data, this);
        }

        /// <summary>
        /// Grows the region by one ring: each of its spans at or above waterLevel claims every
        /// unassigned 4-neighbour that is also at or above waterLevel. Claimed spans are appended
        /// only after the scan, so they are not expanded in the same call. Returns whether any span
        /// was claimed.
        /// </summary>
        private bool FloodNeighbours(Region region, int waterLevel, HashSet<HeightSpanOpen> processed)
        {
            var neighbours = new HashSet<HeightSpanOpen>();

            foreach(var current in region.spans)
            {
                if(current.DistanceToBorder < waterLevel)
                    continue;

                for(int i = 0; i < 4; i++)
                {
                    var candidate = current.GetNeighbour(i);
                    if(!candidate || processed.Contains(candidate))
                        continue;
                    processed.Add(candidate);

                    if(candidate.RegionID >= 0)
                        continue;

                    if(candidate.DistanceToBorder < waterLevel)
                        continue;

                    candidate.RegionID = region.ID;
                    neighbours.Add(candidate);
                }
            }

            region.spans.AddRange(neighbours);
            return neighbours.Count > 0;
        }

        /// <summary>
        /// Picks each region's core as the span nearest, by |dw| + |dd|, to the mean w and d of its
        /// spans, and moves it to the front. It then sets every region's ID, and its spans'
        /// RegionID, to its list index. Spans are sorted by falling DistanceToBorder first, so on
        /// equal nearness the higher-distance span wins. Example: spans at w 0, 1, 2 with equal d
        /// average to w 1, so the middle span becomes the core.
        /// </summary>
        private void AdjustRegions(List<Region> regions)
        {
            foreach(var region in regions)
            {
                if(region.spans.Count == 1)
                {
                    region.core = region.spans[0];
                    continue;
                }

                region.spans.Sort((s1, s2) => s2.DistanceToBorder.CompareTo(s1.DistanceToBorder));
                float avgW = (float)region.spans.Average(s => s.w);
                float avgD = (float)region.spans.Average(s => s.d);

                float distToCenter = float.MaxValue;
                HeightSpanOpen newTop = null;
                foreach(var span in region.spans)
                {
                    float dw = NavUtils.Abs(avgW - span.w);
                    float dd = NavUtils.Abs(avgD - span.d);
                    // Labels cleared here are rewritten from list positions in the loop below.
                    span.RegionID = -1;

                    float distWD = dw + dd;
                    if(distToCenter > distWD)
                    {
                        distToCenter = distWD;
                        newTop = span;
                    }
                }

                region.spans.Remove(newTop);
                region.spans.Insert(0, newTop);
                region.core = newTop;
            }

            for(int i = 0; i < regions.Count; i++)
            {
                var region = regions[i];
                region.ID = i;
                foreach(var span in region.spans)
                    span.RegionID = i;
            }
        }

        /// <summary>
        /// Joins seed regions that touch along a 4-neighbour link, as equal values forming a flat
        /// top do, since IsLocalMax only rejects strictly larger neighbours. The current region
        /// survives unless the touching neighbour span is higher or the candidate has more spans.
        /// The other region's spans are relabelled and moved over, and its entry is removed with j
        /// stepped back.
        /// </summary>
        private void MergeNeighbouringMaxima(List<Region> regions)
        {
            for(int i = 0; i < regions.Count; i++)
            {
                var current = regions[i];
                if(current.spans.Count == 0)
                    continue;

                for(int j = i + 1; j < regions.Count; j++)
                {
                    var candidate = regions[j];
                    if(candidate.spans.Count == 0)
                        continue;

                    int k = current.spans.Count;
                    for(int ki = 0; ki < k; ki++)
                    {
                        var span = current.spans[ki];
                        for(int side = 0; side < 4; side++)
                        {
                            var neighbour = span.GetNeighbour(side);
                            if(!candidate.spans.Contains(neighbour))
                                continue;

                            int targetRegionID = span.RegionID;
                            var targetRegion = current;
                            var migratingRegion = candidate;
                            if(neighbour.DistanceToBorder > span.DistanceToBorder || candidate.spans.Count > current.spans.Count)
                            {
                                targetRegion = candidate;
                                migratingRegion = current;
                                targetRegionID = neighbour.RegionID;
                            }

                            foreach(var spanto in migratingRegion.spans)
                                spanto.RegionID = targetRegionID;
                            targetRegion.spans.AddRange(migratingRegion.spans);
                            migratingRegion.spans.Clear();

                            regions[i] = current = targetRegion;
                            regions.RemoveAt(j--);
                        }
                    }
                }
            }
        }

        private bool CompareMaxima(HeightSpanOpen span1, HeightSpanOpen span2)
        {
            return span1.DistanceToBorder > span2.DistanceToBorder;
        }

        /// <summary>
        /// A cell fails when an orthogonal neighbour, or the diagonal reached through it in
        /// direction (i + 1) &amp; 3, has a strictly larger DistanceToBorder; missing neighbours
        /// are ignored.
        /// </summary>
        private bool IsLocalMax(HeightSpanOpen cell)
        {
            for(int i = 0; i < 4; i++)
            {
                var neighbour1 = cell.GetNeighbour(i);
                if(!neighbour1)
                    continue;

                if(CompareMaxima(neighbour1, cell))
                    return false;

                var neighbour2 = neighbour1.GetNeighbour((i + 1) & 3);
                if(!neighbour2)
                    continue;

                if(CompareMaxima(neighbour2, cell))
                    return false;

                if(!neighbour1.GetNeighbour(i))
                    continue;

                if(CompareMaxima(neighbour2, cell))
                    return false;

                if(!neighbour2.GetNeighbour(i))
                    continue;

                if(CompareMaxima(neighbour2, cell))
                    return false;

                if(!neighbour2.GetNeighbour((i + 1) & 3))
                    continue;

                if(CompareMaxima(neighbour2, cell))
                    return false;
            }

            return true;
        }
    }
}
