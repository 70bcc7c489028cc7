/*
 * Draws open height field spans as thin boxes coloured by region. Only region IDs from offset up
 * to offset + count are drawn, plus spans with region -1 when displayNullRegions is set. Colours
 * live in a dictionary filled lazily with a random colour per region the first time it is drawn,
 * and -1 always maps to nullRegion. The dictionary is created on first draw and emptied by the
 * Reset colours context menu, which gives every region a fresh colour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class RegionsVisualiser : MonoBehaviour, IBakeVisualiser
    {
        [SerializeField] private bool forceDraw;
        [SerializeField] private bool displayNullRegions;
        [SerializeField] private Color nullRegion = new Color(0f, 0f, 0f, 0.4f);
        [SerializeField] [Min(0)] private int offset;
        [SerializeField] [Min(0)] private int count = 100;
        [SerializeField] [Range(0f, 1f)] private float expandHeight = 0.05f;

        private BakeArea area;
        private BakeData data;
        
        private Dictionary<int, Color> regionColours;

        public bool Draw { get; set; }

        private void OnDrawGizmos()
        {
            if (!Draw && !forceDraw) return;
            
            if (!area) return;
            if (!data) return;
            if (data.HeightFieldOpen == null) return;
            if (data.HeightFieldOpen.RegionCount <= 0) return;
            
            DrawGizmos();
        }

        public void Load(BakeData data, BakeArea area, BakeConfig config)
        {
            this.data = data;
            this.area = area;
        }

        private void OnValidate()
        {
            if (data && data.HeightFieldSolid != null && data.HeightFieldOpen != null && data.HeightFieldOpen.RegionCount > 0)
            {
                // Keeps offset on a valid region ID once regions are built. count may run up to 20
                // past the region count.
                offset = NavUtils.Min(offset, data.HeightFieldOpen.RegionCount - 1);
                count = NavUtils.Min(count, data.HeightFieldOpen.RegionCount + 20);
            }

            // Pushes an inspector change of nullRegion into the existing table.
            if (regionColours != null)
            {
                regionColours[-1] = nullRegion;
            }
        }
        
        private void DrawGizmos()
        {
            if (regionColours == null)
            {
                ResetColours();
            }
            
            foreach (HeightSpanOpen span in data.HeightFieldOpen.AllSpans())
            {
                if (!IsRegionInRange(span)) continue;
                DrawSpan(area, span.w, span.d, span, GetColour(span.RegionID));
            }
        }

        [ContextMenu("Reset colours")]
        private void ResetColours()
        {
            if (regionColours == null)
            {
                regionColours = new Dictionary<int, Color>();
            }

            regionColours.Clear();
            // Re-adding -1 after Clear keeps null-region spans on the chosen colour instead of a
            // random one.
            regionColours[-1] = nullRegion;
        }
        
        private Color GetColour(int regionID)
        {
            Color c;
            // An unseen ID gets a random colour stored for reuse, so region 7 keeps the same
            // colour across redraws until a reset.
            if (!regionColours.TryGetValue(regionID, out c))
            {
                c = Random.ColorHSV(0, 1, 0.7f, 1, 0.7f, 1);
                regionColours[regionID] = c;
            }

            return c;
        }

        private bool IsRegionInRange(HeightSpanOpen span)
        {
            // With offset 5 and count 3, regions 5, 6 and 7 pass; -1 passes only when
            // displayNullRegions is set.
            return (span.RegionID >= offset && span.RegionID < (offset + count)) || (displayNullRegions && span.RegionID == -1);
        }

        private void DrawSpan(BakeArea area, int w, int d, HeightSpanOpen span, Color c)
        {
            int floor = span.Floor;
            int ceiling = span.Ceiling;
            float height = (ceiling - floor) * area.CellHeight;
            // The slab's bottom sits at the span floor and its thickness is expandHeight of the
            // span height, so stacked spans stay visually apart.
            float verticalOffset = area.CellHeight * (floor + expandHeight * (ceiling - floor) / 2f);

            Vector3 cellSize = new Vector3(area.CellSize, 0f, area.CellSize);
            Vector3 size = new Vector3(area.CellSize * 0.95f, height * expandHeight, area.CellSize * 0.95f);
            Vector3 center = area.Origin + cellSize / 2 + Vector3.up * verticalOffset + new Vector3(w * cellSize.x, 0, d * cellSize.z);
            
            Gizmos.color = c;
            Gizmos.DrawCube(center, size);
        }
    }
}
