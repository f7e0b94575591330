// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro (not its code): plain holders of
// the text, colour and size a label would show.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }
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
