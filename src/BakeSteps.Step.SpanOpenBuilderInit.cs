/*
 * Replaces the bake data's open height field with a new one for the area, which PrepareSpans and
 * LinkNeighbours then fill.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class HeightFieldOpenBuilderInit : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            data.HeightFieldOpen = new HeightFieldOpen(area);
            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
