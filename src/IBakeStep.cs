/*
 * Contract for one bake stage: Build yields status values, plus timing, info and reset.
 */
using System;
using System.Collections.Generic;

namespace Base.Nav
{
    public interface IBakeStep
    {
        IEnumerable<BakeProcessStatus> Build(BakeArea area, BakeConfig config, BakeData data);
        TimeSpan ExecutionTime { get; }
        StepInfo Info { get; }
        void Reset();
    }
}
