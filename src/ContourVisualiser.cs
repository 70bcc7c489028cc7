/*
 * Draws baked contours as gizmo outlines with a sphere on each vertex. Load keeps the contour set
 * and area, and drawing happens only when Draw or forceDraw is set and both are present. offset
 * and count pick a window of contours, drawRawVerts switches between raw and simplified vertices,
 * and each contour gets its own colour.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Base.Nav {
    public class ContourVisualiser : MonoBehaviour, IBakeVisualiser {
        [SerializeField] private bool forceDraw;
        [SerializeField] private float radius = 0.1f;
        [SerializeField] private int count;
        [SerializeField] private int offset;
        [SerializeField] private bool drawRawVerts;

        [SerializeField] private Color[] colors;

        private BakeArea area;
        private ContourSet contours;

        public bool Draw { get; set; }

        private void OnValidate() {
            if (contours == null) {
                return;
            }

            // Both are clamped to the contour count; the draw loop also stops at the last contour,
            // so with 10 contours, offset 8 and count 5 it draws contours 8 and 9.
            count = Mathf.Clamp(count, 0, contours.Count);
            offset = Mathf.Clamp(offset, 0, contours.Count);
        }

        public void Load(BakeData data, BakeArea area, BakeConfig config) {
            contours = data != null ? data.Contours : null;
            this.area = area;
        }

        private void OnDrawGizmos() {
            if (!Draw && !forceDraw) {
                return;
            }

            if (area == null) {
                return;
            }

            if (contours == null) {
                return;
            }

            InitColours();
            DrawGizmos();
        }

        private void DrawGizmos() {
            for (int i = offset; i < contours.Count && i < count + offset; i++) {
                Contour contour = contours[i];

                //Start from the last vertex to close the outline
                int ax, ay, az;

                GetVert(contour, GetVertCount(contour) - 1, out ax, out ay, out az);

                Gizmos.color = colors[i];
                for (int ij = 0; ij < GetVertCount(contour); ij++) {
                    int bx, by, bz;

                    GetVert(contour, ij, out bx, out by, out bz);

                    // Cell coordinates become world space: x and z scale by CellSize and y by
                    // CellHeight, so cell (2, 5, 3) with sizes 0.5 and 0.2 sits at (1, 1, 1.5)
                    // from Origin.
                    var bOffset = new Vector3(bx, 0f, bz) * area.CellSize + Vector3.up * (by * area.CellHeight);
                    var aOffset = new Vector3(ax, 0f, az) * area.CellSize + Vector3.up * (ay * area.CellHeight);
                    var bWorld = area.Origin + bOffset;
                    var aWorld = area.Origin + aOffset;

                    Gizmos.DrawLine(bWorld, aWorld);
                    Gizmos.DrawSphere(bWorld, radius);
                    ax = bx; ay = by; az = bz;
                }
            }
        }

        private int GetVertCount(Contour contour) {
            return drawRawVerts ? contour.RawVertsCount : contour.vertCount;
        }

        private void GetVert(Contour contour, int idx, out int px, out int py, out int pz) {
            if (drawRawVerts) {
                contour.GetRawVert(idx, out px, out py, out pz);
                return;
            }
            contour.GetVert(idx, out px, out py, out pz);
        }

        private void InitColours() {
            // Colours are kept while their count matches, so outlines keep their colour between
            // redraws; a changed contour count re-rolls all of them.
            if (colors != null && colors.Length == contours.Count) {
                return;
            }

            Array.Resize(ref colors, contours.Count);
            for (int i = 0; i < contours.Count; i++) {
                // Saturation and value stay between 0.7 and 1 so outlines are neither washed out
                // nor dark.
                colors[i] = UnityEngine.Random.ColorHSV(0f, 1f, 0.7f, 1f, 0.7f, 1f);
            }
        }
    }
}
