/*
 * Assembles the contour stage as a container over one static step array: ContourBuilderInit,
 * FlagBorderDirections, then ProcessBorderSpans with the MatchNullRegionEdges and
 * NullRegionMaxEdge processors.
 */
namespace Base.Nav
{
    public class ContourBuilder : BakeStepContainer
    {
        private static readonly IBakeStep[] steps =
        {
            new ContourBuilderInit(),
            new FlagBorderDirections(),
            new ProcessBorderSpans(
                new IContourProcessor[]
                {
                    new MatchNullRegionEdges(),
                    new NullRegionMaxEdge(),
                }
            ),
        };

        public ContourBuilder() : base(steps) { }
    }
}
