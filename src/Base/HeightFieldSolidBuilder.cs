/*
 * A container step that runs the solid heightfield stages in the listed order, from initialization
 * and geometry analysis through voxelization to span marking.
 */
using Base.Nav;

namespace Base
{
    public class HeightFieldSolidBuilder : BakeStepContainer
    {
        /// <summary>
        /// These step instances are static, so every HeightFieldSolidBuilder shares them along with
        /// their Info and timers.
        /// </summary>
        static readonly IBakeStep[] steps = new IBakeStep[]
        {
            new HeightFieldSolidBuilderInit(),
            new AnalyseGeometry(),
            new VoxelizeTerrain(),
            new VoxelizeTriangles(),
            new MarkLowHeightSpans(),
            new MarkLedgeSpans(),
        };

        public HeightFieldSolidBuilder() : base(steps) { }
    }
}
