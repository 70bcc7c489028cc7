/*
 * Draws the open height field as gizmos, showing how far each span is from the border. Each open
 * span in a window of columns around the chosen (w, d) cell becomes a thin box at its floor,
 * coloured by its border distance. Load stores the data and area. OnDrawGizmos draws only when
 * Draw or forceDraw is set and the open height field exists. DrawCellBase walks the window and
 * calls DrawColumn, which follows each column's linked spans and hands each one to DrawSpan.
 */
using UnityEngine;

namespace Base.Nav
{
    public class HeightFieldOpenVisualiser : MonoBehaviour, IBakeVisualiser
    {
        [SerializeField] private bool forceDraw;
        [SerializeField] [Min(0)] private int neighbours = 100;
        [SerializeField] private Color borderColor = new Color(0.2f, 0.2f, 0.7f, 1);
        [SerializeField] private Color nullRegion = new Color(0, 0, 0, 0.4f);
        [SerializeField] private Gradient color = VisualisationHelper.GradientRYG;
        [SerializeField] [Range(0f, 1f)] private float expandHeight = 0.05f;
        [SerializeField] [Min(0)] private int w;
        [SerializeField] [Min(0)] private int d;
        
        private BakeArea area;
        private BakeData data;

        public bool Draw { get; set; }
        
        public void Load(BakeData data, BakeArea area, BakeConfig config)
        {
            this.data = data;
            this.area = area;
        }
        
        private void OnDrawGizmos()
        {
            if (!Draw && !forceDraw) return;
            
            if (!area) return;
            if (!data) return;
            if (data.HeightFieldOpen == null) return;
            
            DrawGizmos();
        }
        
        private void DrawGizmos()
        {
            DrawCellBase(data.HeightFieldOpen);
        }
        
        private void DrawSpan(BakeArea area, int w, int d, HeightSpanOpen span, Color c)
        {
            int floor = span.Floor;
            int ceiling = span.Ceiling;
            float height = (ceiling - floor) * area.CellHeight;
            // The box's bottom sits on the span floor and its thickness is expandHeight of the
            // span height; with floor 10, ceiling 30, CellHeight 0.1 and expandHeight 0.05, the
            // box is 0.1 tall and centred 1.05 up, so it spans 1.0 to 1.1.
            float verticalOffset = area.CellHeight * (floor + expandHeight * (ceiling - floor) / 2f);

            Vector3 cellSize = new Vector3(area.CellSize, 0f, area.CellSize);
            Vector3 size = new Vector3(area.CellSize * 0.95f, height * expandHeight, area.CellSize * 0.95f);
            Vector3 center = area.Origin + cellSize / 2 + Vector3.up * verticalOffset + new Vector3(w * cellSize.x, 0, d * cellSize.z);
            
            Gizmos.color = c;
            Gizmos.DrawCube(center, size);
        }
        
        private void DrawCellBase(HeightFieldOpen parent)
        {
            // The window runs from neighbours before to neighbours after (w, d), inclusive; low
            // ends are clamped at 0 and high ends stop at the grid's counts.
            int minDepth = Mathf.Max(d - neighbours, 0);
            int maxDepth = d + neighbours;
            
            int minWidth = Mathf.Max(w - neighbours, 0);
            int maxWidth = w + neighbours;
            
            for (int d = minDepth; d <= maxDepth; d++)
            {
                if (d >= parent.Spans.DepthCount) break;
                for (int w = minWidth; w <= maxWidth; w++)
                {
                    if (w >= parent.Spans.WidthCount) break;
                    DrawColumn(parent, w, d);
                }
            }
        }

        private void DrawColumn(HeightFieldOpen parent, int w, int d)
        {
            HeightSpanOpen span = parent.Spans[w, d];

            while (span)
            {
                // Spans at or inside the border get borderColor; others map their distance onto
                // the gradient, and InverseLerp clamps to 0..1, so BorderMinDistance gives the red
                // end and BorderMaxDistance the green end of the default gradient.
                Color c = span.DistanceToBorder <= 0 ? borderColor :
                    color.Evaluate(Mathf.InverseLerp(parent.BorderMinDistance, parent.BorderMaxDistance, span.DistanceToBorder));
                
                DrawSpan(area, w, d, span, c);
                span = span.Next;
            }
        }
    }
}
