/*
 * Turns the polygon mesh field into the Unity mesh that NavGraphInit prepared: vertices go from
 * cell coordinates to world space, and each polygon becomes a triangle fan.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav {
    public class TranslatePolygons : BakeStep {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            PolyMeshField field = data.PolyField;

            //Converting verts
            Vector3[] worldSpaceVerts = new Vector3[field.VertCount];

            List<int> indices = new(field.PolyCount);

            for (int i = 0; i < field.VertCount; i++) {
                int x = field.verts[3 * i + 0];
                int y = field.verts[3 * i + 1];
                int z = field.verts[3 * i + 2];

                // Cell (4, 2, 6) with CellSize 0.5 and CellHeight 0.25 lands at Origin + (2, 0.5,
                // 3).
                Vector3 vert = area.Origin + new Vector3(
                    x * area.CellSize,
                    y * area.CellHeight,
                    z * area.CellSize
                );

                worldSpaceVerts[i] = vert;
            }

            //Converting polys
            //Each polygon becomes a fan of triangles from its first vertex, up to its first -1
            int maxVertsPerPoly = field.MaxVertsPerPoly;

            for (int i = 0; i < field.PolyCount; i++) {
                // Each polygon takes 2 * maxVertsPerPoly entries and only the first half holds
                // vertices, so with 6 per polygon, polygon 3 starts at entry 36.
                int polyStart = 2 * maxVertsPerPoly * i;
                int firstVert = field.polys[polyStart + 0];

                // A pentagon a to e yields (a,b,c), (a,c,d) and (a,d,e); a triangle yields one.
                for (int j = 2; j < maxVertsPerPoly && field.polys[polyStart + j] != PolyMeshField.NULL_INDEX; j++) {
                    indices.Add(firstVert);
                    indices.Add(field.polys[polyStart + j - 1]);
                    indices.Add(field.polys[polyStart + j]);
                }
            }

            data.mesh.SetVertices(worldSpaceVerts);
            data.mesh.SetIndices(indices, MeshTopology.Triangles, 0);

            yield return new(data, this, 0);
        }
    }
}
