// A stand-in for TextMeshPro, not TextMeshPro: the text components keep their text; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : UnityEngine.Component
    {
        public string text = "";
    }
}
