// Stand-in for Unity UI's CanvasScaler (not Unity's code): holds matchWidthOrHeight (0 = width, 1 = height).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
