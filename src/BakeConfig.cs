/*
 * Holds the tunable parameters for a navigation bake as inspector-serialized fields and exposes
 * each through a read-only property. It also collects the BakeArea components on this object and
 * its children. The parameters cover agent clearance, slope and step, open-heightfield span flags,
 * region border and filtering sizes, contour edge and deviation limits, the polygon vertex limit
 * and graph sampling. Areas is rebuilt on every read, so it reflects hierarchy changes, including
 * inactive children.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Base.Nav
{
    public class BakeConfig : MonoBehaviour
    {
        // Parameters
        [Tooltip("Agent height"), Min(0f)]
        [SerializeField] float minTraversableHeight;

        [Tooltip("Walkable slope (cross product)"), Range(0f, 1f)]
        [SerializeField] float minNormalY = 0.5f;

        [Tooltip("Agent jump height"), Space(5f)]
        [SerializeField] float maxTraversableStep = 0.5f;

        // Creation
        [Header("Heightfield open spans")]
        [SerializeField] SpanFlags openFieldFlags = SpanFlags.Walkable;

        [Space(5f), Header("Region creation")]
        [Tooltip("Region border padding")]
        [SerializeField] int traversableAreaBorderSize;
        
        [Space(5f), Header("Region filters - discard small regions")]
        [Tooltip("Unconnected region smaller than this value will be discarded and unwalkable")]
        [SerializeField, Min(0)] int minUnconnectedRegionSize;

        [Tooltip("Region filters - invert cleaning lookup process")]
        [SerializeField] bool useOnlyNullSpans;
                
        [Tooltip("Maximum region size to merge"), Min(0)]
        [SerializeField] int mergeRegionSize = 0;

        [Space(5f)]
        [Tooltip(""), Min(0)]
        public int smoothingThreshold = 1;

        [Tooltip("Maximum length allowed for line segments that are part of a null region edge")]
        [SerializeField] int maxEdgeLength;

        // PolyMesh
        [Space(5f)]
        [Header("Poly Mesh")]
        [Tooltip("The maximum vertices per polygon, builder will not create polygons with more than this number of vertices"), Min(3)]
        [SerializeField] int maxVertPerPoly = 3;

        [Tooltip("Maximum distance the edge of the contour may deviate from source geometry")]
        [SerializeField] float deviationThreshold = 0.1f;

        [Header("Nav graph")]
        [Tooltip("Final sampling resolution. Higher values will result in final graph closely following open field and with higher node count")]
        [SerializeField] int contourSampleDistance;

        [Tooltip("Maximum distance the graph may deviate from heightfield data")]
        [SerializeField] int contourMaxDeviation;

        // Debug
        [Header("Debug")]
        [Tooltip("Continue bake with discarded regions")]
        [SerializeField] bool ignoreWarnings;

        /// <summary>
        /// Hidden from the inspector and filled only by RefreshAreas, which Areas calls on every
        /// read.
        /// </summary>
        [HideInInspector][SerializeField] List<BakeArea> areasInternal;
        
        void RefreshAreas()
        {
            // The list is created if null and then cleared, so results from earlier calls never
            // remain.
            if (areasInternal == null) areasInternal = new List<BakeArea>();
            areasInternal.Clear();

            // Passing true includes components on inactive children, and the component's own
            // GameObject is searched as well.
            GetComponentsInChildren(true, areasInternal);
        }

        public float MinTraversableHeight => minTraversableHeight;
        public float MinNormalY => minNormalY;
        public float MaxTraversableStep => maxTraversableStep;
        public SpanFlags OpenFieldFlags => openFieldFlags;
        public int TraversableAreaBorderSize => traversableAreaBorderSize;
        public int MinUnconnectedRegionSize => minUnconnectedRegionSize;
        public int MergeRegionSize => mergeRegionSize;
        public int SmoothingThreshold => smoothingThreshold;
        public int MaxVertPerPoly => maxVertPerPoly;
        /// <summary>
        /// The returned IList is the internal list itself, so a caller holding it will see it
        /// cleared and refilled on the next read.
        /// </summary>
        public IList Areas
        {
            get
            {
                RefreshAreas();
                return areasInternal;
            }
        }
        public int MaxEdgeLength => maxEdgeLength;
        public float DeviationThreshold => deviationThreshold;
        public bool IgnoreWarnings => ignoreWarnings;
        public bool UseOnlyNullSpans => useOnlyNullSpans;
        public int ContourSampleDistance => contourSampleDistance;
        public int ContourMaxDeviation => contourMaxDeviation;
    }
}
