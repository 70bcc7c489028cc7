using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    public class HeadroomTests
    {
        [Fact]
        public void FloorUnderSomethingLowerThanTheAgentIsNotWalkable()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 5, 10));
            scene.AddFloor(10);
            // A table slab 1 m above the floor, a closed box 1.5 m high, and a slab 2.5 m above.
            scene.AddBox(new Vector3(1, 1, 1), new Vector3(3, 2.5f, 3));
            scene.AddBox(new Vector3(6, 0, 6), new Vector3(8, 1.5f, 8));
            scene.AddBox(new Vector3(1, 2.5f, 6), new Vector3(3, 4, 8));

            scene.Bake();

            bool AtFloor(Vector3 p) => System.Math.Abs(p.y) < 0.05f;
            Assert.Equal(0f, scene.NavArea(p => AtFloor(p) && TestScene.Inside(p, 1, 1, 3, 3)));
            Assert.Equal(0f, scene.NavArea(p => AtFloor(p) && TestScene.Inside(p, 6, 6, 8, 8)));
            Assert.InRange(scene.NavArea(AtFloor), 92f - 4.5f, 92f + 0.01f);
            // The floor under the table's side and in the box is marked, and the space over the
            // floor under the high slab's side ends at the slab's bottom, 3 m above the area's.
            Assert.Equal(SpanFlags.NotWalkable, scene.Data.HeightFieldSolid[4, 8].Flags);
            Assert.Equal(SpanFlags.NotWalkable, scene.Data.HeightFieldSolid[28, 28].Flags);
            Assert.Equal(30, scene.Data.HeightFieldOpen[4, 28].Ceiling);
        }

        [Fact]
        public void NeighboursLinkOnlyWithEnoughSharedHeadroom()
        {
            using var scene = new TestScene(default, new Vector3(0.5f, 3, 0.25f));
            var data = scene.Data;
            var link = new LinkNeighbours();

            // Each span alone has room for the 2 m agent; shared, 1.8 m or 2.2 m.
            foreach (var (height, linked) in new[] { (21, false), (25, true) })
            {
                data.HeightFieldOpen = new HeightFieldOpen(scene.Area);
                var low = new HeightSpanOpen(0, 0, 0, height);
                var high = new HeightSpanOpen(1, 0, 3, 22);
                data.HeightFieldOpen.Spans.Replace(0, 0, low);
                data.HeightFieldOpen.Spans.Replace(1, 0, high);

                foreach (var _ in link.Build(scene.Area, scene.Config, data)) { }

                Assert.Equal(linked, (bool)low.GetNeighbour(2));
                Assert.Equal(linked, (bool)high.GetNeighbour(0));
            }
        }
    }
}
