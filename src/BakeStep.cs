/*
 * Provides the framework for bake stages, each of which yields status values lazily through an
 * iterator that the caller drives by enumerating. BakeStep wraps a subclass's Self sequence with a
 * stopwatch and status bookkeeping. BakeStepContainer runs a fixed array of substeps in order and
 * forwards all of their statuses. Nothing executes until enumeration starts, and the final timing
 * and Ok status are recorded only if the sequence is enumerated to its end.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Base.Nav
{
    public readonly struct BakeProcessStatus
    {
        /// <summary>
        /// Zero means success. Any other value marks the step that yields it as Error.
        /// </summary>
        public readonly int result;
        public readonly BakeData data;
        public readonly IBakeStep lastStep;

        public BakeProcessStatus(BakeData data, IBakeStep lastStep, int result = 0)
        {
            this.result = result;
            this.data = data;
            this.lastStep = lastStep;
        }

        public override string ToString()
        {
            return $"{lastStep.GetType().Name} /exit code: {result}";
        }
    }

    public abstract class BakeStep : IBakeStep
    {
        private readonly Stopwatch timer;
        public StepInfo Info { get; protected set; }
        public System.TimeSpan ExecutionTime => timer.Elapsed;

        protected BakeStep()
        {
            timer = new Stopwatch();
            Info = new StepInfo(GetType().Name);
        }

        public virtual void Reset()
        {
            Info.Reset();
            timer.Reset();
        }

        /// <summary>
        /// Because this is an iterator, Running is set and the timer started only on the first
        /// MoveNext, not when Build is called.
        /// </summary>
        public IEnumerable<BakeProcessStatus> Build(BakeArea area, BakeConfig config,
            BakeData data)
        {
            Info.Status = Step.Running;
            timer.Start();

            foreach (var status in Self(area, config, data))
            {
                // A failing status marks the step Error, which stays when enumeration continues.
                if (status.result != 0)
                {
                    Info.Status = Step.Error;
                }

                yield return status;
            }

            // This is reached only if the caller enumerates to the end. Stopping early leaves the
            // timer running and the status at Running or Error.
            timer.Stop();
            if (Info.Status != Step.Error)
            {
                Info.Status = Step.Ok;
            }
        }

        protected abstract IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config,
            BakeData data);
    }

    public abstract class BakeStepContainer : BakeStep
    {
        readonly IBakeStep[] substeps;

        public override void Reset()
        {
            base.Reset();
            foreach (var step in substeps) step.Reset();
        }

        protected BakeStepContainer(IEnumerable<IBakeStep> steps)
        {
            substeps = steps.ToArray();
            // Replaces the Info set by the base constructor with one that also holds the substeps'
            // Info objects.
            Info = new StepInfo(GetType().Name, substeps.Select(s => s.Info));
        }

        protected override IEnumerable<BakeProcessStatus> Self(BakeArea area, BakeConfig config, BakeData data)
        {
            // Substeps run one after another. A non-zero status does not by itself stop later
            // substeps; it is only passed up to the caller.
            for (int i = 0; i < substeps.Length; i++)
            foreach (var status in substeps[i].Build(area, config, data))
                yield return status;
        }
    }
}
