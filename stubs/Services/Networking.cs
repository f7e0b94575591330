// Stand-in for Unity's UnityEngine.Networking namespace (not Unity's code): QuestController imports it but calls nothing in it.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
