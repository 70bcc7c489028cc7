/*
 * Resets or merges small regions, using each region's ring of bordering region IDs (connections)
 * and the region IDs found along its spans' Next chains (overlappingRegions). A first pass over
 * spans counts spans, gathers overlaps and walks one border per region. Isolated small regions are
 * then reset to ID -1, and regions are repeatedly absorbed into their smallest mergeable neighbour
 * until a pass merges none. Surviving IDs are finally packed from 0 and every span is relabelled;
 * the step yields no BakeProcessStatus on either exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base.Nav
{
    public class FilterOutSmallRegion : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;
            if(hf.RegionCount < 2)
                yield break;

            var regions = data.Regions;

            foreach(var span in hf.AllSpans())
            {
                if(span.RegionID <= -1)
                    continue;

                // regions is indexed by a span's original RegionID, which stays unchanged until
                // the final relabel.
                var region = regions[span.RegionID];
                region.spanCount++;

                for(var overlapped = span.Next; overlapped; overlapped = overlapped.Next)
                {
                    if(overlapped.RegionID <= -1 || region.overlappingRegions.Contains(overlapped.RegionID))
                        continue;

                    region.overlappingRegions.Add(overlapped.RegionID);
                }

                // Connections are gathered once per region, from the first edge span met.
                if(region.connections.Count > 0)
                    continue;

                int dir = GetEdgeDirection(span);
                if(dir == -1)
                    continue;
                
                FindRegionConnections(span, dir, region.connections);
            }

            for(int i = 0; i < hf.RegionCount; i ++)
            {
                var region = regions[i];

                // Only regions whose ring is just -1, bordering nothing but null or missing
                // neighbours, are candidates for reset.
                if(region.spanCount == 0 || region.connections.Count != 1 || !region.connections.Contains(-1))
                    continue;

                if(region.spanCount < config.MinUnconnectedRegionSize)
                    region.ResetWithID(-1);
            }

            int numAssimilated;
            do
            {
                numAssimilated = 0;

                foreach(var currentRegion in regions)
                {
                    if(currentRegion.ID <= -1 || currentRegion.spanCount == 0)
                        continue;
                    
                    // A MergeRegionSize of 0 means no size limit.
                    if(config.MergeRegionSize != 0 && currentRegion.spanCount > config.MergeRegionSize)
                        continue;

                    Region mergeCandidate = null;
                    int mergeSpans = int.MaxValue;

                    foreach(var con in currentRegion.connections)
                    {
                        if(con <= -1)
                            continue;

                        var r = regions[con];
                        // Keeps the smallest connected region that passes CanMerge; on equal sizes
                        // the earlier one stays.
                        if(r.spanCount >= mergeSpans)
                            continue;

                        if(!CanMerge(currentRegion, r))
                            continue;

                        mergeCandidate = r;
                        mergeSpans = r.spanCount;
                    }

                    if(mergeCandidate == null)
                        continue;

                    if(!MergeRegions(mergeCandidate, currentRegion))
                        continue;

                    int oldID = currentRegion.ID;
                    // The absorbed region takes the target's ID and core; its Region object stays
                    // in the list, sharing that ID.
                    currentRegion.ResetWithID(mergeCandidate.ID);
                    currentRegion.core = mergeCandidate.core;

                    foreach(var r in regions)
                    {
                        if(r.ID <= -1)
                            continue;
                        
                        // Regions absorbed earlier into this one still hold oldID and follow it to
                        // the new ID; every other region has oldID replaced in its lists.
                        if(r.ID == oldID)
                            r.ID = mergeCandidate.ID;
                        else
                            ReplaceNeighbourRegionID(r, oldID, mergeCandidate.ID);
                    }

                    numAssimilated++;
                }
            } while(numAssimilated > 0);

            foreach(var r in regions)
                r.remap = r.ID > -1;

            // Packs distinct IDs in list order. Example: IDs [0, 0, -1, 3] pack to [0, 0, -1, 1],
            // and RegionCount becomes 2.
            int packedID = -1;
            foreach(var r in regions)
            {
                if(!r.remap)
                    continue;

                packedID++;
                int newID = r.ID;
                foreach(var r2 in regions)
                {
                    if(r2.ID != newID)
                        continue;

                    r2.ID = packedID;
                    r2.remap = false;
                }
            }

            hf.RegionCount = packedID + 1;

            foreach(var span in hf.AllSpans())
            {
                // A span's RegionID is still its original list index, so that entry's final ID
                // becomes its new label.
                if(span.RegionID > -1)
                    span.RegionID = regions[span.RegionID].ID;
            }

            yield break;
        }

        /// <summary>
        /// Walks around the region's border from startSpan, turning to (dir + 1) &amp; 3 at a
        /// boundary and stepping with (dir + 3) &amp; 3 otherwise. It records the neighbouring
        /// region, -1 for a missing neighbour, each time that value changes. Example: a walk seeing
        /// -1, 2, 2, -1 records [-1, 2, -1], and the repeated first entry at the end is dropped,
        /// leaving the ring [-1, 2].
        /// </summary>
        private void FindRegionConnections(HeightSpanOpen startSpan, int startDir, List<int> outConnections)
        {
            var iteratorSpan = startSpan;
            int dir = startDir;
            int prev = -1;

            var neighbour = iteratorSpan.GetNeighbour(dir);

            if(neighbour)
                prev = neighbour.RegionID;

            outConnections.Add(prev);

            do
            {
                neighbour = iteratorSpan.GetNeighbour(dir);
                int curr = -1;

                if(!neighbour || neighbour.RegionID != iteratorSpan.RegionID)
                {
                    if(neighbour)
                        curr = neighbour.RegionID;

                    if(curr != prev)
                    {
                        outConnections.Add(curr);
                        prev = curr;
                    }

                    dir = (dir + 1) & 3;
                }
                else
                {
                    iteratorSpan = neighbour;
                    dir = (dir + 3) & 3;
                }
            } while (startSpan != iteratorSpan || startDir != dir);

            if(outConnections.Count > 1)
                if(outConnections[0] == outConnections[outConnections.Count - 1])
                    outConnections.RemoveAt(outConnections.Count - 1);
        }

        /// <summary>
        /// Returns the first direction whose neighbour is missing or in another region; -1 means
        /// the span is interior.
        /// </summary>
        private int GetEdgeDirection(HeightSpanOpen span)
        {
            for(int i = 0; i < 4; i++)
            {
                var neighbour = span.GetNeighbour(i);
                if(!neighbour || neighbour.RegionID != span.RegionID)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Requires regionB to appear exactly once in regionA's ring, and neither region may list
        /// the other as overlapping.
        /// </summary>
        private bool CanMerge(Region regionA, Region regionB)
        {
            if(regionA.connections.Count(connID => connID == regionB.ID) != 1)
                return false;

            if(regionA.overlappingRegions.Contains(regionB.ID))
                return false;

            if(regionB.overlappingRegions.Contains(regionA.ID))
                return false;

            return true;
        }

        private void ReplaceNeighbourRegionID(Region region, int oldID, int newID)
        {
            bool touchedConnection = false;

            for(int i = 0; i < region.connections.Count; i++)
            {
                if(region.connections[i] != oldID)
                    continue;

                region.connections[i] = newID;
                touchedConnection = true;
            }

            for(int i = 0; i < region.overlappingRegions.Count; i++)
            {
                if(region.overlappingRegions[i] != oldID)
                    continue;

                region.overlappingRegions[i] = newID;
            }

            if(touchedConnection)
                RemoveDuplicatedConnections(region);
        }

        /// <summary>
        /// Collapses equal adjacent entries, treating the list as circular and never going below
        /// one entry. Example: [1, 1, 2, 1] becomes [2, 1].
        /// </summary>
        private void RemoveDuplicatedConnections(Region region)
        {
            for(int i = 0; i < region.connections.Count; )
            {
                int next = i + 1;
                if(next >= region.connections.Count)
                    next = 0;

                if(region.connections.Count > 1 && region.connections[i] == region.connections[next])
                    region.connections.RemoveAt(next);
                else
                    i++;
            }
        }

        /// <summary>
        /// Returns false without change if either ring lacks the other's ID. Otherwise it splices
        /// the rings at their shared border: target's entries after candidate's ID, wrapping round
        /// and skipping that ID, then candidate's entries after target's ID likewise. Example:
        /// target [5, c, 7] and candidate [t, 8] give [7, 5, 8].
        /// </summary>
        private bool MergeRegions(Region target, Region candidate)
        {
            int a = target.connections.IndexOf(candidate.ID);
            int b = candidate.connections.IndexOf(target.ID);

            if(a < 0 || b < 0)
                return false;

            var currentCons = new List<int>(target.connections);
            target.connections.Clear();

            int count = currentCons.Count;
            for(int i = 0; i < count - 1; i++)
            {
                int idx = (a + 1 + i) % count;
                target.connections.Add(currentCons[idx]);
            }

            count = candidate.connections.Count;
            for(int i = 0; i < count - 1; i++)
            {
                int idx = (b + 1 + i) % count;
                target.connections.Add(candidate.connections[idx]);
            }
            RemoveDuplicatedConnections(target);

            foreach(var r in candidate.overlappingRegions)
            {
                if(!target.overlappingRegions.Contains(r))
                    target.overlappingRegions.Add(r);
            }
            target.spanCount += candidate.spanCount;

            return true;
        }
    }
}
