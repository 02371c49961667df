// Stand-in for the Il2CppTMPro types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppTMPro
{
    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic { }
    public partial class TextMeshProUGUI : TMP_Text { }
    public partial class TMP_FontAsset : UnityEngine.ScriptableObject { }
    public partial class TMP_InputField : UnityEngine.UI.Selectable { public partial class SelectionEvent : UnityEngine.Events.UnityEvent<string> { } }
    public enum TextAlignmentOptions { TopLeft = 257, Left = 4097, Center = 514, MidlineLeft = 4097 | 8192 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate }
}
