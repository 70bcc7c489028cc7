/*
 * MeshExporter is a step that yields one status of 0 and does nothing else. NavGraphExporter hands
 * its base four steps in order: mesh setup, height refinement, polygon translation, then the
 * exporter; the array is static, so every exporter shares the same step objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav {
    public class MeshExporter : BakeStep {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            yield return new(data, this, 0);
        }
    } //Mesh exporter

    public class NavGraphExporter : BakeStepContainer {
        private static readonly IBakeStep[] steps = new IBakeStep[] {
            new NavGraphInit(),
            new RefineHeightSamples(),
            new TranslatePolygons(),
            new MeshExporter(),
        };

        public NavGraphExporter() : base(steps) { }
    } //NavGraphExporter


    public class NavGraphInit : BakeStep {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            if (data.mesh) {
                // An existing mesh is emptied and reused rather than replaced.
                data.mesh.Clear(false);
            } else {
                data.mesh = new();
            }

            data.mesh.name = $"nav.{area.name}";

            yield return new(data, this, 0);
        }
    } //NavGraphInit
} //namespace
