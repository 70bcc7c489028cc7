/*
 * Bake step that derives a distance range from TraversableAreaBorderSize and the height field's
 * border distances, prepares a span list, and reports one BakeProcessStatus for the data.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class WatershedRegionsImproved : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var hf = data.HeightFieldOpen;

            int minDistanceFromBorder = config.TraversableAreaBorderSize;
            int localMin = hf.BorderMinDistance;
            // localMax is at least the configured border size; for example a size of 3 with a
            // maximum border distance of 2 gives 3.
            int localMax = NavUtils.Max(minDistanceFromBorder, hf.BorderMaxDistance);

            var torepeekSpans = new List<HeightSpanOpen>(1024);

            yield return new BakeProcessStatus(data, this);
        }
    }
}
