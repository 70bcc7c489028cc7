using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    public class RegionTests
    {
        [Fact]
        public void WatershedGivesEverySpanOfAPlainFloorARegion()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 3, 10));
            scene.AddFloor(10);

            scene.Bake();

            Assert.DoesNotContain(scene.Data.HeightFieldOpen.AllSpans(), s => s.RegionID == -1);
            var vertices = new List<Vector3>();
            scene.Data.mesh.GetVertices(vertices);
            Assert.Equal(4, vertices.Count);
            Assert.Equal(100f, scene.NavArea(p => true), 3);
        }

        [Fact]
        public void DistanceFromCoreIsTheShortestSideAndDiagonalPath()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(5, 3, 5), 0.5f);
            scene.AddFloor(5);
            scene.Bake();

            var step = new CalculateDistanceFromCore();
            var run = Task.Run(() => step.Build(scene.Area, scene.Config, scene.Data).ToList());
            Assert.True(run.Wait(System.TimeSpan.FromSeconds(20)), "the passes never end");

            var core = scene.Data.Regions.Single().core;
            foreach (var span in scene.Data.HeightFieldOpen.AllSpans())
            {
                int dx = System.Math.Abs(span.w - core.w), dz = System.Math.Abs(span.d - core.d);
                // Side steps cost 10 and diagonal ones 15, divided by five.
                Assert.Equal((15 * System.Math.Min(dx, dz) + 10 * System.Math.Abs(dx - dz)) / 5, span.DistanceToRegionCore);
            }
        }
    }
}
