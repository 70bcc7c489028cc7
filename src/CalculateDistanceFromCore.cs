/*
 * Computes, for every span, a weighted grid distance to the core span of its region. Cores start
 * at zero, and each pass relaxes non-core spans from their same-region neighbours, repeating until
 * no value drops. Span RegionIDs are also redirected along chains of merged region IDs as spans
 * are visited. All spans share one map of pending values, which is written back to the spans only
 * after each full pass.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Base.Nav
{
    public class CalculateDistanceFromCore : BakeStep
    {
        /// <summary>
        /// Iterates until no span lowers its stored core distance, then leaves DistanceToRegionCore
        /// as the stored value divided by five.
        /// </summary>
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;
            // GroupBy collapses repeated spans so ToDictionary gets unique keys; -1 marks a span
            // not yet reached.
            var distMap = new ConcurrentDictionary<HeightSpanOpen, int>(hf.AllSpans().GroupBy(s => s).ToDictionary(s => s.Key, x => -1));
            
            var regions = data.Regions;
            
            foreach(var region in regions)
            {
                // Only a core whose own RegionID still equals its region's ID becomes a
                // zero-distance seed.
                if(region.core.RegionID == region.ID)
                    region.core.DistanceToRegionCore = distMap[region.core] = 0;
            }

            int count;
            do
            {
                count = 0;
                foreach(var span in distMap.Keys)
                {
                    if(span.RegionID == -1 || span.DistanceToRegionCore == 0)
                        continue;
                    
                    var currReg = regions[span.RegionID];
                    // Follows region IDs until one points to itself, rewriting the span's RegionID
                    // at each hop so the neighbour test below compares final IDs.
                    while (span.RegionID != currReg.ID)
                    {
                        span.RegionID = currReg.ID;
                        currReg = regions[span.RegionID];
                    }
                    if (currReg.core == span)
                        distMap[span] = 0;
                    else
                    {
                        distMap[span] = span.DistanceToRegionCore;
                        
                        for(int i = 0; i < 4; i ++)
                        {
                            var neighbour = span.GetNeighbour(i);
                            if(!neighbour || neighbour.RegionID != span.RegionID || neighbour.DistanceToRegionCore < 0)
                                continue;
                            
                            // An orthogonal step costs 10, and the diagonal reached through this
                            // neighbour in direction (i + 1) % 4 costs 15.
                            int dist = neighbour.DistanceToRegionCore + 10;
                            
                            var corner = neighbour.GetNeighbour((i + 1) % 4);
                            if(corner && corner.DistanceToRegionCore != -1)
                                dist = NavUtils.Min(dist, corner.DistanceToRegionCore + 15);

                            // The stored value is only lowered here, and each change forces another
                            // pass.
                            if(distMap[span] < 0 || distMap[span] > dist)
                            {
                                distMap[span] = dist;
                                count++;
                            }
                        }
                    }
                }

                // Values reach the spans only after the whole pass, so every read within a pass
                // sees the previous pass's distances.
                Parallel.ForEach(distMap.Keys, (span, state) =>
                {
                    span.DistanceToRegionCore = distMap[span];
                });
            } while (count > 0);

            // Dividing by five turns the step costs 10 and 15 into 2 and 3; for example 25, one
            // orthogonal plus one diagonal step, becomes 5.
            foreach(var span in distMap.Keys)
                if(span.DistanceToRegionCore > 0)
                    span.DistanceToRegionCore /= 5;

            yield return new BakeProcessStatus(data, this);
        }
    }
}
