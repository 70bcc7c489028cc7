/*
 * Assembles the watershed region stage from RegionBuilderInit, WatershedRegions and the
 * RegionFilters container, in a static array shared by every instance.
 */
namespace Base.Nav
{
    public class RegionBuilder : BakeStepContainer
    {
        private static readonly IBakeStep[] steps =
        {
            #region watershed
            new RegionBuilderInit(),
            new WatershedRegions(),
            new RegionFilters(),
            #endregion
        };

        public RegionBuilder() : base(steps) { }
    }
}
