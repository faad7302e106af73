// Stand-in for Unity's `Unity` namespace, which scripts name in a using directive and nothing more.
namespace Unity
{
    internal static class UnityNamespace
    {
    }
}
