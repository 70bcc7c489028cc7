/*
 * Apply reads source vertex data and writes into a result list.
 */
using System.Collections.Generic;
namespace Base.Nav
{
    interface IContourProcessor
    {
        void Apply(BakeArea area, BakeConfig config, List<int> sourceVerts, List<int> resultVerts);
    }
}
