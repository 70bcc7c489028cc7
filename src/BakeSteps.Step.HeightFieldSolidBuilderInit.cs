/*
 * Gives the bake data a new solid height field grid, sized to the area's width and depth cell
 * counts, which the voxelizing steps then add spans to.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class HeightFieldSolidBuilderInit : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var solidSpans = new GridCollection<HeightSpanSolid>(area.WidthCount, area.DepthCount);
            data.HeightFieldSolid = solidSpans;
            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
