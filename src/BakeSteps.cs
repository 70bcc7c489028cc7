/*
 * Holds an ordered copy of the bake steps and, while being enumerated, records which step is
 * current so progress can be read through CurrentStep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Base.Nav
{
    public class BakeSteps : IEnumerable<IBakeStep>
    {
        private readonly List<IBakeStep> steps;

        private int currentStep;

        public IEnumerable<StepInfo> StepInfos => steps.Select(s => s.Info);

        public int StepCount => steps.Count;

        /// <summary>
        /// This is one-based: it reads 1 before and during the first step, and StepCount + 1 once
        /// enumeration finishes.
        /// </summary>
        public int CurrentStep => currentStep + 1;

        /// <summary>
        /// Resets each step but leaves the counter as it is.
        /// </summary>
        public void Reset()
        {
            foreach (var step in this.steps)
            {
                step.Reset();
            }
        }

        public BakeSteps(IEnumerable<IBakeStep> steps)
        {
            this.steps = new(steps);
        }

        public BakeSteps(params IBakeStep[] steps) : this((IEnumerable<IBakeStep>)steps)
        {
        }

        public IEnumerator<IBakeStep> GetEnumerator()
        {
            // Every new enumeration restarts the shared counter, so two enumerations running at
            // once overwrite each other's progress.
            currentStep = 0;

            while (currentStep < steps.Count)
            {
                var step = steps[currentStep];
                yield return step;
                currentStep++;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
