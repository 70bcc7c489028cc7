using System.Collections.Generic;

namespace Base.Nav
{
    /// <summary>
    /// A group of open spans grown from one seed span, its core. connections is the ring of
    /// neighbouring region IDs around its border (-1 for unwalkable or off-map space) and
    /// overlappingRegions the regions stacked above or below it.
    /// </summary>
    public class Region
    {
        public int ID;
        public int spanCount;
        public bool remap;

        public HeightSpanOpen core;
        public List<HeightSpanOpen> spans = new List<HeightSpanOpen>();

        public List<int> connections = new List<int>();
        public List<int> overlappingRegions = new List<int>();

        public Region(HeightSpanOpen core, int id)
        {
            this.core = core;
            ID = id;
            spans.Add(core);
        }

        /// <summary>
        /// Gives the region a new ID and empties what is counted again for it; spans stay for
        /// ConsolidateRegions to move.
        /// </summary>
        public void ResetWithID(int id)
        {
            ID = id;
            spanCount = 0;
            connections.Clear();
            overlappingRegions.Clear();
        }
    }
}
