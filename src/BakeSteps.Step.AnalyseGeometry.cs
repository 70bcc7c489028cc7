/*
 * Marks each geometry triangle Walkable or NotWalkable by how steeply it faces up, and writes one
 * flag per triangle into GeometryFlags for VoxelizeTriangles to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class AnalyseGeometry : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            Array.Resize(ref data.GeometryFlags, data.Geometry.Count);

            for (int i = 0; i < data.Geometry.Count; i++)
            {
                data.Geometry.GetTriangle(i, out var vert0, out var vert1, out var vert2);
                var edge0 = vert1 - vert0;
                var edge1 = vert2 - vert0;
                // The unit normal's y is the cosine of the slope, so a flat triangle gives 1 and a
                // triangle with reversed winding gives a negative value.
                var dirUp = Vector3.Cross(edge0, edge1).normalized;
                var up = dirUp.y > config.MinNormalY;
                data.GeometryFlags[i] = up ? SpanFlags.Walkable : SpanFlags.NotWalkable;
            }

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
