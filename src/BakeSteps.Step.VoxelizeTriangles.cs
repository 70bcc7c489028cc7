/*
 * Rasterizes each geometry triangle into the solid height field. For each depth row and width
 * column that the triangle's bounding box covers, the triangle is clipped to that cell's square in
 * the xz plane. The clipped polygon's height range becomes a span of cell indices, and AddSpan
 * merges that span into the column's ordered list, tagged with the triangle's flag from
 * GeometryFlags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class VoxelizeTriangles : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            for (int triangleID = 0; triangleID < data.Geometry.Count; triangleID++)
            {
                VoxelizeTriangle(area, data, triangleID);
            }

            yield return new BakeProcessStatus(data, this, 0);
        }

        private void VoxelizeTriangle(BakeArea area, BakeData data, int triangleID)
        {
            // Clipping a triangle by four lines adds at most one vertex per line, so 7 slots are
            // enough.
            Vector3[] vertsIn = new Vector3[7];
            Vector3[] tempVerts = new Vector3[7];
            Vector3[] tempVertsB = new Vector3[7];
            var triangleBounds = data.Geometry.GetBounds(triangleID);

            if (!area.Bounds.Intersects(triangleBounds))
            {
                return;
            }

            // The bounding box corners give the range of cells to visit, clamped to the grid.
            PositionToId(area, triangleBounds.min, out int bminW, out int bminH, out int bminD);
            PositionToId(area, triangleBounds.max, out int bmaxW, out int bmaxH, out int bmaxD);
            float areaHeight = area.Bounds.max.y - area.Bounds.min.y;
            float spanFactor = 1.0f / area.CellHeight;
            data.Geometry.GetTriangle(triangleID, out var vert0, out var vert1, out var vert2);

            // The buffers take turns. vertsIn holds the triangle, tempVertsB holds the row strip
            // reused by every column, and the column clip writes back into vertsIn, which is why
            // each row reloads the triangle.
            for (int d = bminD; d <= bmaxD; d++)
            {
                vertsIn[0] = vert0;
                vertsIn[1] = vert1;
                vertsIn[2] = vert2;
                int numVertsIn = 3;
                float depthPos = area.Bounds.min.z + d * area.CellSize;
                // These two clips keep only the part where depthPos <= z <= depthPos + CellSize.
                numVertsIn = ClipPoly(vertsIn, numVertsIn, tempVerts, 0, 1, -depthPos);
                if (numVertsIn < 3)
                {
                    continue;
                }

                numVertsIn = ClipPoly(tempVerts, numVertsIn, tempVertsB, 0, -1, depthPos + area.CellSize);
                if (numVertsIn < 3)
                {
                    continue;
                }

                for (int w = bminW; w <= bmaxW; w++)
                {
                    float widthPos = area.Bounds.min.x + w * area.CellSize;
                    // Likewise, these two clips keep only the part where widthPos <= x <= widthPos
                    // + CellSize.
                    int numVertsInB = ClipPoly(tempVertsB, numVertsIn, tempVerts, 1, 0, -widthPos);
                    if (numVertsInB < 3)
                    {
                        continue;
                    }

                    numVertsInB = ClipPoly(tempVerts, numVertsInB, vertsIn, -1, 0, widthPos + area.CellSize);
                    if (numVertsInB < 3)
                    {
                        continue;
                    }

                    // The lowest and highest y of the clipped piece bound the span.
                    float y0 = vertsIn[0].y;
                    float y1 = vertsIn[0].y;
                    for (int v = 1; v < numVertsInB; v++)
                    {
                        y0 = NavUtils.Min(y0, vertsIn[v].y);
                        y1 = NavUtils.Max(y1, vertsIn[v].y);
                    }

                    y0 -= area.Bounds.min.y;
                    y1 -= area.Bounds.min.y;
                    // Pieces lying wholly below or above the area are dropped, and the rest are
                    // clamped into it.
                    if (y1 < 0 || y0 > areaHeight)
                    {
                        continue;
                    }

                    if (y0 < 0)
                    {
                        y0 = 0;
                    }

                    if (y1 > areaHeight)
                    {
                        y1 = areaHeight;
                    }

                    // Floor and ceiling widen the span to whole cells: at a cell height of 0.5, y
                    // from 1.2 to 1.8 gives cells 2 to 4.
                    int ih0 = NavUtils.FloorToInt(y0 * spanFactor);
                    int ih1 = NavUtils.CeilToInt(y1 * spanFactor);
                    // GeometryFlags must already hold one entry per triangle, which
                    // AnalyseGeometry provides.
                    AddSpan(area, data, w, d, ih0, ih1, data.GeometryFlags[triangleID]);
                }
            }
        }

        /// <summary>
        /// Merges cells heightIdxMin..heightIdxMax into a column's list of solid spans, which is
        /// kept in ascending order; spans that overlap or touch are joined. Returns false for a
        /// column outside the grid or for a negative or inverted range.
        /// </summary>
        private bool AddSpan(BakeArea area, BakeData data, int widthIdx, int depthIdx, int heightIdxMin,
            int heightIdxMax, SpanFlags flags)
        {
            if (widthIdx < 0 || widthIdx >= area.WidthCount)
            {
                return false;
            }

            if (depthIdx < 0 || depthIdx >= area.DepthCount)
            {
                return false;
            }

            if (heightIdxMin < 0 ||
                heightIdxMax < 0 ||
                heightIdxMin > heightIdxMax)
            {
                return false;
            }

            var solidSpans = data.HeightFieldSolid;
            int id = solidSpans.Id2Idx(widthIdx, depthIdx);
            HeightSpanSolid current = solidSpans[id];

            if (!current)
            {
                var newSpanSolid = new HeightSpanSolid(heightIdxMin, heightIdxMax, flags);
                solidSpans.Add(id, newSpanSolid);
                return true;
            }

            HeightSpanSolid prev = null;
            while (current)
            {
                // If current starts more than one cell above the new top, the new span is inserted
                // before it, at the head if current is first. With current starting at 10, a new
                // span of 5..8 is inserted, but 5..9 touches it and merges.
                if (current.Min > heightIdxMax + 1)
                {
                    // New span is entirely earlier than the current cell
                    var insert = new HeightSpanSolid(heightIdxMin, heightIdxMax, flags);
                    insert.Next = current;
                    if (!prev)
                    {
                        solidSpans.Replace(id, insert);
                    }
                    else
                    {
                        prev.Next = insert;
                    }

                    return true;
                }

                // If current ends more than one cell below the new bottom, the new span is
                // appended when current is last; otherwise the walk moves on.
                if (current.Max < heightIdxMin - 1)
                {
                    //New span is entirely after the current one
                    if (!current.Next)
                    {
                        //This is the last span
                        current.Next = new HeightSpanSolid(heightIdxMin, heightIdxMax, flags);
                        return true;
                    }
                    else
                    {
                        prev = current;
                        current = current.Next;
                    }
                }
                else
                {
                    //Overlap, overwrite the current one
                    if (heightIdxMin < current.Min)
                    {
                        current.Min = heightIdxMin;
                    }

                    if (heightIdxMax == current.Max)
                    {
                        //No point in checking islands
                        current.Flags |= flags;
                        return true;
                    }

                    //Are there any islands
                    if (current.Max > heightIdxMax)
                    {
                        //Nope, just ignore this one
                        return true;
                    }

                    // The new top reaches higher, so the following spans are scanned for any it
                    // meets.
                    var island = current.Next;
                    while (true)
                    {
                        // No span is met: current grows to the new top, takes the new flags and
                        // links past any spans that were swallowed.
                        if (!island || island.Min > heightIdxMax + 1)
                        {
                            //No more islands, we're done
                            current.Max = heightIdxMax;
                            current.Flags = flags;
                            current.Next = !island ? null : island;
                            return true;
                        }
                        else if (island.Min == heightIdxMax + 1 || heightIdxMax <= island.Max)
                        {
                            //Island detected, overlap
                            current.Max = island.Max;
                            current.Next = island.Next;
                            current.Flags = island.Flags;
                            if (heightIdxMax == current.Max)
                            {
                                current.Flags |= flags;
                            }

                            return true;
                        }
                        else
                        {
                            // This span lies wholly inside the new range and drops out of the
                            // list.
                            island = island.Next;
                        }
                    }
                }
            }

            Debug.LogError($"I should never be here");
            return false;
        }

        /// <summary>
        /// Maps a position to the index of the cell that holds it per axis, cell size on x and z
        /// and cell height on y, clamped to the grid. With cell 0.5, x = 2.8 gives floor(5.6) = 5.
        /// </summary>
        private Vector3Int PositionToId(BakeArea target, Vector3 position)
        {
            Vector3Int idx = default;

            position -= target.Origin;
            for (int i = 0; i < 3; i++)
            {
                var cell = i == 1 ? target.CellHeight : target.CellSize;
                idx[i] = Mathf.Clamp(NavUtils.FloorToInt(position[i] / cell), 0, target.MaxIndex[i] - 1);
            }

            return idx;
        }

        /// <summary>
        /// Splits the clamped index into its width, height and depth parts.
        /// </summary>
        private void PositionToId(BakeArea target, Vector3 position, out int w, out int h, out int d)
        {
            var value = PositionToId(target, position);
            w = value.x;
            h = value.y;
            d = value.z;
        }

        /// <summary>
        /// Clips a convex polygon in the xz plane to the half-plane pnx*x + pnz*z + pd &gt;= 0. It
        /// writes the surviving vertices and the crossing points to output and returns their count.
        /// </summary>
        public static int ClipPoly(Vector3[] input, int inputVertCount, Vector3[] output,
            float pnx, float pnz, float pd)
        {
            float[] d = new float[inputVertCount];
            for (int i = 0; i < inputVertCount; i++)
            {
                d[i] = pnx * input[i].x + pnz * input[i].z + pd;
            }

            int m = 0;

            // Walks each edge from j to i, starting with the closing edge from the last vertex.
            for (int i = 0, j = d.Length - 1; i < d.Length; j = i, i++)
            {
                // A vertex lying exactly on the line counts as inside.
                bool ina = d[j] >= 0;
                bool inb = d[i] >= 0;
                if (ina != inb)
                {
                    // s marks where the edge crosses the line: d[j] = -1 and d[i] = 3 give s =
                    // 0.25. The y coordinate is interpolated along with x and z.
                    var s = d[j] / (d[j] - d[i]);
                    output[m] = input[j] + (input[i] - input[j]) * s;
                    m++;
                }

                if (inb)
                {
                    output[m] = input[i];
                    m++;
                }
            }

            return m;
        }
    }
}
