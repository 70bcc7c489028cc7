/*
 * Fills in the neighbour half of each polygon in the mesh field, in place. Each polygon takes
 * MaxVertsPerPoly * 2 ints in polys: its vertex indices first, padded with NULL_INDEX, then one
 * neighbour slot per edge. The first pass records each edge once, from the side that walks it from
 * the lower index, in a linked list per vertex. The second pass matches edges walked from the
 * higher index. The third pass writes each matched pair of polygons into each other's slot.
 */
using System.Collections.Generic;

namespace Base.Nav {
	/// <summary>
	/// Builds internal polygon connectivity. Sets neighbour polygon indices for each polygon in <see cref="PolyMeshField"/>
	/// </summary>
	public class BuildAdjacencyData : BakeStep {
		protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
			PolyMeshField polyField = data.PolyField;

			int vertCount = polyField.verts.Length / 3;
			int polyCount = polyField.polyRegions.Length;

			int maxEdgeCount = polyCount * polyField.MaxVertsPerPoly;
			// Six ints per edge: lower vertex, higher vertex, owning polygon, edge slot in it,
			// then the matching polygon and its slot, both -1 until matched.
			int[] edges = new int[maxEdgeCount * 6];
			int edgeCount = 0;

			// Head of a singly linked list of edges per lower vertex, chained through nextEdge,
			// with -1 ending a list.
			int[] firstEdge = new int[vertCount];
			int[] nextEdge;

			for (int i = 0 ; i < firstEdge.Length ; i++) {
				firstEdge[i] = -1;
			}

			nextEdge = new int[maxEdgeCount];

			// build edge list
			for (int polyIdx = 0 ; polyIdx < polyCount ; polyIdx++) {
				int p0 = polyIdx * polyField.MaxVertsPerPoly * 2;

				for (int edgeIdx = 0 ; edgeIdx < polyField.MaxVertsPerPoly ; edgeIdx++) {
					int v = polyField.polys[p0 + edgeIdx];

					if (v == PolyMeshField.NULL_INDEX) {
						break;
					}

					int nextVertIdx;

					if (edgeIdx + 1 >= polyField.MaxVertsPerPoly || polyField.polys[p0 + edgeIdx + 1] == PolyMeshField.NULL_INDEX) {
						nextVertIdx = polyField.polys[p0]; // wrap around
					} else {
						nextVertIdx = polyField.polys[p0 + edgeIdx + 1];
					}

					// Only the lower-to-higher direction is stored, so a shared edge appears once:
					// if polygon A walks 2→5 and B walks 5→2, A's edge is listed under vertex 2.
					if (v < nextVertIdx) {
						edges[edgeCount * 6 + 0] = v;
						edges[edgeCount * 6 + 1] = nextVertIdx;
						edges[edgeCount * 6 + 2] = polyIdx;
						edges[edgeCount * 6 + 3] = edgeIdx;
						edges[edgeCount * 6 + 4] = -1;
						edges[edgeCount * 6 + 5] = -1;

						nextEdge[edgeCount] = firstEdge[v];
						firstEdge[v] = edgeCount;

						edgeCount++;
					}
				}
			}

			// match edges
			for (int i = 0 ; i < polyCount ; i++) {
				int poly0Offset = i * polyField.MaxVertsPerPoly * 2;

				for (int j = 0 ; j < polyField.MaxVertsPerPoly ; j++) {
					int vertexIdx = polyField.polys[poly0Offset + j];
					if (vertexIdx == PolyMeshField.NULL_INDEX) {
						break;
					}

					int nextVertIdx;

					if (j + 1 >= polyField.MaxVertsPerPoly || polyField.polys[poly0Offset + j + 1] == PolyMeshField.NULL_INDEX) {
						nextVertIdx = polyField.polys[poly0Offset]; // wrap around
					} else {
						nextVertIdx = polyField.polys[poly0Offset + j + 1];
					}

					// Edges walked lower-to-higher were already stored in the first pass, and
					// equal indices never find a match.
					if (vertexIdx <= nextVertIdx) {
						continue;
					}

					int edgeIdx = firstEdge[nextVertIdx];

					while (edgeIdx != -1) {
						// found existing edge. assign neighbours
						if (edges[edgeIdx * 6 + 1] == vertexIdx) {
							edges[edgeIdx * 6 + 4] = i;
							edges[edgeIdx * 6 + 5] = j;
							break;
						}

						edgeIdx = nextEdge[edgeIdx];
					}
				}
			}

			// store neighbours
			for (int i = 0 ; i < edgeCount * 6 ; i += 6) {
				// An unmatched edge leaves both neighbour slots as they were.
				if (edges[i + 4] == -1) {
					continue;
				}

				int poly0Offset = edges[i + 2] * (polyField.MaxVertsPerPoly * 2);
				int poly1Offset = edges[i + 4] * (polyField.MaxVertsPerPoly * 2);

				polyField.polys[poly0Offset + polyField.MaxVertsPerPoly + edges[i + 3]] = edges[i + 4];
				polyField.polys[poly1Offset + polyField.MaxVertsPerPoly + edges[i + 5]] = edges[i + 2];
			}

			yield return new BakeProcessStatus(data, this, 0);
		}
	}
}
