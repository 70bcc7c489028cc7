/*
 * Samples the scene's terrain at each grid column and adds one walkable solid span per column,
 * running from -1 up to the sampled height in cells.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.Nav
{
    public class VoxelizeTerrain : BakeStep
    {
        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            var terrain = Object.FindObjectOfType<Terrain>();

            if (!terrain)
            {
                // With no terrain, the step yields no status at all.
                yield break;
            }

            var terrainPosY = terrain.transform.position.y;

            for (int depthIdx = 0; depthIdx < area.DepthCount; depthIdx++)
            {
                for (int widthIdx = 0; widthIdx < area.WidthCount; widthIdx++)
                {
                    // The factors run from 0 to 1 across the grid, so the first and last columns
                    // sample the area's edges.
                    var depthFactor = Mathf.InverseLerp(0, area.DepthCount - 1, depthIdx);
                    var widthFactor = Mathf.InverseLerp(0, area.WidthCount - 1, widthIdx);

                    var worldPos = area.Size;
                    worldPos.x *= widthFactor;
                    worldPos.z *= depthFactor;
                    worldPos.y = 0;
                    worldPos += area.Origin;

                    var rawSample = terrain.SampleHeight(worldPos);
                    // SampleHeight is relative to the terrain's own position, which is why the
                    // terrain's y is added.
                    var sample = rawSample + terrainPosY;
                    var heightFactorOfSample = Mathf.InverseLerp(area.Origin.y, area.Origin.y + area.Size.y, sample);
                    // InverseLerp clamps to the area's height range. With origin y 0, size y 10
                    // and 20 height cells, a sample of 3 gives 6.
                    var height = Mathf.RoundToInt(heightFactorOfSample * area.HeightCount);
                    var span = new HeightSpanSolid(-1, height, SpanFlags.Walkable);
                    data.HeightFieldSolid.Add(widthIdx, depthIdx, span);
                }
            }

            yield return new BakeProcessStatus(data, this, 0);
        }
    }
}
