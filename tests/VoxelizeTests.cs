using UnityEngine;
using Xunit;

namespace Base.Nav.Tests
{
    public class VoxelizeTests
    {
        [Fact]
        public void WallInsideACellGivesSolidSpansInThatColumn()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 3, 10), 0.5f);
            scene.AddFloor(10);
            // A wall 1 m high along z at x = 2.8, inside column 5 (2.5 to 3.0).
            scene.AddMesh(default, new[] { new Vector3(2.8f, 0, 2), new Vector3(2.8f, 1, 2), new Vector3(2.8f, 1, 8), new Vector3(2.8f, 0, 8) },
                0, 1, 2, 0, 2, 3);

            scene.Bake();

            for (int d = 4; d < 16; d++)
            {
                var span = scene.Data.HeightFieldSolid[5, d];
                while (span.Next) span = span.Next;
                // The top of the column is the wall's top, 1.5 m above the area's bottom.
                Assert.Equal(15, span.Max);
            }
        }

        [Fact]
        public void SpansAddedUnderAndOverOthersStayApartAndInOrder()
        {
            using var scene = new TestScene(new Vector3(0, -0.5f, 0), new Vector3(10, 5, 10), 0.5f);
            scene.AddFloor(10);
            // A slab 3 m up, and under it a box 1 m high whose top is voxelized before its sides.
            scene.AddBox(new Vector3(2, 3, 2), new Vector3(5, 3.5f, 5));
            scene.AddBox(new Vector3(3, 0, 3), new Vector3(4, 1, 4));

            scene.Bake();

            var solid = scene.Data.HeightFieldSolid;
            foreach (var span in HeightSpanSolid.AllSpans(solid))
            {
                if (span.Next) Assert.True(span.Next.Min > span.Max + 1, $"{span.Max} {span.Next.Min}");
            }

            // A column of the box's side: floor to box top, then the slab's bottom.
            Assert.Equal((5, 15), (solid[6, 7].Min, solid[6, 7].Max));
            Assert.Equal(35, solid[6, 7].Next.Min);
        }
    }
}
