// Stand-in for the Unity namespaces that src only imports (UnityEngine.Networking, UnityEngine.Sprites): no members used.
namespace UnityEngine.Networking
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Sprites
{
    internal static class NamespacePlaceholder { }
}
