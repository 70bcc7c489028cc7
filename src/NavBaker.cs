using System.Collections.Generic;

using UnityEngine;

namespace Base.Nav
{
    /// <summary>
    /// Starts a bake: runs the six stages over each active area of the config in turn, into data,
    /// and hands each result to the visualisers on this object and its children.
    /// </summary>
    public class NavBaker : MonoBehaviour
    {
        [SerializeField] BakeConfig config;
        [SerializeField] BakeData data;
        [SerializeField] SceneGeometry geometry;

        readonly BakeSteps steps = new BakeSteps(
            new HeightFieldSolidBuilder(),
            new HeightFieldOpenBuilder(),
            new RegionBuilder(),
            new ContourBuilder(),
            new PolyMeshBuilder(),
            new NavGraphExporter());

        /// <summary>
        /// Progress of the last bake, a node per stage with its substeps as children.
        /// </summary>
        public IEnumerable<StepInfo> StepInfos => steps.StepInfos;

        /// <summary>
        /// Each area starts from cleared data, so a later area replaces the results of an earlier
        /// one. The first status with a nonzero result stops the whole bake.
        /// </summary>
        [ContextMenu("Bake")]
        public void Bake()
        {
            var runner = new BakeProcessRunner();

            foreach (BakeArea area in config.Areas)
            {
                if (!area.Active) continue;

                steps.Reset();
                data.Clear();
                data.Geometry = geometry;

                foreach (var status in runner.ProcessArea(steps, area, config, data))
                {
                    Debug.Log($"{area.name}: step {steps.CurrentStep}/{steps.StepCount}, {status}");
                    if (status.result != 0)
                    {
                        Debug.LogError($"Bake of {area.name} failed in {status.lastStep.GetType().Name}");
                        return;
                    }
                }

                foreach (var step in steps)
                {
                    Debug.Log($"{step.Info.Name}: status {step.Info.Status}, {step.ExecutionTime.TotalMilliseconds:0.#} ms");
                }

                foreach (var visualiser in GetComponentsInChildren<IBakeVisualiser>())
                {
                    visualiser.Load(data, area, config);
                    visualiser.Draw = true;
                }
            }
        }
    }
}
