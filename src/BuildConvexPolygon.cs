using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Base.Nav {
    /*
        Here convex polygons are created. A triangle pass is used to generate the shape of the polygons (Cut ears method).
        Then a second pass is performed, which sees adjacent polygons being checked for convex merge opportunities. The most efficient ones are merged until the max amount(Size) possible is reached.
     */
    public class BuildConvexPolygon : BakeStep {
        /// <summary>
        /// Triangulation marks ear vertices by setting the top bit of their contour index; DEFLAG
        /// strips the top four bits again, so indexes must stay below 0x10000000.
        /// </summary>
        private const uint FLAG = 0x80000000;
        private const uint DEFLAG = 0x0fffffff;
        private const int UNDEFINED = -1;
        private readonly List<int> invalidContours;

        public BuildConvexPolygon() {
            invalidContours = new();
        }

        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            invalidContours.Clear();
            ContourSet contours = data.Contours;
            PolyMeshField result = data.PolyField;

            //Count the number of possible vertexes. some contours might be co-linear, so the triangulation will not strictly require all available vertexes
            int sourceVertCount = 0;
            int maxPossiblePolygons = 0;
            int maxVertsPerContour = 0;
            //All possible vertexes
            for (int i = 0; i < contours.Count; i++) {
                int vertCount = contours[i].vertCount;
                sourceVertCount += vertCount;
                // A contour of n vertices yields at most n - 2 triangles, so this bounds the
                // polygon count before any merging; one with fewer than three yields none.
                maxPossiblePolygons += NavUtils.Max(vertCount - 2, 0);
                maxVertsPerContour = NavUtils.Max(maxVertsPerContour, vertCount);
            }

            //If the triangulation needs to go over this amount of verts, something wrong is happening
            if (sourceVertCount - 1 > DEFLAG) {
                Debug.LogError($"Polygon mesh generation failed, exceeded maximum ({DEFLAG}) vertex count - {sourceVertCount}");
                yield return new(data, this, 1);
            }

            //Allocate arrays for the final vertex amount
            //how many verts used up in total; gives the next free pointer
            int[] rawVertsBuffer = new int[sourceVertCount * 3];
            int totalRawVertCount = 0;

            // Unused polygon slots stay -1, which GetPolyVertCount reads as the end of a polygon.
            var polygonsFlatArray = Enumerable.Repeat(UNDEFINED, maxPossiblePolygons * config.MaxVertPerPoly).ToArray();
            //how many polys currently bought into mesh; gives next free poly
            int[] regionsFlatArray = new int[maxPossiblePolygons];
            int totalPolygonsCount = 0;

            int[] rawPolyVertMappings = new int[maxVertsPerContour];
            //Vertex coordinates mapped to their index in the raw verts buffer
            Dictionary<(int, int, int), int> vertsMap = new();

            //2-step process
            //Step 1: create triangles
            //Step 2: generate shape polygons by merging grouping triangles
            //Triangles are stored one after another, three contour vertex indices each
            List<uint> remainingIndexes = new(maxVertsPerContour);
            List<uint> intermediateTriangles = new(maxVertsPerContour);//Couple of inputs that are just containers which clear out every iteration

            //list is set to the max possible size to make merging faster
            int[] flatMergedPolygons = new int[(maxVertsPerContour + 1) * config.MaxVertPerPoly];

            int trianglesCount = 0;
            int[] mergeResult = new int[3];
            int[] flatMergingPairs = new int[config.MaxVertPerPoly];


            //Process each individual shape(contour) to create shape-covering polygons
            for (int contourIterator = 0; contourIterator < contours.Count; contourIterator++) {
                Contour contour = contours[contourIterator];

                // Contour verts hold four ints per vertex, so fewer than 12 means fewer than three
                // vertices and no triangle.
                if (contour.verts.Length < 12) {
                    Debug.LogError($"Invalid contour {contour.RegionID}: missing vertices");
                    continue;
                }

                //Init all indexes(vertexes) in line
                remainingIndexes.Clear();
                for (uint i = 0; i < contour.vertCount; i++) {
                    remainingIndexes.Add(i);
                }

                trianglesCount = Triangulate(data, contour.RegionID, contour.verts, remainingIndexes, intermediateTriangles);

                //Look for invalid contours
                if (trianglesCount <= 0) {
                    invalidContours.Add(contour.RegionID);
                    trianglesCount = 0;
                }

                //Fill polygons with the triangulation data
                for (int i = 0; i < contour.vertCount; i++) {
                    // Contour verts use a stride of four, while the raw vertex buffer uses three
                    // (x, y, z).
                    int rawVertArrayIdx = i * 4;

                    var rawVertTuple = CreateKey(
                        contour.verts[rawVertArrayIdx + 0],
                        contour.verts[rawVertArrayIdx + 1],
                        contour.verts[rawVertArrayIdx + 2]
                    );

                    // Vertices shared between contours are stored once, so polygons from
                    // neighbouring regions reference the same index.
                    if (!vertsMap.TryGetValue(rawVertTuple, out int rawVertIdx)) {
                        rawVertIdx = totalRawVertCount++;
                        vertsMap[rawVertTuple] = rawVertIdx;
                        rawVertsBuffer[3 * rawVertIdx + 0] = contour.verts[rawVertArrayIdx + 0];
                        rawVertsBuffer[3 * rawVertIdx + 1] = contour.verts[rawVertArrayIdx + 1];
                        rawVertsBuffer[3 * rawVertIdx + 2] = contour.verts[rawVertArrayIdx + 2];
                    }

                    rawPolyVertMappings[i] = rawVertIdx;
                }

                //Clear pairing buffer
                for (int i = 0; i < flatMergedPolygons.Length; i++) {
                    flatMergedPolygons[i] = UNDEFINED;
                }

                //Init how many polys there are to work with (infant entities that have to get fused)
                int polysCount = 0;

                //Start from created triangles
                //Index in triangles list is from a set of specific contour vertexes, now use those to fill in new merged polys
                for (int triIterator = 0; triIterator < trianglesCount; triIterator++) {
                    for (int i = 0; i < 3; i++) {
                        flatMergedPolygons[polysCount * config.MaxVertPerPoly + i] = rawPolyVertMappings[(int)intermediateTriangles[triIterator * 3 + i]];
                    }
                    polysCount++;
                }

                // With three vertices per polygon allowed, no merge can fit, so the triangles are
                // kept as they are.
                if (config.MaxVertPerPoly > 3) {
                    //Start merger contest - the pair sharing the longest edge gets merged first
                    while (true) {

                        int bestMergeLength = -1;
                        int bestPolygonAIdx = -1;
                        int bestMergeVertIdxInA = -1;
                        int bestPolygonBIdx = -1;
                        int bestMergeVertIdxInB = -1;

                        //For a poly fusion event, data from both polygons is being used. Take each unique pair
                        for (int j = 0; j < polysCount - 1; j++) {
                            for (int ij = j + 1; ij < polysCount; ij++) {
                                GetPolyMergeInfo(j * config.MaxVertPerPoly, ij * config.MaxVertPerPoly, flatMergedPolygons, rawVertsBuffer, result.MaxVertsPerPoly, mergeResult);
                                // Ties keep the first pair found, so the scan order decides
                                // between equal edge lengths.
                                if (mergeResult[0] <= bestMergeLength) {
                                    continue;
                                }

                                bestMergeLength = mergeResult[0];
                                bestPolygonAIdx = j * config.MaxVertPerPoly;
                                bestMergeVertIdxInA = mergeResult[1];
                                bestPolygonBIdx = ij * config.MaxVertPerPoly;
                                bestMergeVertIdxInB = mergeResult[2];
                            }
                        }

                        //if no particularly good merger was found, we are finished
                        if (bestMergeLength <= 0) {
                            break;
                        }

                        for (int i = 0; i < flatMergingPairs.Length; i++) {
                            flatMergingPairs[i] = UNDEFINED;
                        }

                        //Calculate new polygon state
                        int aVertsCount = GetPolyVertCount(bestPolygonAIdx, flatMergedPolygons, result.MaxVertsPerPoly);
                        int bVertsCount = GetPolyVertCount(bestPolygonBIdx, flatMergedPolygons, result.MaxVertsPerPoly);
                        int mergeStateCursor = 0;

                        //This merges out polygon A properly
                        for (int k = 0; k < aVertsCount - 1; k++) {
                            // Starts at the far end of the shared edge and walks A around, stopping
                            // before the edge's near end, which B's walk starts with.
                            flatMergingPairs[mergeStateCursor++] = flatMergedPolygons[bestPolygonAIdx + (bestMergeVertIdxInA + k + 1) % aVertsCount];
                        }

                        //This merges out polygon B properly - reads indexes for index B and assigns properly to A
                        for (int k = 0; k < bVertsCount - 1; k++) {
                            flatMergingPairs[mergeStateCursor++] = flatMergedPolygons[bestPolygonBIdx + (bestMergeVertIdxInB + 1 + k) % bVertsCount];
                        }

                        //copy polygons flattened array into the merged one
                        Array.Copy(flatMergingPairs, 0, flatMergedPolygons, bestPolygonAIdx, config.MaxVertPerPoly);

                        // B's slot is removed by shifting every later polygon down one stride; A
                        // always lies before B, so A's index stays valid.
                        int lastPolyIdx = bestPolygonBIdx + config.MaxVertPerPoly;
                        Array.Copy(flatMergedPolygons, lastPolyIdx, flatMergedPolygons, bestPolygonBIdx, flatMergedPolygons.Length - lastPolyIdx - config.MaxVertPerPoly);
                        polysCount--;
                    }
                }

                //Copy polygons directly into the maximal capacity poly list and set as regions id
                for (int j = 0; j < polysCount; j++) {
                    Array.Copy(flatMergedPolygons, j * config.MaxVertPerPoly, polygonsFlatArray, totalPolygonsCount * config.MaxVertPerPoly, config.MaxVertPerPoly);

                    //Need to add offset if that is the case
                    int polyRegionID = data.RegionsToProcess.Count > 0 ? data.RegionsToProcess.IndexOf(contour.RegionID) : contour.RegionID;

                    regionsFlatArray[totalPolygonsCount] = polyRegionID;
                    totalPolygonsCount++;
                }
            }

            //Copy poly mesh raw verts buffer into final buffer
            result.verts = new int[totalRawVertCount * 3];
            Array.Copy(rawVertsBuffer, 0, result.verts, 0, totalRawVertCount * 3);

            // Each polygon gets 2 * MaxVertPerPoly slots: vertex indexes first, then a neighbour
            // half filled with -1. For example, with 6 vertices polygon 2 starts at 24 and its
            // neighbours at 30.
            result.polys = new int[totalPolygonsCount * config.MaxVertPerPoly * 2];
            for (int i = 0; i < totalPolygonsCount; i++) {
                int pidx = i * config.MaxVertPerPoly;
                for (int j = 0; j < config.MaxVertPerPoly; j++) {
                    result.polys[pidx * 2 + j] = polygonsFlatArray[pidx + j];
                    result.polys[pidx * 2 + config.MaxVertPerPoly + j] = UNDEFINED;
                }
            }

            result.polyRegions = new int[totalPolygonsCount];
            Array.Copy(regionsFlatArray, 0, result.polyRegions, 0, totalPolygonsCount);

            WarnAboutMissingContours();

            yield return new(data, this, 0);
        }

        private void WarnAboutMissingContours() {
            if (invalidContours.Count > 0) {
                StringBuilder sb = new StringBuilder("Not all polygons were generated. Skipped ")
                    .Append(invalidContours.Count)
                    .Append(" region(s) (");

                foreach (int id in invalidContours) {
                    sb.Append(id).Append(", ");
                }
                // Drops the trailing ", " after the last ID; the Count check above ensures at
                // least one was added.
                sb.Length -= 2;
                sb.Append(')');

                Debug.LogWarning(sb);
            }
        }

        /// <summary>
        /// outResult gets [squared length of the shared edge, its start index in A, its start index
        /// in B], or -1 in each when the pair cannot merge.
        /// </summary>
        private void GetPolyMergeInfo(int polyAPointer, int polyBPointer, int[] polys, int[] verts, int maxVertsPerPoly, int[] outResult) {
            outResult[0] = outResult[1] = outResult[2] = UNDEFINED;

            int polyALength = GetPolyVertCount(polyAPointer, polys, maxVertsPerPoly);
            int polyBLength = GetPolyVertCount(polyBPointer, polys, maxVertsPerPoly);

            //The total length of both polys will always be 2 over the actual length, as they are 2 polys that share an edge (2 vertices)
            if (polyALength + polyBLength - 2 > maxVertsPerPoly) {
                return;
            }

            //Check if polygon a and polygon b have matching edges
            for (int i = 0; i < polyALength; i++) {
                int vAIdxI = polys[polyAPointer + i];
                int pNextIdx = GetNextIndex(i, polyALength);
                int vANextIdx = polys[polyAPointer + pNextIdx];
                for (int ij = 0; ij < polyBLength; ij++) {
                    int vBIdxI = polys[polyBPointer + ij];
                    int qNextIdx = GetNextIndex(ij, polyBLength);
                    int vBNextIdx = polys[polyBPointer + qNextIdx];

                    // A shared edge appears reversed in the two polygons because both wind the
                    // same way.
                    if (vAIdxI == vBNextIdx && vANextIdx == vBIdxI) {
                        outResult[1] = i;
                        outResult[2] = ij;
                    }
                }
            }

            //Only continue if a matching edge was found
            if (outResult[1] == UNDEFINED) {
                return;
            }

            /*
                Both polygons share an edge. Check at both ends of the shared edge that the merged polygon stays convex
                (the line coming from one polygon continuing into the other turns the right way), using only the x/z values.
            */
            int polyAv2Idx, polyAv1Idx, polyAv0Idx;
            int polyBv2Idx, polyBv1Idx, polyBv0Idx;
            polyAv2Idx = GetPreviousIndex(outResult[1], polyALength);
            // Vertex indexes are scaled by three to address the x/y/z buffer; only x and z are
            // read, so the test is done in the ground plane.
            polyAv1Idx = polys[polyAPointer + polyAv2Idx] * 3;
            polyAv0Idx = polys[polyAPointer + outResult[1]] * 3;
            polyBv2Idx = polys[polyBPointer + (outResult[2] + 2) % polyBLength] * 3;

            if (!IsLeft(verts[polyAv0Idx], verts[polyAv0Idx + 2], verts[polyAv1Idx], verts[polyAv1Idx + 2], verts[polyBv2Idx], verts[polyBv2Idx + 2])) {
                return;
            }

            polyBv2Idx = GetPreviousIndex(outResult[2], polyBLength);
            polyBv1Idx = polys[polyBPointer + polyBv2Idx] * 3;
            polyBv0Idx = polys[polyBPointer + outResult[2]] * 3;
            polyAv2Idx = polys[polyAPointer + (outResult[1] + 2) % polyALength] * 3;
            if (!IsLeft(verts[polyBv0Idx], verts[polyBv0Idx + 2], verts[polyBv1Idx], verts[polyBv1Idx + 2], verts[polyAv2Idx], verts[polyAv2Idx + 2])) {
                return;
            }

            //If we get here it means the edges are convex and it is possible to merge both polygons
            polyAv0Idx = GetNextIndex(outResult[1], polyALength);
            polyAv1Idx = polys[polyAPointer + outResult[1]] * 3;
            polyAv2Idx = polys[polyAPointer + polyAv0Idx] * 3;
            int dx = verts[polyAv1Idx] - verts[polyAv2Idx];
            int dy = verts[polyAv1Idx + 2] - verts[polyAv2Idx + 2];
            // Squared length avoids a square root; it only ranks candidates against each other.
            outResult[0] = dx * dx + dy * dy;
        }

        /// <summary>
        /// Ear clipping: returns the triangle count, or a non-positive count when no ear is left;
        /// in that case the remaining vertices are logged to FailedTriangulations.
        /// </summary>
        private int Triangulate(BakeData data, int regionID, int[] verts, List<uint> inoutIndices, List<uint> outTriangles) {
            outTriangles.Clear();

            //Flag ears - first pass
            for (int i = 0; i < inoutIndices.Count; i++) {
                int i1 = GetNextIndex(i, inoutIndices.Count);
                int i2 = GetNextIndex(i1, inoutIndices.Count);

                if (IsValidPartition(i, i2, verts, inoutIndices)) {
                    // The flag marks i1 as an ear tip because the diagonal i to i2 cuts the
                    // contour cleanly.
                    inoutIndices[i1] |= FLAG; //Masks the data, create triangles later
                }
            }

            //Remove nodes and create triangles
            int count = inoutIndices.Count;
            while (count > 3) {
                int minLen = -1;
                int minIdx = UNDEFINED;
                for (int i = 0; i < inoutIndices.Count; i++) {
                    int i1 = GetNextIndex(i, inoutIndices.Count);
                    if ((inoutIndices[i1] & FLAG) != FLAG) {
                        continue; //Only works with ears
                    }

                    uint v0Idx = (inoutIndices[i] & DEFLAG) * 4;

                    int i2 = GetNextIndex(i1, inoutIndices.Count);

                    uint v2Idx = (inoutIndices[i2] & DEFLAG) * 4;

                    int dx, dy;
                    dx = verts[v2Idx + 0] - verts[v0Idx + 0];
                    dy = verts[v2Idx + 2] - verts[v0Idx + 2];
                    int len = dx * dx + dy * dy;
                    // The ear with the shortest diagonal is cut first, which tends to avoid thin
                    // triangles.
                    if (minLen < 0 || len < minLen) {
                        minLen = len;
                        minIdx = i;
                    }
                }

                //If this check fails, means something is wrong and an ear was not found
                if (minIdx == UNDEFINED) {
                    Vector3Int[] remainingVerts = inoutIndices.Select(i => (int)i).Select(i => new Vector3Int(verts[4 * i], verts[4 * i + 1], verts[4 * i + 2])).ToArray();

                    if (data.FailedTriangulations.TryGetValue(regionID, out var items)) {
                        int prevItemsCount = items.Length;
                        Array.Resize(ref items, prevItemsCount + remainingVerts.Length);
                        Array.Copy(remainingVerts, 0, items, prevItemsCount, remainingVerts.Length);
                        data.FailedTriangulations[regionID] = items;
                    } else {
                        data.FailedTriangulations.Add(regionID, remainingVerts);
                    }

                    return -(outTriangles.Count / 3); //negative returns signal a failed triangulation
                }

                int i3, i4, i5;

                //Found the best ear, create triangle
                i3 = minIdx;
                i4 = GetNextIndex(i3, inoutIndices.Count);
                outTriangles.Add(inoutIndices[i3] & DEFLAG);
                outTriangles.Add(inoutIndices[i4] & DEFLAG);
                i5 = GetNextIndex(i4, inoutIndices.Count);
                outTriangles.Add(inoutIndices[i5] & DEFLAG);
                inoutIndices.RemoveAt(i4); //remove the middle node from the list (but remember it in the out list)
                count--;

                //Repair error states
                i3 = i4 >= inoutIndices.Count || i4 == 0 ? inoutIndices.Count - 1 : i4 - 1; //indexes got shifted
                i4 %= inoutIndices.Count;

                // Only the two neighbours of the removed vertex change their ear state, so only
                // they are tested again.
                i5 = GetPreviousIndex(i3, inoutIndices.Count);
                if (IsValidPartition(i5, i4, verts, inoutIndices)) {
                    inoutIndices[i3] |= FLAG;
                } else {
                    inoutIndices[i3] &= DEFLAG;
                }

                i5 = GetNextIndex(i4, inoutIndices.Count);
                if (IsValidPartition(i3, i5, verts, inoutIndices)) {
                    inoutIndices[i4] |= FLAG;
                } else {
                    inoutIndices[i4] &= DEFLAG;
                }
            }

            //Remember the final three entities
            outTriangles.Add(inoutIndices[0] & DEFLAG);
            outTriangles.Add(inoutIndices[1] & DEFLAG);
            outTriangles.Add(inoutIndices[2] & DEFLAG);

            return outTriangles.Count / 3;
        }

        /// <summary>
        /// A diagonal is valid when it leaves A inside the interior angle and crosses no contour
        /// edge.
        /// </summary>
        private bool IsValidPartition(int indexA, int indexB, int[] verts, List<uint> indices) {
            return LiesWithinInternalAngle(indexA, indexB, verts, indices) && !HasIllegalEdgeIntersection(indexA, indexB, verts, indices);
        }

        private bool LiesWithinInternalAngle(int indexA, int indexB, int[] verts, List<uint> indices) {
            uint vertIdxA = (indices[indexA] & DEFLAG) * 4;
            uint vertIdxB = (indices[indexB] & DEFLAG) * 4;

            int prevIndex = GetPreviousIndex(indexA, indices.Count);
            int nextIndex = GetNextIndex(indexA, indices.Count);

            uint vertIdxP = (indices[prevIndex] & DEFLAG) * 4;
            uint vertIdxN = (indices[nextIndex] & DEFLAG) * 4;

            bool result;

            // A convex corner at A needs B inside the wedge on both sides; a reflex corner only
            // needs B outside the opposite wedge.
            if (IsLeftOrCollinear(verts[vertIdxA + 0], verts[vertIdxA + 2], verts[vertIdxP + 0], verts[vertIdxP + 2], verts[vertIdxN + 0], verts[vertIdxN + 2])) {
                var conditionA = IsLeft(verts[vertIdxB + 0], verts[vertIdxB + 2], verts[vertIdxA + 0], verts[vertIdxA + 2], verts[vertIdxP + 0], verts[vertIdxP + 2]);
                var conditionB = IsRight(verts[vertIdxB + 0], verts[vertIdxB + 2], verts[vertIdxA + 0], verts[vertIdxA + 2], verts[vertIdxN + 0], verts[vertIdxN + 2]);
                result = conditionA && conditionB;
            } else {
                var conditionA = !IsLeftOrCollinear(verts[vertIdxB + 0], verts[vertIdxB + 2], verts[vertIdxA + 0], verts[vertIdxA + 2], verts[vertIdxN + 0], verts[vertIdxN + 2]);
                var conditionB = !IsRightOrCollinear(verts[vertIdxB + 0], verts[vertIdxB + 2], verts[vertIdxA + 0], verts[vertIdxA + 2], verts[vertIdxP + 0], verts[vertIdxP + 2]);
                result = conditionA || conditionB;
            }

            return result;
        }

        private bool HasIllegalEdgeIntersection(int indexA, int indexB, int[] verts, List<uint> indices) {
            uint vertIdxA = (indices[indexA] & DEFLAG) * 4;
            uint vertIdxB = (indices[indexB] & DEFLAG) * 4;

            for (int i = 0; i < indices.Count; i++) {
                int nextIndex = GetNextIndex(i, indices.Count);
                // Edges that touch A, or that start at B, are skipped because they meet the
                // diagonal at an end point.
                if (i == indexA || nextIndex == indexA || i == indexB) {
                    continue;
                }
                uint vertIdxI = (indices[i] & DEFLAG) * 4;
                uint vertIdxN = (indices[nextIndex] & DEFLAG) * 4;

                // Edges that reach a vertex at the same x/z as A or B are skipped, so duplicate
                // points do not count as crossings.
                if (
                    (verts[vertIdxI + 0] == verts[vertIdxA + 0] && verts[vertIdxI + 2] == verts[vertIdxA + 2]) ||
                    (verts[vertIdxI + 0] == verts[vertIdxB + 0] && verts[vertIdxI + 2] == verts[vertIdxB + 2]) ||
                    (verts[vertIdxN + 0] == verts[vertIdxA + 0] && verts[vertIdxN + 2] == verts[vertIdxA + 2]) ||
                    (verts[vertIdxN + 0] == verts[vertIdxB + 0] && verts[vertIdxN + 2] == verts[vertIdxB + 2])) {
                    continue;
                }

                if (NavUtils.SegmentsIntersect(
                        verts[vertIdxA + 0], verts[vertIdxA + 2],
                        verts[vertIdxB + 0], verts[vertIdxB + 2],
                        verts[vertIdxI + 0], verts[vertIdxI + 2],
                        verts[vertIdxN + 0], verts[vertIdxN + 2]
                    )) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A polygon ends at the first -1 slot, or fills all slots when there is none.
        /// </summary>
        private int GetPolyVertCount(int polyPointer, int[] polys, int maxVertsPerPoly) {
            for (int i = 0; i < maxVertsPerPoly; i++) {
                if (polys[polyPointer + i] == UNDEFINED) {
                    return i;
                }
            }
            return maxVertsPerPoly;
        }

        /// <summary>
        /// The sign gives the turn direction from a to b to c; zero means the three points are
        /// collinear.
        /// </summary>
        private int GetSignedAreaX2(int ax, int ay, int bx, int by, int cx, int cy) {
            // triangle twice the area
            return (bx - ax) * (cy - ay) - (cx - ax) * (by - ay);
        }

        private bool IsLeft(int px, int py, int ax, int ay, int bx, int by) {
            return GetSignedAreaX2(ax, ay, px, py, bx, by) < 0;
        }

        private bool IsLeftOrCollinear(int px, int py, int ax, int ay, int bx, int by) {
            return GetSignedAreaX2(ax, ay, px, py, bx, by) <= 0;
        }

        private bool IsRight(int px, int py, int ax, int ay, int bx, int by) {
            return GetSignedAreaX2(ax, ay, px, py, bx, by) > 0;
        }

        private bool IsRightOrCollinear(int px, int py, int ax, int ay, int bx, int by) {
            return GetSignedAreaX2(ax, ay, px, py, bx, by) >= 0;
        }

        private int GetPreviousIndex(int i, int n) {
            return i - 1 < 0 ? n - 1 : i - 1;
        }

        private int GetNextIndex(int i, int n) {
            return i + 1 >= n ? 0 : i + 1;
        }

        /// <summary>
        /// The coordinate tuple is the dictionary key, so only exactly equal coordinates are
        /// shared.
        /// </summary>
        private (int, int, int) CreateKey(int x, int y, int z) {
            return (x, y, z);
        }
    } //Build convex polygon
} //namespace
