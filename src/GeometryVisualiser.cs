/*
 * Draws the scene triangles as gizmos, coloured along a gradient by index, with any triangle whose
 * normal does not point up enough shown in the faint discarded colour. Load takes the geometry and
 * the normal threshold from the bake, falling back to 0 when there is no config.
 */
using UnityEngine;

namespace Base.Nav {
    public class GeometryVisualiser : MonoBehaviour, IBakeVisualiser {
        [SerializeField] private bool forceDraw = false;
        [SerializeField] private SceneGeometry geometry;

        [Range(-1f, 1f)] public float MinNormalY;
        [SerializeField, ColorUsage(true)] Color bounds = new(0.3f, 0.7f, 0.1f);
        [SerializeField] Color discarded = new(1f, 1f, 1f, 0.05f);
        [SerializeField] Gradient triangle = VisualisationHelper.GradientFull;
        [SerializeField] bool showTriangles = true;
        [SerializeField] bool showBounds = true;

        public void Load(BakeData data, BakeArea a, BakeConfig config) {
            geometry = data ? data.Geometry : null;
            MinNormalY = config ? config.MinNormalY : 0;
        }

        private void OnDrawGizmos() {
            if (!Draw && !forceDraw) {
                return;
            }

            if (!geometry) {
                return;
            }

            for (int i = 0; i < geometry.Count; i++) {
                // InverseLerp gives i / Count, so with four triangles the gradient is sampled at
                // 0, 0.25, 0.5 and 0.75.
                Gizmos.color = triangle.Evaluate(Mathf.InverseLerp(0f, geometry.Count, i));
                geometry.GetTriangle(i, out Vector3 vcA, out Vector3 vcB, out Vector3 vcC);
                Vector3 edgeAB = vcB - vcA;
                Vector3 edgeAC = vcC - vcA;

                Vector3 normal = Vector3.Cross(edgeAB, edgeAC).normalized;
                // The normal's y is the cosine of its tilt from up, so 0.5 keeps faces tilted
                // under 60 degrees; the sign follows the winding from A to B to C.
                bool isUpFace = normal.y > MinNormalY;

                if (!isUpFace) {
                    Gizmos.color = discarded;
                }

                if (showBounds) {
                    Bounds b = geometry.GetBounds(i);
                    Gizmos.DrawWireCube(b.center, b.size);
                }

                if (showTriangles) {
                    Gizmos.DrawLine(vcA, vcB);
                    Gizmos.DrawLine(vcB, vcC);
                    Gizmos.DrawLine(vcC, vcA);
                }
            }
        }

        public bool Draw { get; set; }
    }
}
