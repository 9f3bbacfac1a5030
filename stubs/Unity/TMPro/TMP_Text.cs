// Stand-in for TextMesh Pro's texts (TMPro package): TMP_Text, TextMeshProUGUI and TextMeshPro keep their text and
// colour; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
