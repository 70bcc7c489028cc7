/*
 * Bakes small test scenes end to end and checks what comes out. The first test measures walkable
 * area at floor height around and under a box. The second bakes on a task with a 20 second limit,
 * so a bake that never finishes fails the test instead of hanging it. The third checks that a
 * failing contour substep is logged and marked as an error, that later stages keep status 0 and
 * that PolyField stays null.
 */
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    public class BakeTests
    {
        [Fact]
        public void BakeMeshesTheFloorAroundTheBoxAndNotUnderIt()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 4.5f, 10));
            scene.AddFloor(10);
            scene.AddBox(new Vector3(4, 0, 4), new Vector3(6, 1.5f, 6));

            scene.Bake();

            bool AtFloor(Vector3 p) => System.Math.Abs(p.y) < 0.05f;
            // 100 m² less the 4 m² box, give or take a ring of cells around the box.
            Assert.InRange(scene.NavArea(AtFloor), 96f - 2.25f, 96f + 0.01f);
            // The box covers x and z from 4 to 6; at floor height nothing inside that square may
            // be meshed.
            Assert.Equal(0f, scene.NavArea(p => AtFloor(p) && TestScene.Inside(p, 4, 4, 6, 6)));
        }

        [Fact]
        public void EdgesLongerThanAMaxEdgeUnderHalfACellAreKeptWhole()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(40, 3, 40), 2.5f);
            scene.AddFloor(40);
            TestScene.Set(scene.Config, "maxEdgeLength", 1);

            var bake = Task.Run(scene.Bake);

            Assert.True(bake.Wait(System.TimeSpan.FromSeconds(20)), "the edges are split forever");
            // 40 by 40 gives 1600 m², checked to three decimal places.
            Assert.Equal(1600f, scene.NavArea(p => true), 3);
        }

        [Fact]
        public void ContourCheckFailureStopsTheBakeWithAnError()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 4.5f, 10), 0.5f);
            scene.AddFloor(10);
            // A post near the corner leaves a hole in region 0, which then has two contours.
            scene.AddBox(new Vector3(8.55f, 0, 0.84f), new Vector3(9.17f, 1.32f, 1.9f));

            string log = scene.Bake();

            Assert.Contains("Error: Bake of Area failed in ProcessBorderSpans", log);
            var contours = scene.Baker.StepInfos.Single(s => s.Name == nameof(ContourBuilder));
            Assert.Equal(Step.Error, contours.Children.Single(s => s.Name == "ProcessBorderSpans").Status);
            Assert.All(scene.Baker.StepInfos.SkipWhile(s => s != contours).Skip(1), s => Assert.Equal(0, s.Status));
            Assert.Null(scene.Data.PolyField);

            // A caller that runs on past the failure gets it once, and the stage stays failed.
            var steps = new BakeSteps(new HeightFieldSolidBuilder(), new HeightFieldOpenBuilder(), new RegionBuilder(), new ContourBuilder());
            // Clear and the Geometry reset repeat what NavBaker.Bake does before each area, so the
            // stages start from empty data.
            scene.Data.Clear();
            scene.Data.Geometry = scene.Geometry;
            // ToList drives the runner to its end rather than stopping at the first nonzero status
            // as Bake does.
            var statuses = new BakeProcessRunner().ProcessArea(steps, scene.Area, scene.Config, scene.Data).ToList();
            Assert.Single(statuses, s => s.result != 0);
            Assert.Equal(Step.Error, steps.Last().Info.Status);
        }
    }
}
