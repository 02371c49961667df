// Stand-in for UnityEngine.UI.Text: a graphic that shows a string in a font size, alignment and style.
namespace UnityEngine.UI
{
    public partial class Text
    {
        public string text = "";

        public int fontSize = 14;

        public TextAnchor alignment = TextAnchor.UpperLeft;

        public FontStyle fontStyle = FontStyle.Normal;
    }
}
