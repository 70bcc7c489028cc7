/*
 * Groups FilterOutSmallRegion and FilterNullBorders, listed in that order, into one step
 * container.
 */
namespace Base.Nav
{
    public class RegionFilters : BakeStepContainer
    {
        private static readonly IBakeStep[] steps =
        {
            new FilterOutSmallRegion(),
            new FilterNullBorders(),
        };

        public RegionFilters() : base(steps) { }
    }
}
