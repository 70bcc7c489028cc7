// Plain stand-in for the Unity engine, not the engine: src/ imports these two namespaces but calls
// none of their members, so each holds only the type it names.
namespace UnityEngine.Rendering
{
    public enum MeshUpdateFlags { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
