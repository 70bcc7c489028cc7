/*
 * A scriptable asset that carries the intermediate products of a bake, from flattened scene
 * geometry through the solid and open heightfields, regions and contours to the polygon mesh
 * field. Steps pass their results along through it, and those results can be inspected afterward.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Base.Nav
{
    [CreateAssetMenu(fileName = "BakeData", menuName = "BL/Navigation/BakeData")]
    public class BakeData : ScriptableObject
    {
        public SceneGeometry Geometry;
        public SpanFlags[] GeometryFlags;

        public GridCollection<HeightSpanSolid> HeightFieldSolid;
        public HeightFieldOpen HeightFieldOpen;

        public List<Region> Regions;
        public List<int> RegionsToProcess;

        public ContourSet Contours;
        public PolyMeshField PolyField;

        public int DiscardedContours;

        public Dictionary<int, Vector3Int[]> FailedTriangulations;

        public Mesh mesh;

        [ContextMenu("Clear")]
        public void Clear()
        {
            Geometry = null;
            GeometryFlags = null;
            HeightFieldSolid = null;
            HeightFieldOpen = null;

            Regions = null;

            Contours = null;
            PolyField = null;

            DiscardedContours = 0;
        }
    }
}
