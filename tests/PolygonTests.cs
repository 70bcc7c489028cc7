/*
 * Checks that letting polygons grow to six corners instead of three keeps each polygon's corners
 * distinct and leaves the nav mesh's area, seen from above, unchanged.
 */
using System.Linq;

using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    public class PolygonTests
    {
        [Fact]
        public void PolygonsOfSixCornersCoverWhatTrianglesCover()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 4.5f, 10));
            scene.AddFloor(10);
            scene.AddBox(new Vector3(4, 0, 4), new Vector3(6, 1.5f, 6));
            scene.Bake();
            float triangleArea = scene.NavArea(p => true);

            TestScene.Set(scene.Config, "maxVertPerPoly", 6);
            scene.Bake();

            var field = scene.Data.PolyField;
            Assert.True(field.PolyCount > 0);
            for (int i = 0; i < field.PolyCount; i++)
            {
                // Each polygon takes 2 * 6 entries; its first six are read as corners, with -1
                // marking unused slots.
                var corners = field.polys.Skip(2 * 6 * i).Take(6).Where(v => v != -1).ToArray();
                Assert.Equal(corners.Length, corners.Distinct().Count());
            }

            Assert.Equal(triangleArea, scene.NavArea(p => true), 3);
        }
    }
}
