/*
 * Draws the baked polygon mesh as gizmos. It shows either every vertex as a sphere, or the
 * outlines and corners of polygons in an index window starting at offset, and optionally the
 * vertices of failed triangulations near offset. Colours come from a random table sized per vertex
 * or per region. The table is rebuilt only when its length no longer matches, so colours stay
 * stable between redraws. OnValidate clamps offset and range to the polygon count once the mesh
 * exists.
 */
using System.Linq;
using UnityEngine;

namespace Base.Nav
{
    public class PolyFieldVisualiser : MonoBehaviour, IBakeVisualiser
    {
        [SerializeField] private bool forceDraw;
        [SerializeField] private float vertRadius = 0.1f;
        [SerializeField] private int offset;
        [SerializeField] private int range;
        [SerializeField] private bool vertsOnly;

        [SerializeField] private Color failedColour = Color.red;
        [SerializeField] [Range(0f, 1f)] private float failedBlend = 0.9f;

        private BakeArea area;
        private BakeData data;
        
        [SerializeField] private Color[] colours;

        [SerializeField] private bool showFailed;

        private void OnValidate()
        {
            if (!data || data.PolyField == null || data.PolyField.polyRegions == null) return;
            
            int len = data.PolyField.polyRegions.Length;
            offset = Mathf.Clamp(offset, 0, len);
            range = Mathf.Clamp(range, 0, len);
        }

        public bool Draw { get; set; }
        public void Load(BakeData data, BakeArea area, BakeConfig config)
        {
            this.area = area;
            this.data = data;
        }

        private void OnDrawGizmos()
        {
            if (!Draw && !forceDraw) return;
            
            if (!data) return;
            if (data.PolyField == null) return;
            
            InitColours();

            if (vertsOnly) DrawVerts();
            else DrawPolygons();

            if (showFailed)
            {
                DrawFailed();
            }
        }

        private void DrawFailed()
        {
            int len = data.PolyField.polyRegions.Length;
            // This window is centred on offset: offset 10 with range 4 covers polygons 6 to 13,
            // while DrawPolygons covers 10 to 13.
            int start = Mathf.Max(0, offset - range);
            int end = Mathf.Min(len, offset + range);
            for (int i = start; i < end; i++)
            {
                Vector3Int[] polygonTris;
                if (data.FailedTriangulations.TryGetValue(i, out polygonTris))
                {
                    Gizmos.color =  Color.Lerp(colours[i], failedColour, failedBlend);

                    foreach (var tri in polygonTris)
                    {
                        // Each stored entry is treated as a vertex in grid units and scaled to
                        // world space like the mesh vertices.
                        Vector3 vert = new Vector3(tri.x * area.CellSize, tri.y * area.CellHeight, tri.z * area.CellSize);
                        Gizmos.DrawSphere(area.Origin + vert, vertRadius);
                    }
                }
            }
        }

        private void DrawVerts()
        {
            PolyMeshField polyField = data.PolyField;
            for (int i = 0; i < polyField.verts.Length / 3; i++)
            {
                // verts is a flat array of x, y, z grid coordinates, three ints per vertex.
                int x = polyField.verts[3 * i];
                int y = polyField.verts[3 * i + 1];
                int z = polyField.verts[3 * i + 2];

                float wSize = area.CellSize;
                float hSize = area.CellHeight;

                // Height uses CellHeight and the horizontal axes use CellSize; vertex (3, 5, 2)
                // with CellSize 0.5 and CellHeight 0.2 lands at (1.5, 1.0, 1.0) from the origin.
                float wPos = x * wSize;
                float hPos = y * hSize;
                float dPos = z * wSize;

                Gizmos.color = colours[i];
                Gizmos.DrawSphere(area.Origin + new Vector3(wPos, hPos, dPos), vertRadius);
            }
        }

        private void DrawPolygons()
        {
            PolyMeshField polyField = data.PolyField;
            for (int i = offset; i < polyField.polyRegions.Length && i < offset + range; i++)
            {
                DrawGizmo(i);
            }
        }

        private void DrawGizmo(int polyID)
        {
            PolyMeshField polyField = data.PolyField;
            int n = polyField.MaxVertsPerPoly;
            int region = polyField.polyRegions[polyID];
            Gizmos.color = colours[region];
            
            // polys holds 2 * n ints per polygon, and the first three of the block are read as
            // vertex indices into verts.
            int pStart = 2 * n * polyID;
            // With three vertices per polygon, the triangle is drawn as three edges plus a sphere
            // at each corner.
            if (n == 3)
            {
                int i0 = polyField.polys[pStart];
                int i1 = polyField.polys[pStart + 1];
                int i2 = polyField.polys[pStart + 2];

                Vector3 v0 = GetPolyVert(polyField.verts, i0);
                Vector3 v1 = GetPolyVert(polyField.verts, i1);
                Vector3 v2 = GetPolyVert(polyField.verts, i2);

                v0.x *= area.CellSize; v0.y *= area.CellHeight; v0.z *= area.CellSize;
                v1.x *= area.CellSize; v1.y *= area.CellHeight; v1.z *= area.CellSize;
                v2.x *= area.CellSize; v2.y *= area.CellHeight; v2.z *= area.CellSize;

                v0 += area.Origin;
                v1 += area.Origin;
                v2 += area.Origin;

                Gizmos.DrawLine(v0, v1);
                Gizmos.DrawLine(v1, v2);
                Gizmos.DrawLine(v2, v0);
                
                
                Gizmos.DrawSphere(v0, vertRadius);
                Gizmos.DrawSphere(v1, vertRadius);
                Gizmos.DrawSphere(v2, vertRadius);
            }
        }

        private void InitColours()
        {
            PolyMeshField pMesh = data.PolyField;
            // Vertex mode needs one colour per vertex; polygon mode needs one per region of the
            // open height field, since DrawGizmo indexes by region ID.
            int len = vertsOnly ? pMesh.verts.Length / 3 : data.HeightFieldOpen.RegionCount;
            if (colours == null || colours.Length != len)
            {
                // Resize keeps existing entries, but every entry is then recoloured, so a size
                // change reshuffles all colours.
                System.Array.Resize(ref colours, len);
                for (int i = 0; i < colours.Length; i++)
                {
                    // Hue is fully random while saturation and value stay between 0.7 and 1,
                    // keeping colours bright.
                    colours[i] = Random.ColorHSV(0, 1, 0.7f, 1, 0.7f, 1);
                }
            }
        }

        private Vector3 GetPolyVert(int[] vertices, int vertIndex)
        {
            Vector3 v = new Vector3();
            v.x = vertices[3 * vertIndex];
            v.y = vertices[3 * vertIndex + 1];
            v.z = vertices[3 * vertIndex + 2];
            return v;
        }
    }
}
