/*
 * Checks the jobs around the bake: gathering scene meshes into shared geometry, baking a terrain,
 * the baker's step reports and log, the gizmos of the visualisers and the bake area, the clip test
 * tool, and clearing bake data. Each test builds its own TestScene and drives components the way
 * the engine would, setting private fields and calling messages such as Update or OnDrawGizmos
 * through reflection. Gizmo counts are reset by each Send, so every gizmo check sees only the
 * message just sent.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    /// <summary>
    /// The jobs besides baking, each run from where the engine starts it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void BuildAllReadsEnabledMeshesInWorldSpaceSharingEqualCorners()
        {
            using var scene = new TestScene(default, Vector3.one);
            var triangle = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1) };
            scene.AddMesh(default, triangle, 0, 1, 2);
            // Its first corner lands on the first mesh's second one.
            scene.AddMesh(new Vector3(1, 0, 0), triangle, 0, 1, 2);
            // The disabled renderer and the renderer with no mesh filter are both left out, so the
            // counts below cover only the first two meshes.
            scene.AddMesh(new Vector3(5, 0, 0), triangle, 0, 1, 2).enabled = false;
            scene.Make("No filter").AddComponent<MeshRenderer>();

            scene.Geometry.Build();

            // Three corners come from the first mesh and two new ones from the second, whose
            // corner at (1,0,0) is merged with the first mesh's: 3 + 2 = 5.
            Assert.Equal(5, scene.Geometry.VertCount);
            Assert.Equal(2, scene.Geometry.TriangleCount);
            Assert.Equal(2, scene.Geometry.Count);
            // Triangle 1 is the second mesh's, its local corners moved by its object's position
            // (1,0,0), so corners are read in world space.
            scene.Geometry.GetTriangle(1, out var a, out var b, out var c);
            Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 0, 1) }, new[] { a, b, c });
            Assert.Equal(new Vector3(1, 0, 0), scene.Geometry.GetBounds(1).min);
            Assert.Equal(new Vector3(2, 0, 1), scene.Geometry.GetBounds(1).max);
        }

        [Fact]
        public void TerrainIsBakedAtItsHeightOverTheWholeArea()
        {
            var origin = new Vector3(2, 1, 3);
            // The area starts 1 m below the terrain, so its height cells count up from there.
            using var scene = new TestScene(origin - Vector3.up, new Vector3(10, 4, 10));
            var terrainObject = scene.Make("Terrain");
            terrainObject.transform.position = origin;
            var terrain = terrainObject.AddComponent<Terrain>();
            terrain.size = new Vector3(10, 1, 10);
            // With size.y of 1, the corner heights are 0, 0.5, 0.5 and 1 m, so the surface rises
            // linearly along the diagonal from 0 to 1 m above the terrain's origin.
            terrain.heights = new float[,] { { 0f, 0.5f }, { 0.5f, 1f } };

            scene.Bake();

            var solid = scene.Data.HeightFieldSolid;
            for (int w = 0; w < solid.WidthCount; w++)
            for (int d = 0; d < solid.DepthCount; d++)
            {
                // Two cells of slack: the terrain is sampled at the columns' spread, not centres.
                float expected = origin.y + (w + d + 1) * 0.25f / 20f;
                // The area has 40 by 40 columns of 0.25 m; column w's centre sits at (w + 0.5)/40
                // of each side, and the height (u + v)/2 becomes (w + d + 1)/80, e.g. 1.0125 for
                // column (0, 0). Max counts 0.1 m cells up from the area's bottom.
                Assert.InRange(scene.Area.Origin.y + solid[w, d].Max * 0.1f, expected - 0.2f, expected + 0.2f);
            }

            // The whole 10 by 10 m area is walkable, 100 square metres.
            Assert.InRange(scene.NavArea(p => true), 100f - 0.01f, 100f + 0.01f);
        }

        [Fact]
        public void BakeReportsEveryStepOkInOrder()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 3, 10));
            scene.AddFloor(10);

            string log = scene.Bake();

            var infos = new List<StepInfo>();
            // Walks each step and, depth first, all its children, so the status check below covers
            // nested steps too.
            void Collect(StepInfo info)
            {
                infos.Add(info);
                foreach (var child in info.Children) Collect(child);
            }
            foreach (var info in scene.Baker.StepInfos) Collect(info);
            Assert.Equal(6, scene.Baker.StepInfos.Count());
            Assert.All(infos, info => Assert.Equal(Step.Ok, info.Status));

            // The three characters after the "Area: step " prefix hold the stage, such as "3/6";
            // Distinct keeps first appearances in order, so the comparison checks both that each
            // stage was logged and their order.
            var stages = log.Split('\n').Where(l => l.StartsWith("Area: step ")).Select(l => l.Substring(11, 3)).Distinct();
            Assert.Equal(new[] { "1/6", "2/6", "3/6", "4/6", "5/6", "6/6" }, stages);
        }

        [Fact]
        public void VisualisersDrawWhatTheBakerLoadedOnlyWhenSwitchedOn()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 4.5f, 10));
            scene.AddFloor(10);
            scene.AddBox(new Vector3(4, 0, 4), new Vector3(6, 1.5f, 6));
            scene.Bake();

            // GetComponentsInChildren also searches Root itself, where the six visualisers sit.
            var visualisers = scene.Root.transform.GetComponentsInChildren<IBakeVisualiser>();
            Assert.Equal(6, visualisers.Length);
            Assert.All(visualisers, v => Assert.True(TestScene.Send(v, "OnDrawGizmos") > 0, v.GetType().Name));

            foreach (var v in visualisers) v.Draw = false;
            Assert.All(visualisers, v => Assert.Equal(0, TestScene.Send(v, "OnDrawGizmos")));
        }

        [Fact]
        public void BakeAreaDrawsItsBoundsAndWhenSelectedItsGrid()
        {
            using var scene = new TestScene(default, new Vector3(2, 0.5f, 1), 0.5f);
            TestScene.Set(scene.Area, "cellHeight", 0.25f);

            // Unselected, the area makes a single gizmo call, a wire cube for its bounds.
            Assert.Equal(1, TestScene.Send(scene.Area, "OnDrawGizmos"));
            Assert.Equal(1, Gizmos.Counts["DrawWireCube"]);

            // Three levels, each with five lines across the width and three across the depth.
            TestScene.Send(scene.Area, "OnDrawGizmosSelected");
            // With 0.5 m cells and 0.25 m cell height, the 2 by 0.5 by 1 m area has 4 cells across
            // (5 lines), 2 deep (3 lines) and 2 high (3 levels).
            Assert.Equal(3 * (5 + 3), Gizmos.Counts["DrawLine"]);

            // A zero cell size leaves the selected drawing at one gizmo call, with no grid lines.
            TestScene.Set(scene.Area, "cellSize", 0f);
            Assert.Equal(1, TestScene.Send(scene.Area, "OnDrawGizmosSelected"));
        }

        [Fact]
        public void ClipTestClipsItsTriangleToTheRow()
        {
            using var scene = new TestScene(default, Vector3.one);
            var tool = scene.Make("Clip test");
            // The corners are child objects of the tool, and their transforms are handed to the
            // tool's private fields t0 to t2.
            var corners = new[] { new Vector3(0.5f, 0, 0), new Vector3(1.5f, 0, 1.5f), new Vector3(2.5f, 0, 3) }.Select(p =>
            {
                var corner = scene.Make("Corner");
                corner.transform.SetParent(tool.transform);
                corner.transform.position = p;
                return corner.transform;
            }).ToArray();
            var clip = tool.AddComponent<ClipPolyTest>();
            TestScene.Set(clip, "t0", corners[0]);
            TestScene.Set(clip, "t1", corners[1]);
            TestScene.Set(clip, "t2", corners[2]);
            TestScene.Set(clip, "cellSize", 1f);
            TestScene.Set(clip, "rowWorldZ", 1f);

            TestScene.Send(clip, "Update");

            // For this triangle and row the tool records two intermediate vertex counts, 4 and
            // then 5.
            Assert.Equal(new[] { 4, 5 }, (int[])TestScene.Get(clip, "intermediateVertCount"));
            // The cell, the triangle, and the outlines of the clipped shapes.
            TestScene.Send(clip, "OnDrawGizmos");
            Assert.Equal(1, Gizmos.Counts["DrawWireCube"]);
            Assert.Equal(3 + 3 + 4 + 5, Gizmos.Counts["DrawLine"]);
        }

        [Fact]
        public void ClearEmptiesTheStageResultsAndKeepsTheRest()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 3, 10));
            scene.AddFloor(10);
            scene.Bake();
            var data = scene.Data;
            // References kept so the checks below can show Clear left these very objects in place.
            var (mesh, toProcess, failed) = (data.mesh, data.RegionsToProcess, data.FailedTriangulations);
            // A nonzero count lets the check below show that Clear resets it.
            data.DiscardedContours = 2;

            data.Clear();

            Assert.All(new object[] { data.Geometry, data.GeometryFlags, data.HeightFieldSolid, data.HeightFieldOpen,
                data.Regions, data.Contours, data.PolyField }, Assert.Null);
            Assert.Equal(0, data.DiscardedContours);
            Assert.Same(mesh, data.mesh);
            Assert.Same(toProcess, data.RegionsToProcess);
            Assert.Same(failed, data.FailedTriangulations);
        }
    }
}
