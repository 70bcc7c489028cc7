/*
 * Chains setup, convex polygon building and adjacency building. The setup step gives each bake a
 * fresh PolyMeshField and an empty FailedTriangulations map, which BuildConvexPolygon appends to,
 * so failures from earlier bakes do not carry over.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav {
    public class PolyMeshBuilder : BakeStepContainer {
        private static readonly IBakeStep[] steps = new IBakeStep[] {
            new PolyMeshBuilderInit(),
            new BuildConvexPolygon(),
            new BuildAdjacencyData(),
        };

        public PolyMeshBuilder() : base(steps) { }
    } //Poly mesh builder

    public class PolyMeshBuilderInit : BakeStep {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            data.PolyField = new(config.MaxVertPerPoly);
            data.FailedTriangulations ??= new();
            data.FailedTriangulations.Clear();

            yield return new(data, this, 0);
        }
    }
} //namespace
