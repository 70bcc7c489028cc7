/*
 * Lists the open height field steps in run order for the container base; the static array shares
 * one set of step objects across every instance.
 */
namespace Base.Nav
{
    public class HeightFieldOpenBuilder : BakeStepContainer
    {
        private static readonly IBakeStep[] steps = new IBakeStep[]
        {
            new HeightFieldOpenBuilderInit(),
            new PrepareSpans(),
            new LinkNeighbours(),
            new CreateDistanceFields(),
            new SmoothDistanceFields(),
        };

        public HeightFieldOpenBuilder() : base(steps)
        {
        }
    }
}
