/*
 * Yields one status for the bake data and changes no span.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class MarkLedgeSpans : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
