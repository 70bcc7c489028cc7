/*
 * Marks a walkable solid span NotWalkable when the clear gap above it, up to the next span's
 * bottom, is shorter than the minimum traversable height in cells.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class MarkLowHeightSpans : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            //if it's too low for us to stand, mark it as NotWalkable
            int minTraversableAreaCountUp =
                NavUtils.FloorToInt(config.MinTraversableHeight / area.CellHeight);

            foreach (var span in HeightSpanSolid.AllSpans(data.HeightFieldSolid))
            {
                if (!span.Flags.HasFlag(SpanFlags.Walkable))
                {
                    continue;
                }

                var floor = span.Max;
                // The top span has no ceiling, so int.MaxValue keeps it walkable. With a 4-cell
                // minimum, a floor of 10 and a ceiling of 13 leave a gap of 3 and fail.
                var ceiling = span.Next?.Min ?? int.MaxValue;

                if (ceiling - floor >= minTraversableAreaCountUp)
                {
                    continue;
                }

                span.Flags = SpanFlags.NotWalkable;
            }

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
