/*
 * Splits long contour edges that border no region by inserting the raw vertex midway between the
 * edge's ends. Each entry in resultVerts holds x, y, z and a raw vertex index, while each entry in
 * sourceVerts holds x, y, z and the bordering region, with -1 for none.
 */
using System.Collections.Generic;

namespace Base.Nav {
	/// <summary>
	/// Subdivides edges belonging to the bake area's boundary contour where a side exceeds the
	/// config's maximum edge length.
	/// </summary>
	public class NullRegionMaxEdge : IContourProcessor {
		public void Apply(BakeArea area, BakeConfig config, List<int> sourceVerts, List<int> resultVerts) {
			if (config.MaxEdgeLength <= 0) {
				return;
			}

			// Converts the length limit to cells; it is compared squared against the grid distance
			// between the ends.
			int maxLengthInCells = NavUtils.RoundToInt(config.MaxEdgeLength / area.CellSize);
			int maxLengthSqr = maxLengthInCells * maxLengthInCells;

			int numJaggies = sourceVerts.Count / 4;
			int numVerts = resultVerts.Count / 4;

			// idx0 advances only when nothing is inserted, so a split edge is tested again; each
			// split halves the raw span, and edges with no raw vertex between their ends stop
			// splitting.
			for (int idx0 = 0 ; idx0 < numVerts ; ) {
				int idx1 = (idx0 + 1) % numVerts;

				int x0 = resultVerts[idx0 * 4 + 0];
				int z0 = resultVerts[idx0 * 4 + 2];
				int idx0SourceIdx = resultVerts[idx0 * 4 + 3];

				int x1 = resultVerts[idx1 * 4 + 0];
				int z1 = resultVerts[idx1 * 4 + 2];
				int idx1SourceIdx = resultVerts[idx1 * 4 + 3];

				int newSourceIdx = -1;

				int nullRegSrcIdx2 = (idx0SourceIdx + 1) % numJaggies;
				if (sourceVerts[nullRegSrcIdx2 * 4 + 3] == -1) {
					int dx = x1 - x0;
					int dz = z1 - z0;

					if (dx * dx + dz * dz > maxLengthSqr) {
						// Raw distance with wrap-around: ends at raw 10 and raw 2 of 20 give diff
						// 12, and a new vertex at raw (10 + 6) % 20 = 16.
						int diff = idx1SourceIdx < idx0SourceIdx ?
							idx1SourceIdx + (numJaggies - idx0SourceIdx) :
							idx1SourceIdx - idx0SourceIdx;

						// With no raw vertex between the two ends the edge is kept whole.
						if (diff > 1) {
							newSourceIdx = (idx0SourceIdx + (diff / 2)) % numJaggies;
						}
					}
				}

				if (newSourceIdx != -1) {
					resultVerts.Insert((idx0 + 1) * 4 + 0, sourceVerts[newSourceIdx * 4 + 0]);
					resultVerts.Insert((idx0 + 1) * 4 + 1, sourceVerts[newSourceIdx * 4 + 1]);
					resultVerts.Insert((idx0 + 1) * 4 + 2, sourceVerts[newSourceIdx * 4 + 2]);
					resultVerts.Insert((idx0 + 1) * 4 + 3, newSourceIdx);

					numVerts = resultVerts.Count / 4;
				} else {
					idx0++;
				}
			}
		}
	}
}
