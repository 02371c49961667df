// Stand-in for the UnityEngine.UI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace UnityEngine.UI
{
    public partial class Graphic : UnityEngine.MonoBehaviour { }
    public partial class MaskableGraphic : Graphic { }
    public partial class Image : MaskableGraphic { public enum Type { Simple, Sliced, Tiled, Filled } }
    public partial class Text : MaskableGraphic { }
    public partial class Selectable : UnityEngine.MonoBehaviour { }
    public partial class Button : Selectable { public partial class ButtonClickedEvent : UnityEngine.Events.UnityEvent { } }
    public partial struct ColorBlock { }
    public partial class RectMask2D : UnityEngine.MonoBehaviour { }
    public partial class LayoutGroup : UnityEngine.MonoBehaviour { }
    public partial class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class LayoutElement : UnityEngine.MonoBehaviour { }
    public partial class ContentSizeFitter : UnityEngine.MonoBehaviour { public enum FitMode { Unconstrained, MinSize, PreferredSize } }
    public partial class ScrollRect : UnityEngine.MonoBehaviour { public enum MovementType { Unrestricted, Elastic, Clamped } }
}
