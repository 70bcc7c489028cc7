/*
 * Defines a box anchored at the transform's position and extended by a serialized size, split into
 * horizontal cells of cellSize and vertical layers of cellHeight. Cell counts are found by
 * rounding each axis up, so a partial cell at the far edge still counts. In the editor it always
 * draws its outline, and when selected it also draws a colored grid of layers.
 */
using UnityEngine;

namespace Base.Nav
{
    public class BakeArea : MonoBehaviour
    {
        [SerializeField] Vector3 size;

        [SerializeField, Min(0.001f)] float cellSize;
        [SerializeField, Min(0.001f)] float cellHeight;
        
        /// <summary>
        /// Counts round up. For example, size.z of 10 with cellSize 3 gives 10/3 = 3.33, which
        /// becomes 4 cells, the last one reaching past the box.
        /// </summary>
        public int DepthCount => Mathf.CeilToInt(Size.z / cellSize);
        public int WidthCount => Mathf.CeilToInt(Size.x / cellSize);
        public int HeightCount => Mathf.CeilToInt(Size.y / cellHeight);
        public float CellSize => cellSize;
        public float CellHeight => cellHeight;

        /// <summary>
        /// The components are the cell counts along x, y and z, so in-range indices are strictly
        /// below them.
        /// </summary>
        public Vector3Int MaxIndex => new Vector3Int(WidthCount, HeightCount, DepthCount);
        public Vector3 Size => size;
        public Vector3 Origin => transform.position;

        public Bounds Bounds
        {
            get
            {
                Bounds result = default;
                // These bounds run from the position to position plus size along world axes and
                // take no account of the transform's rotation or scale.
                result.SetMinMax(Origin, Origin + Size);
                return result;
            }
        }

        private void Start() { }

        public bool Active
        {
            // This reads true only when both the component and its GameObject hierarchy are
            // active, but the setter changes only the component.
            get => enabled && gameObject.activeInHierarchy;
            set => enabled = value;
        }

        private void OnDrawGizmos() => DrawBounds(0.5f);

        private void OnDrawGizmosSelected()
        {
            DrawBounds(0.5f);
            DrawGrid(0.2f);
        }

        void DrawBounds(float alpha)
        {
            // The outline is green while the component is enabled and orange while it is disabled.
            Gizmos.color = enabled
                ? new Color(0.2f, 0.8f, 0.1f, alpha)
                : new Color(0.8f, 0.4f, 0.1f, alpha);
            Gizmos.DrawWireCube(transform.position + Size / 2f, Size);
        }

        void DrawGrid(float alpha)
        {
            // Drawing is skipped if either cell dimension is not positive, since that would give
            // zero or infinite cell counts below.
            if (cellSize <= 0f || cellHeight <= 0f) return;

            float depthCells = Size.z / cellSize;
            float heightCells = Size.y / cellHeight;
            float widthCells = Size.x / cellSize;

            // Unlike Bounds, the grid corners go through TransformPoint, so rotation and scale
            // move min and max, while the lines are still laid along world axes.
            Vector3 min = transform.TransformPoint(default(Vector3));
            Vector3 max = transform.TransformPoint(Size);

            int lines = 0;
            // The loops compare against fractional counts. With heightCells 2.5, y runs 0, 1, 2,
            // and ty becomes 0, 0.4, 0.8, so the partial top layer gets no line.
            for (int y = 0; y <= heightCells; y++)
            {
                float ty = Mathf.InverseLerp(0f, heightCells, y);
                Vector3 level = Vector3.up * Mathf.Lerp(min.y, max.y, ty);
                Vector3 front = level + Vector3.forward * min.z;
                Vector3 back = level + Vector3.forward * max.z;
                Vector3 left = level + Vector3.right * min.x;
                Vector3 right = level + Vector3.right * max.x;

                // Layer color shifts from red at the bottom toward yellow at the top.
                Color color = Color.Lerp(Color.red, Color.yellow, ty);
                color.a = alpha;
                Gizmos.color = color;

                for (int x = 0; x <= widthCells; x++)
                {
                    float tx = Mathf.InverseLerp(0f, widthCells, x);
                    Vector3 offset = Vector3.right * Mathf.Lerp(min.x, max.x, tx);
                    Gizmos.DrawLine(front + offset, back + offset);
                    // Drawing stops once more than 10000 lines have been drawn, counted across
                    // both directions and all layers, which caps the work for large grids.
                    if (++lines > 10000) return;
                }

                for (int z = 0; z <= depthCells; z++)
                {
                    float tz = Mathf.InverseLerp(0f, depthCells, z);
                    Vector3 offset = Vector3.forward * Mathf.Lerp(min.z, max.z, tz);
                    Gizmos.DrawLine(left + offset, right + offset);
                    lines++;
                    if (lines > 10000) return;
                }
            }
        }
    }
}
