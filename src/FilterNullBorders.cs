/*
 * Traces the border between null spans (RegionID -1) and neighbouring regions. When a trace
 * qualifies, it splits off part of the bordering region under a fresh region ID appended after
 * RegionCount. Flags serves as a visited mark shared by Self and ProcessNullRegion, and is reset
 * to zero at the end. During a trace, ProcessOuterCorner and SelectedRegionID may also relabel
 * single spans at corners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class FilterNullBorders : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;

            int regionID = hf.RegionCount;
            var cacheSpans = new Stack<HeightSpanOpen>();
            var cacheDist = new Stack<int>();
            var neighbourRegions = new int[8];

            foreach(var span in hf.AllSpans())
            {
                // Spans already stepped on by an earlier trace carry Flags 1 and start no trace of
                // their own.
                if(span.Flags != 0)
                    continue;
                span.Flags = 1;

                int startDir;
                HeightSpanOpen startSpan;
                if(span.RegionID == -1)
                {
                    // For a null span, the trace starts on its first non-null neighbour.
                    startDir = GetNonNullBorderDirection(span);
                    if(startDir == -1)
                        continue;
                    startSpan = span.GetNeighbour(startDir);
                    // Turning by two makes the start direction point back at the null span.
                    startDir = (startDir + 2) & 3;
                }
                else if(config.UseOnlyNullSpans)
                {
                    // With UseOnlyNullSpans, a non-null span starts its own trace if some
                    // neighbour is missing or null, facing that neighbour.
                    startDir = GetNullBorderDirection(span);
                    if(startDir == -1)
                        continue;
                    
                    startSpan = span;
                }
                else
                    continue;

                // neighbourRegions is one buffer reused by every corner check in every trace.
                bool canRemove = ProcessNullRegion(startSpan, startDir, neighbourRegions);
                if(!canRemove)
                    continue;

                // Each flood takes the next new ID, and RegionCount is raised past them below.
                PartialFloodRegion(startSpan, startDir, regionID++, cacheSpans, cacheDist);
            }

            hf.RegionCount = regionID;
            
            foreach(var span in hf.AllSpans())
                span.Flags = 0;

            yield return new BakeProcessStatus(data, this);
        }

        /// <summary>
        /// Depth-first flood from startSpan over 4-neighbours that still hold its old region ID,
        /// relabelling each to newRegionID with a core distance of 0. A span is relabelled before
        /// it is pushed, so none is pushed twice. The paired stack holds net steps away from dir: a
        /// step opposite dir adds 1, a step along dir subtracts 1, and a step along dir at 0 is
        /// refused, so the flood never passes startSpan's line toward dir.
        /// </summary>
        private void PartialFloodRegion(HeightSpanOpen startSpan, int dir, int newRegionID, Stack<HeightSpanOpen> cacheSpans, Stack<int> cacheDist)
        {
            int oppositeDir = (dir + 2) & 3;

            int oldID = startSpan.RegionID;
            startSpan.RegionID = newRegionID;
            startSpan.DistanceToRegionCore = 0;
            cacheSpans.Push(startSpan);
            cacheDist.Push(0);

            while(cacheSpans.Count > 0)
            {
                var span = cacheSpans.Pop();
                int dist = cacheDist.Pop();

                for(int i = 0; i < 4; i++)
                {
                    var neighbour = span.GetNeighbour(i);

                    if(!neighbour)
                        continue;

                    if(neighbour.RegionID != oldID)
                        continue;

                    int nextD = dist;
                    // Example: from the start (0), a step opposite dir gives 1, a step back gives
                    // 0, and a further step along dir is refused.
                    if(i == dir && dist == 0)
                        continue;
                    else if(i == dir)
                        nextD--;
                    else if(i == oppositeDir)
                        nextD++;

                   
                    neighbour.RegionID = newRegionID;
                    neighbour.DistanceToRegionCore = 0;
                    cacheSpans.Push(neighbour);
                    cacheDist.Push(nextD);
                }
            }
        }

        /// <summary>
        /// Walks the border from startSpan facing startDir. When the span ahead is missing or null
        /// it turns to (dir + 1) &amp; 3; otherwise it steps onto that span and turns to (dir + 3)
        /// &amp; 3, until it is back at startSpan facing startDir. It returns true only if every
        /// non-null span stepped onto shares startSpan's region, no ProcessOuterCorner call
        /// returned true, and numBorderSpans exceeds numCornerSpans.
        /// </summary>
        private bool ProcessNullRegion(HeightSpanOpen startSpan, int startDir, int[] neighbourRegions)
        {
            int invalidRegion = startSpan.RegionID;
            var refSpan = startSpan;
            
            HeightSpanOpen iteratorSpan = null;
            int dir = startDir;
            int iter = 0;
            
            int numBorderSpans = 0;
            int numCornerSpans = 0;
            int numCornerInARow = 0;
            bool previousIsCorner = false;
            bool mergeIsEligible = true;
            bool nullShouldCancel = true;
            
            // The cap ends a walk that never returns to its start; that case logs an error and
            // reports false.
            while(++iter < 65535)
            {
                iteratorSpan = refSpan.GetNeighbour(dir);
                if(!iteratorSpan)
                {
                    //Skip, not a valid null, don't take in account
                    mergeIsEligible = true;
                }
                else
                {
                    //Flag visited
                    iteratorSpan.Flags = 1;

                    if(iteratorSpan.RegionID == -1)
                        mergeIsEligible = true;
                    else
                    {
                        mergeIsEligible = false;
                        if (iteratorSpan.RegionID != invalidRegion)
                            nullShouldCancel = false;
                    }
                }


                if(mergeIsEligible)
                {
                    // Two turns with no step between add to numCornerSpans. A turn after more than
                    // one consecutive step adds to numBorderSpans and checks the corner there.
                    // numCornerInARow counts steps since the last turn.
                    if(previousIsCorner)
                        numCornerSpans++;
                    else if(numCornerInARow > 1)
                    {
                        numBorderSpans++;
                        numCornerInARow = 0;
                        if(ProcessOuterCorner(refSpan, dir, neighbourRegions))
                            nullShouldCancel = false;
                    }
                    dir = (dir + 1) & 3;
                    
                    previousIsCorner = true;
                    numCornerInARow = 0;
                }
                else
                {
                    refSpan = iteratorSpan;
                    dir = (dir + 3) & 3;
                    previousIsCorner = false;
                    numCornerInARow++;
                }

                if(startSpan == refSpan && startDir == dir)
                {
                    return nullShouldCancel && numBorderSpans > numCornerSpans;
                }
            }
            
            Debug.LogError($"{GetType().Name}: loop overflow");

            return false;
        }

        /// <summary>
        /// Called only right after a step, so (dir + 3) &amp; 3 is opposite that step's direction.
        /// iteratorSpan is refSpan's neighbour that way, and cornerSpan is iteratorSpan's neighbour
        /// toward dir. The result is true, which keeps the trace from triggering a flood, unless
        /// both share refSpan's region and neither SelectedRegionID call changes a label.
        /// </summary>
        private bool ProcessOuterCorner(HeightSpanOpen refSpan, int dir, int[] neighbourRegions)
        {
            bool result = false;
            var iteratorSpan = refSpan.GetNeighbour((dir + 3) & 3);
            var cornerSpan = iteratorSpan.GetNeighbour(dir);

            if(iteratorSpan.RegionID != refSpan.RegionID && cornerSpan.RegionID == refSpan.RegionID)
            {
                result = true;
                var testSpan = iteratorSpan.GetNeighbour((dir + 3) & 3);
                int numSameSide = 0;

                if(testSpan && testSpan.RegionID == iteratorSpan.RegionID)
                {
                    numSameSide++;
                    testSpan = testSpan.GetNeighbour(dir);
                    if(testSpan && testSpan.RegionID == iteratorSpan.RegionID)
                        numSameSide++;
                }
                int numOtherSide = 0;

                testSpan = iteratorSpan.GetNeighbour((dir + 2) & 3);
                if(testSpan && testSpan.RegionID == iteratorSpan.RegionID)
                {
                    numOtherSide++;
                    testSpan = testSpan.GetNeighbour((dir + 2) & 3);
                    if(testSpan && testSpan.RegionID == iteratorSpan.RegionID)
                        numSameSide++;
                }

                // numOtherSide is at most 1 while numSameSide can reach 3, so refSpan is
                // relabelled only when numOtherSide is 1 and numSameSide is 0.
                if(numOtherSide > numSameSide)
                    refSpan.RegionID = iteratorSpan.RegionID;
                else
                    cornerSpan.RegionID = iteratorSpan.RegionID;
            }
            else if(iteratorSpan.RegionID == refSpan.RegionID && cornerSpan.RegionID == refSpan.RegionID)
            {
                int clockWise = (dir + 1) & 3;
                int commonClockWise = (dir + 2) & 3;
                int commonCounterClockWise = (dir + 3) & 3;
                // cornerSpan is tested first; refSpan is only considered when cornerSpan keeps its
                // own region.
                var selectedRegionID = SelectedRegionID(cornerSpan, clockWise, commonClockWise, neighbourRegions);
                if(selectedRegionID == cornerSpan.RegionID)
                {
                    selectedRegionID = SelectedRegionID(refSpan, dir, commonCounterClockWise, neighbourRegions);
                    if (selectedRegionID != refSpan.RegionID)
                    {
                        refSpan.RegionID = selectedRegionID;
                        result = true;
                    }
                }
                else
                {
                    cornerSpan.RegionID = selectedRegionID;
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Fills neighbourRegions through GetDetailedRegionMap and reads entries by direction
        /// index. It keeps refSpan's region if the entry opposite borderDirection, or the one
        /// opposite cornerDirection, is that region or -1. Otherwise it returns r, the region
        /// opposite borderDirection, when r occurs at least as often as refSpan's own region among
        /// the eight entries; a tie goes to r.
        /// </summary>
        private int SelectedRegionID(HeightSpanOpen refSpan, int borderDirection, int cornerDirection, int[] neighbourRegions)
        {
            refSpan.GetDetailedRegionMap(neighbourRegions, 0);
            int currentRegion = neighbourRegions[(borderDirection + 2) & 3];

            if(currentRegion == refSpan.RegionID || currentRegion == -1)
                return refSpan.RegionID;
            int r = currentRegion;

            currentRegion = neighbourRegions[(cornerDirection + 2) & 3];
            if(currentRegion == refSpan.RegionID || currentRegion == -1)
                return refSpan.RegionID;

            int numOwnRegion = 0;
            int numOtherRegion = 0;
            for(int i = 0; i < 8; i++)
            {
                if(neighbourRegions[i] == refSpan.RegionID)
                    numOwnRegion++;
                else if(neighbourRegions[i] == r)
                    numOtherRegion++;
            }

            if(numOtherRegion >= numOwnRegion)
                return r;

            return refSpan.RegionID;
        }

        /// <summary>
        /// Returns the first direction, 0 to 3, with an existing neighbour outside the null region,
        /// or -1 if there is none.
        /// </summary>
        private int GetNonNullBorderDirection(HeightSpanOpen span)
        {
            for(int i = 0; i < 4; i++)
            {
                var neighbour = span.GetNeighbour(i);
                if(!neighbour || neighbour.RegionID == -1)
                    continue;

                return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the first direction whose neighbour is missing or null, or -1 if all four are
        /// non-null.
        /// </summary>
        private int GetNullBorderDirection(HeightSpanOpen span)
        {
            for(int i = 0; i < 4; i++)
            {
                var neighbour = span.GetNeighbour(i);
                if(neighbour && neighbour.RegionID != -1)
                    continue;

                return i;
            }

            return -1;
        }
    }
}
