/*
 * Prepares for contour building by creating an empty ContourSet sized to the open heightfield's
 * region count and a fresh list of regions to process. It then yields one success status, and
 * HeightFieldOpen must already be built.
 */
using System.Collections.Generic;

namespace Base
{
    using Base.Nav;

    public class ContourBuilderInit : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            data.Contours = new ContourSet(data.HeightFieldOpen.RegionCount);
            data.RegionsToProcess = new List<int>();

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
