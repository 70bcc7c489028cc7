/*
 * Refines a simplified contour. Between each pair of consecutive result vertices, it finds the
 * source vertex between them that lies farthest from their segment, and inserts it when that
 * squared distance exceeds the deviation threshold measured in cells. Each vertex is four ints;
 * the fourth int of a result vertex is its index in sourceVerts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class MatchNullRegionEdges : IContourProcessor
    {
        public void Apply(BakeArea area, BakeConfig config, List<int> sourceVerts, List<int> inoutResultVerts)
        {
            // Example: a threshold of 0.6 with cells of 0.3 gives 2 cells, compared squared as 4.
            float unitsPerCell = config.DeviationThreshold / area.CellSize;
            float deviationSq = unitsPerCell * unitsPerCell;

            int numSourceVerts = sourceVerts.Count / 4;
            int numResultVerts = inoutResultVerts.Count / 4;

            for(int v = 0; v < numResultVerts; )
            {
                int u = (v + 1) % numResultVerts;

                int r1x = inoutResultVerts[v * 4 + 0];
                int r1z = inoutResultVerts[v * 4 + 2];
                int r1i = inoutResultVerts[v * 4 + 3];
                int r2x = inoutResultVerts[u * 4 + 0];
                int r2z = inoutResultVerts[u * 4 + 2];
                int r2i = inoutResultVerts[u * 4 + 3];

                //Iterate through all source null edges
                int i = (r1i + 1) % numSourceVerts;
                float maxDeviation = 0;
                int maxVertIndex = -1;

                // Only runs whose first source vertex after r1 has a fourth value of -1 are
                // searched.
                if(sourceVerts[i * 4 + 3] == -1)
                {
                    while(i != r2i)
                    {
                        float d = NavUtils.PointSegmentDistanceSq(sourceVerts[i * 4], sourceVerts[i * 4 + 2], r1x, r1z, r2x, r2z);
                        if(d > maxDeviation)
                        {
                            maxDeviation = d;
                            maxVertIndex = i;
                        }
                        i = (i + 1) % numSourceVerts;
                    }
                }

                if(maxVertIndex != -1 && maxDeviation > deviationSq)
                {
                    inoutResultVerts.Insert((v + 1) * 4 + 0, sourceVerts[maxVertIndex * 4 + 0]);
                    inoutResultVerts.Insert((v + 1) * 4 + 1, sourceVerts[maxVertIndex * 4 + 1]);
                    inoutResultVerts.Insert((v + 1) * 4 + 2, sourceVerts[maxVertIndex * 4 + 2]);
                    inoutResultVerts.Insert((v + 1) * 4 + 3, maxVertIndex);

                    numResultVerts++;
                }
                else
                {
                    // v advances only when nothing is inserted, so after an insert the shortened
                    // segment from v is tested again.
                    ++v;
                }
            }
        }
    }
}
