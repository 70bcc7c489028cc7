using System.Collections.Generic;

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
    }
}
