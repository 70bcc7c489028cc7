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

        /// <summary>
        /// Open spans 3 m high on a flat floor, one per letter of the rows (a is region 0, b is 1,
        /// '.' is no span), linked as the bake links them; row index is depth, column is width.
        /// </summary>
        static void Field(TestScene scene, params string[] rows)
        {
            var data = scene.Data;
            data.HeightFieldOpen = new HeightFieldOpen(scene.Area);
            for (int d = 0; d < rows.Length; d++)
            for (int w = 0; w < rows[d].Length; w++)
            {
                if (rows[d][w] != '.')
                    data.HeightFieldOpen.Spans.Replace(w, d, new HeightSpanOpen(w, d, 0, 30) { RegionID = rows[d][w] - 'a' });
            }

            data.HeightFieldOpen.RegionCount = data.HeightFieldOpen.AllSpans().Max(s => s.RegionID) + 1;
            foreach (var _ in new LinkNeighbours().Build(scene.Area, scene.Config, data)) { }
        }

        static void FilterNullBorders(TestScene scene)
        {
            TestScene.Set(scene.Config, "useOnlyNullSpans", true);
            foreach (var _ in new FilterNullBorders().Build(scene.Area, scene.Config, scene.Data)) { }
        }

        [Fact]
        public void EachHoleFloodedOutOfARegionGetsANewRegionCounted()
        {
            using var scene = new TestScene(default, new Vector3(3, 3, 3));
            Field(scene, "aaaaaaaaaaaa", "aaaaaaaaaaaa", "aa..aaaaaaaa", "aa..aaaaaaaa", "aaaaaaaaaaaa", "aaaaaaaaaaaa",
                "aaaaaaaaaaaa", "aaaaaaaa..aa", "aaaaaaaa..aa", "aaaaaaaaaaaa");

            FilterNullBorders(scene);

            var hf = scene.Data.HeightFieldOpen;
            Assert.Equal(3, hf.RegionCount);
            // Below the first hole, between the holes, and from the second hole on.
            Assert.Equal(new[] { 1, 2, 0 }, new[] { hf[0, 0].RegionID, hf[0, 4].RegionID, hf[0, 9].RegionID });
        }

        [Fact]
        public void AHoleCornerSpanJuttingIntoAnotherRegionJoinsIt()
        {
            using var scene = new TestScene(default, new Vector3(2, 3, 2));
            Field(scene, "aaaaaaaa", "aaaaaaaa", "aa..abbb", "aa..bbbb", "aaaabbbb", "aaaabbbb");

            FilterNullBorders(scene);

            // The span beside the hole has b on two sides and one diagonal, and a on as many.
            Assert.Equal(1, scene.Data.HeightFieldOpen[4, 2].RegionID);
            Assert.Equal(0, scene.Data.HeightFieldOpen[4, 1].RegionID);
        }
    }
}
