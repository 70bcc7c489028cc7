/*
 * A step whose enumeration ends at once, yielding no status, whereas the other steps shown yield a
 * single status of 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav {
    public class RefineHeightSamples : BakeStep {
        private const int UNDEFINED = -1;
        private const int HULL = -2;

        private const int MAX_VERTS = 256;
        private const int MAX_EDGES = 64;

        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data) {
            yield break;
        }
    } //Refine height samples
}
