/*
 * Turns each region's border in the open height field into a simplified polygon contour and adds
 * it to the bake's ContourSet. For each span that still has border flags, BuildRawContour walks
 * the border and clears the flags it passes, so later spans on the same loop are skipped.
 * GenerateSimplifiedContour keeps the raw vertices where the neighbouring region changes and runs
 * the contour processors. It pads contours below three vertices, replaces raw indices with regions
 * and removes degenerate segments. Contours still below three vertices count as discarded, and
 * ValidateContours decides between status 0 and 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Base.Nav {
	/// <summary>
	/// Simplifies contours and creates <see cref="ContourSet"/> resource
	/// </summary>
	internal class ProcessBorderSpans : BakeStep {
		/// <summary>
		/// Run in order on every simplified contour while its fourth values are still raw vertex
		/// indices.
		/// </summary>
		readonly IEnumerable<IContourProcessor> filters;

		/// <summary>
		/// Region ids skipped in the current run; cleared at the start of each run and reported by
		/// WarnAboutMissingContours.
		/// </summary>
		readonly List<int> invalidContours;

		public ProcessBorderSpans(IEnumerable<IContourProcessor> filters = null) {
			this.filters = filters ?? Enumerable.Empty<IContourProcessor>();

			invalidContours = new List<int>();
		}

		/// <summary>
		/// The cast selects the IEnumerable overload; without it the call would bind to this
		/// constructor itself.
		/// </summary>
		public ProcessBorderSpans(params IContourProcessor[] processors) : this((IEnumerable<IContourProcessor>)processors) { }

		protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
			invalidContours.Clear();

			HeightFieldOpen heightFieldOpen = data.HeightFieldOpen;
			ContourSet resultSet = data.Contours;

			// New discards are added to the count already stored on data.
			int discarded = data.DiscardedContours;

			List<int> rawVerts = new List<int>();
			List<int> resultVerts = new List<int>();

			foreach (HeightSpanOpen span in heightFieldOpen.AllSpans()) {
				if (span.RegionID == -1 || span.Flags == 0) {
					continue;
				}

				// An empty RegionsToProcess means every region is processed.
				if (data.RegionsToProcess.Count > 0 && !data.RegionsToProcess.Contains(span.RegionID)) {
					continue;
				}

				rawVerts.Clear();
				resultVerts.Clear();

				int dir;
				// Starts the walk at the lowest set border bit; Flags is non-zero here, so a bit
				// is found.
				for (dir = 0 ; (span.Flags & (1 << dir)) == 0 ; dir++) { }

				BuildRawContour(span, dir, rawVerts);
				GenerateSimplifiedContour(area, config, span.RegionID, rawVerts, resultVerts);

				// Fewer than three vertices (four ints each) cannot form a polygon.
				if (resultVerts.Count < 3 * 4) {
					discarded++;
					invalidContours.Add(span.RegionID);
					continue;
				}

				Contour c = new Contour(span.RegionID, rawVerts, resultVerts);
				resultSet.Add(c);
			}

			data.DiscardedContours = discarded;

			WarnAboutMissingContours();

			if (ValidateContours(data, config, resultSet, discarded)) {
				yield return new BakeProcessStatus(data, this, 0);
			} else {
				yield return new BakeProcessStatus(data, this, 1);
			}
		}

		/// <summary>
		/// Returns true when every expected region either got a contour or was discarded. Otherwise
		/// it logs regions with more than one contour and contours with out-of-range ids, then
		/// returns true only if config.IgnoreWarnings is set.
		/// </summary>
		private bool ValidateContours(BakeData data, BakeConfig config, ContourSet result, int discardedContours) {
			HeightFieldOpen heightField = data.HeightFieldOpen;

			int count = data.RegionsToProcess.Count > 0 ? data.RegionsToProcess.Count : heightField.RegionCount;

			if (result.Count + discardedContours == count) {
				return true;
			}

			for (int i = 0 ; i < count ; i++) {
				int c = 0;

				for (int j = 0 ; j < result.Count ; j++) {
					if (result[j].RegionID == i) {
						c++;
					}
				}

				if (c > 1) {
					Debug.LogWarningFormat("Generated {0} contours for region id {1}, but only 1 is allowed", c, i);
				}
			}

			for (int i = 0 ; i < result.Count ; i++) {
				Contour contour = result[i];

				if (contour.RegionID < 0) {
					Debug.LogWarning("Contour was generated for null region");
				} else if (contour.RegionID >= heightField.RegionCount) {
					Debug.LogWarning("Generated contour for region not in heightfield");
				}
			}

			if (!config.IgnoreWarnings) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Walks a region border from startSpan and appends, for each corner, x, y (the corner
		/// height), z and the region across the edge, or -1 where there is no neighbour. w and d
		/// track the current cell. A flagged edge emits its corner, clears the flag and turns
		/// clockwise. An unflagged edge steps into the neighbour and turns counter-clockwise (0 is
		/// w-1, 1 is d+1, 2 is w+1, 3 is d-1). The walk stops back at the start span and direction,
		/// or after 65534 steps.
		/// </summary>
		void BuildRawContour(HeightSpanOpen startSpan, int startDir, List<int> outVerts) {
			int w = startSpan.w;
			int d = startSpan.d;

			HeightSpanOpen span = startSpan;
			int dir = startDir;

			int iter = 0;
			while (++iter < 65535) {
				// edge is facing this direction, add a corner and move to next direction

				if ((span.Flags & (1 << dir)) != 0) {
					int x = w;
					int z = d;
					int y = GetCornerHeight(span, dir);

					// Corner offsets: direction 0 gives (w, d+1), 1 gives (w+1, d+1), 2 gives
					// (w+1, d), and 3 leaves (w, d).
					switch (dir) {
						case 0:
							z += 1;
							break;
						case 1:
							x += 1;
							z += 1;
							break;
						case 2:
							x += 1;
							break;
					}

					int r = -1;
					HeightSpanOpen a = span.GetNeighbour(dir);
					if (a) {
						r = a.RegionID;
					}

					outVerts.Add(x);
					outVerts.Add(y);
					outVerts.Add(z);
					outVerts.Add(r);

					// Clearing the bit marks the edge as visited, both for this walk and for the
					// span loop in Self.
					span.Flags = span.Flags & ~(1 << dir);

					dir = (dir + 1) & 0x3; // rotate CW
				} else {
					// move to neighbour

					span = span.GetNeighbour(dir);

					switch (dir) {
						case 0:
							w -= 1;
							break;
						case 1:
							d += 1;
							break;
						case 2:
							w += 1;
							break;
						case 3:
							d -= 1;
							break;
					}

					dir = (dir + 3) & 0x3; // rotate CCW
				}

				if (span == startSpan && dir == startDir) {
					break;
				}
			}
		}

		void GenerateSimplifiedContour(BakeArea area, BakeConfig config, int regionID, List<int> sourceVerts, List<int> outVerts) {
			// simplify
			// True only when every raw vertex borders no region.
			bool hasNoConnections = true;
			for (int i = 0 ; i < sourceVerts.Count ; i += 4) {
				if (sourceVerts[i + 3] != -1) {
					hasNoConnections = false;
					break;
				}
			}

			if (hasNoConnections) {
				CreateContourNoConnections(sourceVerts, outVerts);
			} else {
				int numJaggies = sourceVerts.Count / 4;

				for (int i = 0, j = numJaggies ; i < j ; i++) {
					int sourceIdxLeft = i * 4 + 3;
					int sourceIdxRight = ((i + 1) % numJaggies) * 4 + 3;

					// A vertex is kept where the next raw vertex's region differs from its own:
					// raw regions 3, 3, 5 keep raw vertex 1. Its fourth value stores the raw index
					// i.
					if (sourceVerts[sourceIdxLeft] != sourceVerts[sourceIdxRight]) {
						outVerts.Add(sourceVerts[i * 4 + 0]);
						outVerts.Add(sourceVerts[i * 4 + 1]);
						outVerts.Add(sourceVerts[i * 4 + 2]);
						outVerts.Add(i);
					}
				}
			}

			foreach (IContourProcessor filter in filters) {
				filter.Apply(area, config, sourceVerts, outVerts);
			}

			// Fewer than three vertices: when there are exactly two, the raw vertex farthest from
			// their segment is added as a third.
			if (outVerts.Count < 3 * 4) {
				int jaggies = sourceVerts.Count / 4;

				// find source vertex furthest from the segment between the first two vertices
				int farthestIndex = -1;
				float farthestDistance = 0;

				// With zero or one vertex the contour is returned unchanged, and the caller
				// discards it.
				if (outVerts.Count < 7) {
					Debug.LogWarningFormat("Invalid vert count ({0} total), skipping region {1}", outVerts.Count, regionID);
					return;
				}

				int x0 = outVerts[0 * 4 + 0];
				int z0 = outVerts[0 * 4 + 2];

				int x1 = outVerts[1 * 4 + 0];
				int z1 = outVerts[1 * 4 + 2];

				for (int i = 0 ; i < jaggies ; i++) {
					int x3 = sourceVerts[i * 4 + 0];
					int z3 = sourceVerts[i * 4 + 2];

					float dist = NavUtils.PointSegmentDistanceSq(x3, z3, x0, z0, x1, z1);
					if (dist > farthestDistance) {
						farthestDistance = dist;
						farthestIndex = i;
					}
				}

				// The new vertex is placed by raw index, so the vertices stay in raw order: before
				// the first, between the two, or after the second.
				if (farthestIndex < outVerts[0 * 4 + 3]) {
					outVerts.Add(x1);
					outVerts.Add(outVerts[1 * 4 + 1]);
					outVerts.Add(z1);
					outVerts.Add(outVerts[1 * 4 + 3]);

					outVerts[1 * 4 + 0] = x0;
					outVerts[1 * 4 + 1] = outVerts[0 * 4 + 1];
					outVerts[1 * 4 + 2] = z0;
					outVerts[1 * 4 + 3] = outVerts[0 * 4 + 3];

					outVerts[0 * 4 + 0] = sourceVerts[farthestIndex * 4 + 0];
					outVerts[0 * 4 + 1] = sourceVerts[farthestIndex * 4 + 1];
					outVerts[0 * 4 + 2] = sourceVerts[farthestIndex * 4 + 2];
					outVerts[0 * 4 + 3] = farthestIndex;
				} else if (farthestIndex < outVerts[1 * 4 + 3]) {
					outVerts.Add(x1);
					outVerts.Add(outVerts[1 * 4 + 1]);
					outVerts.Add(z1);
					outVerts.Add(outVerts[1 * 4 + 3]);

					outVerts[1 * 4 + 0] = sourceVerts[farthestIndex * 4 + 0];
					outVerts[1 * 4 + 1] = sourceVerts[farthestIndex * 4 + 1];
					outVerts[1 * 4 + 2] = sourceVerts[farthestIndex * 4 + 2];
					outVerts[1 * 4 + 3] = farthestIndex;
				} else {
					outVerts.Add(sourceVerts[farthestIndex * 4 + 0]);
					outVerts.Add(sourceVerts[farthestIndex * 4 + 1]);
					outVerts.Add(sourceVerts[farthestIndex * 4 + 2]);
					outVerts.Add(farthestIndex);
				}
			}

			// fix remaining region indices
			int num = sourceVerts.Count / 4;
			int resNum = outVerts.Count / 4;

			for (int i = 0 ; i < resNum ; i++) {
				// Each vertex takes the region stored on the raw vertex after its source; a vertex
				// with source index 4 takes raw vertex 5's region. The removal passes below read
				// these fourth values as regions.
				int sourceIdx = (outVerts[i * 4 + 3] + 1) % num;
				outVerts[i * 4 + 3] = sourceVerts[sourceIdx * 4 + 3];
			}

			RemoveVerticalSegments(regionID, outVerts);
			RemoveIntersectingSegments(regionID, outVerts);
		}

		/// <summary>
		/// Each edge of the contour is visited. Pairs of edges without common vertices are tested for interesection.
		/// If intersecting edges are found, they are removed creating a new smaller non-intersecting contour.
		/// </summary>
		/// <param name="verts"></param>
		private void RemoveIntersectingSegments(int regionID, List<int> verts) {
			int original = verts.Count;

			int vertCount = verts.Count / 4;

			// Only segments whose start vertex borders another region are tested against the rest.
			for (int i = 0 ; i < vertCount ; i++) {
				int i1 = (i + 1) % vertCount;

				if (verts[i * 4 + 3] == -1) {
					continue;
				}

				// The returned count is zero or negative and shifts i back past vertices removed
				// before it.
				i += RemoveIntersectingSegments(i, i1, verts);

				vertCount = verts.Count / 4;
			}

			if (original != verts.Count) {
				Debug.LogWarningFormat("Region {1} contour detail lost, removed {0} intersecting segment(s)", (original - verts.Count) / 4, regionID);
			}
		}

		/// <summary>
		/// For the specified segment, check against all segments ahead of it in the list.
		/// </summary>
		/// <param name="startVertIdx"></param>
		/// <param name="endVertIdx"></param>
		/// <param name="verts"></param>
		/// <returns>The negated number of removed vertices that preceded the specified segment.</returns>
		private int RemoveIntersectingSegments(int startVertIdx, int endVertIdx, List<int> verts) {
			if (verts.Count < 4 * 4) {
				return 0;
			}

			int removed = 0;

			int sx0 = verts[startVertIdx * 4 + 0];
			int sz0 = verts[startVertIdx * 4 + 2];

			int sx1 = verts[endVertIdx * 4 + 0];
			int sz1 = verts[endVertIdx * 4 + 2];

			int vertCount = verts.Count / 4;
			int i2 = (endVertIdx + 2) % vertCount;
			int i3 = (endVertIdx + 1) % vertCount;

			// Walks the segments i3→i2, starting with the one after endVertIdx, until i2 wraps
			// back to startVertIdx.
			while (i2 != startVertIdx) {
				int i4 = ((i2 + 1) % vertCount) * 4 + 3;

				int x0 = verts[i3 * 4 + 0];
				int z0 = verts[i3 * 4 + 2];

				int x1 = verts[i2 * 4 + 0];
				int z1 = verts[i2 * 4 + 2];

				// Vertex i2 is removed only when it and the vertex after it both border no region
				// and segment i3→i2 crosses the tested segment.
				if (verts[i2 * 4 + 3] == -1 &&
					verts[i4] == -1 &&
					NavUtils.SegmentsIntersect(sx0, sz0, sx1, sz1, x0, z0, x1, z1)) {
					verts.RemoveAt(i2 * 4 + 0);
					verts.RemoveAt(i2 * 4 + 0);
					verts.RemoveAt(i2 * 4 + 0);
					verts.RemoveAt(i2 * 4 + 0);

					// Removing a vertex at a lower index than the tested segment shifts both of
					// its indices down; removed counts these shifts.
					if (i2 < startVertIdx || i2 < endVertIdx) {
						startVertIdx--;
						endVertIdx--;
						removed--;
					}

					if (i2 < i3) {
						i3--;
					}

					vertCount = verts.Count / 4;
					// After the removal, i2 already names the following vertex; the modulo handles
					// removing the last one.
					i2 %= vertCount;
				} else {
					i3 = i2;
					i2 = (i2 + 1) % vertCount;
				}
			}

			return removed;
		}

		/// <summary>
		/// Deletes the next vertex while it shares x and z with the current one. Because i is not
		/// advanced, runs of such vertices collapse, and the last vertex is compared with the
		/// first.
		/// </summary>
		private void RemoveVerticalSegments(int regionID, List<int> verts) {
			int i = 0;

			while (i < verts.Count) {
				int j = (i + 4) % verts.Count;

				if (verts[i] != verts[j] || verts[i + 2] != verts[j + 2]) {
					i += 4;
					continue;
				}

				verts.RemoveAt(j);
				verts.RemoveAt(j);
				verts.RemoveAt(j);
				verts.RemoveAt(j);

				Debug.LogWarningFormat("Removed vertical segment from contour in region {0}", regionID);
			}
		}

		/// <summary>
		/// No connections with other regions. Find points on contour that have extremes on X and Z axis.
		/// </summary>
		/// <param name="sourceVerts"></param>
		/// <param name="outVerts"></param>
		static void CreateContourNoConnections(List<int> sourceVerts, List<int> outVerts) {
			// Picks the vertex with the least x (ties broken by least z) and the one with the
			// greatest x (ties broken by greatest z), and records their raw indices.
			Vector3Int lowerLeft = new Vector3Int(sourceVerts[0], sourceVerts[1], sourceVerts[2]);
			int lowerLeftIdx = 0;

			Vector3Int upperRight = new Vector3Int(sourceVerts[0], sourceVerts[1], sourceVerts[2]);
			int upperRightIdx = 0;

			for (int i = 0 ; i < sourceVerts.Count ; i += 4) {
				Vector3Int vert = new Vector3Int(sourceVerts[i], sourceVerts[i + 1], sourceVerts[i + 2]);

				if (vert.x < lowerLeft.x || (vert.x == lowerLeft.x && vert.z < lowerLeft.z)) {
					lowerLeft = vert;
					lowerLeftIdx = i / 4;
				}

				if (vert.x > upperRight.x || (vert.x == upperRight.x && vert.z > upperRight.z)) {
					upperRight = vert;
					upperRightIdx = i / 4;
				}
			}

			outVerts.Add(lowerLeft.x);
			outVerts.Add(lowerLeft.y);
			outVerts.Add(lowerLeft.z);
			outVerts.Add(lowerLeftIdx);

			outVerts.Add(upperRight.x);
			outVerts.Add(upperRight.y);
			outVerts.Add(upperRight.z);
			outVerts.Add(upperRightIdx);
		}

		/// <summary>
		/// Height of a border corner: the highest floor among the span, its neighbours in dir and
		/// in the next clockwise direction, and the diagonal span reached through either of them.
		/// </summary>
		int GetCornerHeight(HeightSpanOpen span, int dir) {
			int height = span.Floor;

			HeightSpanOpen diagonal = null;

			int clockwiseDir = (dir + 1) & 3;

			HeightSpanOpen side = span.GetNeighbour(dir);

			if (side) {
				height = NavUtils.Max(height, side.Floor);

				// The diagonal is reached through the dir side first; the clockwise side is used
				// only when that fails.
				diagonal = side.GetNeighbour(clockwiseDir);
			}

			side = span.GetNeighbour(clockwiseDir);
			if (side) {
				height = NavUtils.Max(height, side.Floor);

				if (!diagonal) {
					diagonal = side.GetNeighbour(dir);
				}
			}

			if (diagonal) {
				height = NavUtils.Max(height, diagonal.Floor);
			}

			return height;
		}

		private void WarnAboutMissingContours() {
			if (invalidContours.Count > 0) {
				StringBuilder err = new StringBuilder("Not all contours were generated. Skipped ").Append(invalidContours.Count).Append(" region(s) (");

				foreach (int i in invalidContours) {
					err.Append(i).Append(", ");
				}
				// Drops the trailing separator; the list is non-empty here.
				err.Length -= 2;
				err.Append(")");

				Debug.LogWarning(err);
			}
		}
	}
}
