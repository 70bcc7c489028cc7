/*
 * Collapses forwarded regions: a region whose ID names another region hands all its spans to the
 * end of that chain. The list is then compacted, and regions and their spans are renumbered by
 * position. Three passes run in order: resolving targets, moving spans, then removing emptied
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class ConsolidateRegions : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var regions = data.Regions;

            var remapping = new Dictionary<int, int>();

            //Determine updated regions and update existing spans
            for(int regID = regions.Count - 1; regID >= 0; regID --)
            {
                var currReg = regions[regID];
                int testReg = regID;
                // Example: if region 5 holds ID 3, region 3 holds ID 1 and region 1 holds 1, the
                // loop stops at 1 and remapping[5] is 1. A chain's end always maps to itself, so
                // it is never nulled below.
                while(testReg != currReg.ID)
                {
                    testReg = currReg.ID;
                    currReg = regions[testReg];
                }

                remapping[regID] = currReg.ID;
            }

            //Assimilate regions
            for(int regIndex = 0; regIndex < regions.Count; regIndex ++)
            {
                var source = regions[regIndex];
                int targetIndex = remapping[regIndex];

                if(targetIndex == regIndex)
                    continue;

                var target = regions[targetIndex];
                target.spanCount += source.spans.Count;
                target.spans.AddRange(source.spans);
                source.spans.Clear();
                source.spanCount = 0;
                regions[regIndex] = null;
            }

            //Update IDs
            for(int regIndex = 0; regIndex < regions.Count; regIndex++)
            {
                var region = regions[regIndex];
                if(region == null)
                {
                    // Decrementing revisits the index that now holds the next region.
                    regions.RemoveAt(regIndex--);
                    continue;
                }

                region.ID = regIndex;
                foreach(var span in region.spans)
                    span.RegionID = region.ID;

                // Connection lists still hold pre-compaction IDs, so they are only reported, not
                // rewritten.
                if(region.connections?.Count > 0)
                    Debug.LogWarning($"Region connections are no longer valid");
            }

            yield return new BakeProcessStatus(data, this);
        }
    }
}
