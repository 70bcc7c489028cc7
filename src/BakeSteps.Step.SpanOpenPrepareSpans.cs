/*
 * Builds the open height field from the solid one column by column, linking the open spans of each
 * column into a new list.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    /// <summary>
    /// Turns each solid span that passes OpenFieldFlags into an open span. It runs from the span's
    /// top to the next solid span's bottom and keeps the column order.
    /// </summary>
    public class PrepareSpans : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            HeightFieldOpen target = data.HeightFieldOpen;
            for (int depthIdx = 0; depthIdx < area.DepthCount; depthIdx++)
            {
                for (int widthIdx = 0; widthIdx < area.WidthCount; widthIdx++)
                {
                    HeightSpanOpen first = null;
                    HeightSpanOpen prev = null;

                    for (HeightSpanSolid span = data.HeightFieldSolid[widthIdx, depthIdx]; span; span = span.Next)
                    {
                        // HasFlag requires every bit of OpenFieldFlags to be set on the span.
                        if (!span.Flags.HasFlag(config.OpenFieldFlags))
                        {
                            continue;
                        }

                        var floor = span.Max;
                        // The top solid span opens up to the area's height count. A span with a
                        // max of 4 under one starting at 9 gives floor 4 and height 5.
                        var ceiling = span.Next?.Min ?? area.HeightCount;

                        var a = new HeightSpanOpen(widthIdx, depthIdx, floor, ceiling - floor);

                        if (!first)
                        {
                            first = a;
                        }

                        if (prev)
                        {
                            prev.Next = a;
                        }

                        prev = a;
                    }

                    // A column with no passing span is not replaced, so it keeps whatever the
                    // target already held there.
                    if (first)
                    {
                        target.Spans.Replace(widthIdx, depthIdx, first);
                    }
                }
            }

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
