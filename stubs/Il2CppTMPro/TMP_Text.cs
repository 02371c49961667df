// Stand-in for TMPro's TMP_Text: a graphic that shows a string with a font asset, size (optionally auto-sized between limits), alignment, overflow handling and rich-text switch.
using UnityEngine;

namespace Il2CppTMPro
{
    public partial class TMP_Text
    {
        public string text = "";

        public TMP_FontAsset font;

        public Material fontSharedMaterial;

        public float fontSize = 36f;

        public float fontSizeMin = 18f;

        public float fontSizeMax = 72f;

        public bool enableAutoSizing;

        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        public TextOverflowModes overflowMode = TextOverflowModes.Overflow;

        public bool richText = true;
    }
}
