/*
 * Runs the bake steps over one area in order, joining the statuses each step's Build yields into
 * one lazily evaluated sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Base.Nav
{
    public class BakeProcessRunner
    {
        public IEnumerable<BakeProcessStatus> ProcessArea(BakeSteps bakeSteps, BakeArea area, BakeConfig config,
            BakeData data)
        {
            return bakeSteps.SelectMany(step => step.Build(area, config, data));
        }
    }
}
