/*
 * Runs in edit mode too, so moving the three marker transforms re-clips the triangle every frame.
 * Update copies their positions into a triangle, zeroes the buffers, then calls
 * VoxelizeTriangles.ClipPoly twice; the first result and its vertex count feed the second call,
 * and both counts land in the serialized array for the inspector. OnDrawGizmos draws the cell, the
 * source triangle and each buffer raised a bit above the last.
 */
using UnityEngine;

namespace Base.Nav {
    [ExecuteAlways]
    public class ClipPolyTest : MonoBehaviour {
        [SerializeField] private Transform t0, t1, t2;
        [SerializeField] private float cellSize;
        [SerializeField] private float rowWorldZ;
        [SerializeField] private float rowWorldX;

        [SerializeField] private int[] intermediateVertCount;
        [SerializeField] private Vector3[] inTriangle, outTriangle, inrow;

        private Vector3[] triangle;

        private void Awake() {
        }

        private void Update() {
            if (InvalidSetup()) {
                return;
            }
            UpdateVerts();
            ResetValues();

            // The count returned here is the only thing telling the next call how many entries of
            // outTriangle hold vertices.
            intermediateVertCount[0] = VoxelizeTriangles.ClipPoly(inTriangle, 3, outTriangle, 0, 1, -rowWorldZ);
            intermediateVertCount[1] = VoxelizeTriangles.ClipPoly(outTriangle, intermediateVertCount[0], inrow, 0, -1, rowWorldZ + cellSize);
        }


        private void UpdateVerts() {
            System.Array.Resize(ref intermediateVertCount, 2);
            // Resize also creates the array when it is null, which the non-serialized triangle is
            // until first use.
            System.Array.Resize(ref triangle, 3);
            triangle[0] = t0.position;
            triangle[1] = t1.position;
            triangle[2] = t2.position;
        }

        private void ResetValues() {
            System.Array.Resize(ref inTriangle, 7);
            System.Array.Resize(ref inrow, 7);
            System.Array.Resize(ref outTriangle, 7);
            for (int i = 0; i < inrow.Length; i++) {
                inTriangle[i] = default;
                inrow[i] = default;
                outTriangle[i] = default;
            }
            // Only the first three slots get the triangle; the rest stay zero, which DrawArray
            // treats as unset.
            System.Array.Copy(triangle, inTriangle, 3);
        }

        private void OnDrawGizmos() {
            if (InvalidSetup()) {
                return;
            }
            Gizmos.color = Color.yellow;
            // The centre is the row corner plus half a cell on each axis; with cellSize 1 and the
            // row at (2, 3) it is (2.5, 0.5, 3.5).
            Gizmos.DrawWireCube((new Vector3(rowWorldX, 0f, rowWorldZ) + (Vector3.one * cellSize) / 2f), Vector3.one * cellSize);

            UpdateVerts();

            Gizmos.color = Color.green;
            //start triangle
            for (int i = 0, j = triangle.Length - 1; i < triangle.Length; j = i++) {
                Gizmos.DrawLine(triangle[i], triangle[j]);
            }

            DrawArray(inTriangle, new Color(0.2f, 0.4f, 1f, 0.3f), 0.4f);
            DrawArray(outTriangle, new Color(1, 0.2f, 0.4f, 0.3f), 0.8f);
            DrawArray(inrow, new Color(0.4f, 1f, 0.2f, 0.3f), 1.2f);
        }

        private static void DrawArray(Vector3[] array, Color c, float offset = 0f) {
            Gizmos.color = c;
            // The first edge closes to the last vertex that is set.
            for (int i = 0, j = System.Array.FindLastIndex(array, v => v.sqrMagnitude != 0); i < array.Length; i++) {
                if (array[i].sqrMagnitude != 0) {
                    Gizmos.DrawLine(array[i] + Vector3.up * offset, array[j] + Vector3.up * offset);
                    j = i;
                }
            }
        }

        private bool InvalidSetup() {
            return !t0 || !t1 || !t2;
        }
    }
}
