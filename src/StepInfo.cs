/*
 * Describes a bake step by a name, a status code from Step, an expand toggle and a fixed array of
 * child infos.
 */
using System.Collections.Generic;
using System.Linq;

namespace Base.Nav
{
    /// <summary>
    /// Values of StepInfo.Status; 0 means the step has not run.
    /// </summary>
    public static class Step
    {
        public const int Running = 1;
        public const int Ok = 2;
        public const int Error = 3;
    }

    public class StepInfo
    {
        public readonly string Name;
        public bool ExpandInfo;
        public int Status;
        /// <summary>
        /// The children are copied to an array at construction, so later changes to the source
        /// sequence are not seen.
        /// </summary>
        private readonly StepInfo[] children;
        public IEnumerable<StepInfo> Children => children;
        public int ChildrenCount => children.Length;

        public StepInfo(string name, IEnumerable<StepInfo> children)
        {
            Name = name;
            this.children = children.ToArray();
        }

        public StepInfo(string name)
        {
            Name = name;
            children = System.Array.Empty<StepInfo>();
        }

        public override string ToString()
        {
            // Falls back to the default type name when Name is null or empty.
            if (!string.IsNullOrEmpty(Name))
            {
                return $"{Name}, children: {ChildrenCount}";
            }

            return base.ToString();
        }

        /// <summary>
        /// Sets this step and all its descendants back to 0, the not-run status.
        /// </summary>
        internal void Reset()
        {
            Status = 0;
            foreach (var child in children)
            {
                child.Reset();
            }
        }
    }
}
