// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI, written for this project from the game's calls. The text is kept for the host's screen print; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        // A field, so prefab JSON can set it and Instantiate copies it.
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
