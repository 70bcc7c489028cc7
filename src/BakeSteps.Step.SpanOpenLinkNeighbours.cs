/*
 * Links each open span to spans in the four adjacent columns that an agent could move to. The gap
 * shared by both spans must fit the minimum traversable height, and the difference between their
 * floors must not exceed the maximum step.
 */
using System.Collections.Generic;

namespace Base.Nav
{
    public class LinkNeighbours : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            HeightFieldOpen target = data.HeightFieldOpen;

            for (int depthIdx = 0; depthIdx < target.Spans.DepthCount; depthIdx++)
            {
                for (int widthIdx = 0; widthIdx < target.Spans.WidthCount; widthIdx++)
                {
                    for (HeightSpanOpen span = target.Spans[widthIdx, depthIdx]; span; span = span.Next)
                    {
                        for (int dir = 0; dir < 4; dir++)
                        {
                            GetNeighbourOffset(dir, out var dW, out var dD);
                            var nW = widthIdx + dW;
                            var nD = depthIdx + dD;

                            // Every span in the neighbour column is tested, so more than one span
                            // may pass in the same direction.
                            for (HeightSpanOpen nSpan = target.Spans.GetSafely(nW, nD); nSpan; nSpan = nSpan.Next)
                            {
                                var bot = NavUtils.Max(span.Floor, nSpan.Floor);

                                // Example: floors of 10 and 12 with ceilings of 20 and 16 give a
                                // shared gap of 16 - 12 = 4 cells, which is 2 units at a cell
                                // height of 0.5.
                                if ((NavUtils.Min(span.Ceiling, nSpan.Ceiling) - bot) * area.CellHeight < config.MinTraversableHeight)
                                {
                                    continue;
                                }

                                if (NavUtils.Abs(nSpan.Floor - span.Floor) * area.CellHeight >
                                    config.MaxTraversableStep)
                                {
                                    continue;
                                }

                                span.SetNeighbour(dir, nSpan);
                            }
                        }
                    }
                }
            }

            yield return new BakeProcessStatus(data, this, 0);
        }

        /// <summary>
        /// Directions turn in the order -width, +depth, +width, -depth, so (dir + 1) % 4 is the
        /// next direction round; CreateDistanceFields uses this to reach diagonals.
        /// </summary>
        private void GetNeighbourOffset(int dir, out int widthOffset, out int depthOffset)
        {
            switch (dir % 4)
            {
                case 0:
                    widthOffset = -1;
                    depthOffset = 0;
                    break;
                case 1:
                    widthOffset = 0;
                    depthOffset = 1;
                    break;
                case 2:
                    widthOffset = 1;
                    depthOffset = 0;
                    break;
                case 3:
                    widthOffset = 0;
                    depthOffset = -1;
                    break;
                default:
                    widthOffset = 0;
                    depthOffset = 0;
                    break;
            }
        }
    }
}
