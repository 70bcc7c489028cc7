/*
 * Creates an empty region list with capacity equal to the open heightfield's region count and
 * yields one success status. HeightFieldOpen must already exist.
 */
using System.Collections.Generic;

using Base.Nav;

namespace Base
{
    public class RegionBuilderInit : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            data.Regions = new List<Region>(data.HeightFieldOpen.RegionCount);

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
