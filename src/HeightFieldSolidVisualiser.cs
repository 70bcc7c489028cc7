/*
 * Draws the solid height field as gizmos around one selected column (w, d). It shows the area's
 * bounds as a wire box, a flat marker at the selected cell's base, that column's solid spans at
 * full opacity, and nearby columns at neighbourAlpha. Load stores the data and area and clamps w
 * and d to the grid, as OnValidate also does after inspector edits. DrawColumn follows each
 * column's linked spans, and DrawSpan turns a span's min and max into a box.
 */
using UnityEngine;

namespace Base.Nav
{
    public class HeightFieldSolidVisualiser : MonoBehaviour, IBakeVisualiser
    {
        [SerializeField] private bool forceDraw;
        [SerializeField] [Min(0)] private int neighbours = 100;
        [SerializeField] [Range(0f, 1f)] private float neighbourAlpha = 1f;
        [SerializeField] private Color fieldBounds = new Color(0, 1f, 0, 0.3f);
        [SerializeField] private Color cellBase = new Color(0, 0.7f, 0.6f, 0.9f);
        [SerializeField] private Color openCell = new Color(1f, 1f, 0, 0.02f);
        [SerializeField] private Color closedCell = new Color(0.8f, 0.2f, 0.3f, 1);
        [SerializeField] private int w;
        [SerializeField] private int d;
        
        private BakeArea area;
        private BakeData data;

        public bool Draw { get; set; }

        public void Load(BakeData data, BakeArea area, BakeConfig config)
        {
            this.area = area;
            this.data = data;
            
            Validate(area);
        }

        private void OnValidate() => Validate(area);

        private void OnDrawGizmos()
        {
            if (!Draw && !forceDraw) return;
            
            if (area == null) return;
            if (data == null) return;
            if (data.HeightFieldSolid == null) return;

            DrawGizmos(data, area);
        }

        private void DrawGizmos(BakeData data, BakeArea area)
        {
            DrawBounds(area);
            DrawCellBase(area, w, d);
            DrawColumn(data, area, w, d);
            DrawNeighbours(data, area);
        }

        private void DrawNeighbours(BakeData data, BakeArea area)
        {
            // Offsets run from -neighbours up to neighbours - 1 on each axis; the selected column
            // is skipped because DrawGizmos already drew it, and columns off the grid are skipped.
            for (int nD = -neighbours; nD < neighbours; nD++)
            {
                for (int nW = -neighbours; nW < neighbours; nW++)
                {
                    if (nD == 0 && nW == 0) continue;
                    int w = this.w + nW;
                    int d = this.d + nD;
                    
                    if (w < 0 || d < 0) continue;
                    if (w >= data.HeightFieldSolid.WidthCount || d >= data.HeightFieldSolid.DepthCount) continue;

                    DrawColumn(data, area, w, d, neighbourAlpha);
                }
            }
        }

        private void DrawCellBase(BakeArea area, int w, int d)
        {
            Gizmos.color = cellBase;
            
            Vector3 cellSize = new Vector3(area.CellSize, 0f, area.CellSize);
            
            Gizmos.DrawCube(area.Origin + cellSize / 2 + new Vector3(w * area.CellSize, 0f, d * area.CellSize), cellSize * 0.9f);
        }

        private void DrawBounds(BakeArea area)
        {
            Gizmos.color = fieldBounds;
            Gizmos.DrawWireCube(area.Bounds.center, area.Bounds.size);
        }
        
        private void DrawColumn(BakeData data, BakeArea area, int w, int d, float alpha = 1f)
        {
            HeightSpanSolid span = data.HeightFieldSolid[w, d];
            while (span)
            {
                // A Min of -1 is drawn as a one-cell span just below Max.
                int min = span.Min == -1 ? span.Max - 1 : span.Min;
                int max = span.Max;

                DrawSpan(area, w, d, min, max, closedCell, alpha);
                
                span = span.Next;
            }
        }
        
        private void DrawSpan(BakeArea area, int w, int d, int min, int max, Color c, float alpha = 1f)
        {
            int spanHeight = max - min;
            // Empty or inverted ranges draw nothing.
            if (spanHeight <= 0) return;
            
            float height = spanHeight * area.CellHeight;
            // The box is centred halfway between min and max; with min 4, max 10 and CellHeight
            // 0.2 it is 1.2 tall and centred 1.4 above the origin.
            float verticalOffset = area.CellHeight * (min + (max - min) / 2f);

            Vector3 cellSize = new Vector3(area.CellSize, 0f, area.CellSize);
            Vector3 size = new Vector3(area.CellSize * 0.95f, height, area.CellSize * 0.95f);
            Vector3 center = area.Origin + cellSize / 2 + Vector3.up * verticalOffset + new Vector3(w * cellSize.x, 0, d * cellSize.z);

            // Color is a struct, so scaling alpha here leaves the serialized colour unchanged.
            c.a *= alpha;
            Gizmos.color = c;
            Gizmos.DrawCube(center, size);
        }


        private void Validate(BakeArea area)
        {
            if (!area) return;
            
            // Keeps the selection inside the grid so DrawCellBase and DrawColumn index real cells.
            d = Mathf.Clamp(d, 0, area.DepthCount - 1);
            w = Mathf.Clamp(w, 0, area.WidthCount - 1);
        }
    }
}
