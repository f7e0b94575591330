// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro (not its code): plain holders of
// the text and colour a label would show.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    // A label on a UI canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }

    // A label in the world.
    public class TextMeshPro : TMP_Text
    {
    }
}
