// Stand-in for TextMesh Pro's TMPro.TMP_Text and TextMeshProUGUI: a UI graphic that keeps its text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        private string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
