// Stand-in for the Unity engine's LayerMask (not Unity's code): a bit mask of layers (the scripts only declare one, so it holds nothing).
namespace UnityEngine
{
    public struct LayerMask
    {
    }
}
