// Stand-in for UnityEngine.UI.LayoutGroup: padding and child alignment, and the sizes a UI element asks for (from a layout group, text, or a LayoutElement) that the layout pass reads.
using System;
using System.Linq;
using Il2CppTMPro;

namespace UnityEngine.UI
{
    public partial class LayoutGroup
    {
        public RectOffset padding = new();

        public TextAnchor childAlignment = TextAnchor.UpperLeft;

        internal RectTransform OwnRect => (RectTransform)transform;

        // The children that take part in the layout: active and not marked to ignore it.
        internal RectTransform[] LayoutChildren() => OwnRect.Children.OfType<RectTransform>()
            .Where(child => child.gameObject.activeSelf && child.gameObject.GetComponent<LayoutElement>() is not { ignoreLayout: true })
            .ToArray();

        // Minimum and preferred size along an axis (0 = x, 1 = y); a plain group asks for its padding.
        internal virtual (float Min, float Preferred) Measure(int axis)
        {
            var pad = axis == 0 ? padding.horizontal : padding.vertical;
            return (pad, pad);
        }

        // Sizes and places the children; a plain group leaves them where they are.
        internal virtual void Arrange() { }

        // Fraction of the spare space that goes before the children along an axis, measured from the
        // left for x and from the top for y.
        internal float Alignment(int axis)
        {
            var index = (int)childAlignment;
            return axis == 0 ? index % 3 * 0.5f : index / 3 * 0.5f;
        }

        // What a UI element asks for along an axis: the layout group or text on it gives the sizes,
        // and a LayoutElement's non-negative values override them.
        internal static (float Min, float Preferred, float Flexible) SizesOf(RectTransform rect, int axis)
        {
            var gameObject = rect.gameObject;
            float min = 0f, preferred = 0f, flexible = 0f;
            var group = gameObject.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) (min, preferred) = group.Measure(axis);
            else if (gameObject.GetComponent<Text>() is { } text) preferred = TextSize(text.text, text.fontSize, axis);
            else if (gameObject.GetComponent<TMP_Text>() is { } label) preferred = TextSize(label.text, label.fontSize, axis);
            var element = gameObject.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                var elementMin = axis == 0 ? element.minWidth : element.minHeight;
                var elementPreferred = axis == 0 ? element.preferredWidth : element.preferredHeight;
                var elementFlexible = axis == 0 ? element.flexibleWidth : element.flexibleHeight;
                if (elementMin >= 0f) min = elementMin;
                if (elementPreferred >= 0f) preferred = elementPreferred;
                if (elementFlexible >= 0f) flexible = elementFlexible;
            }
            return (min, Math.Max(min, preferred), flexible);
        }

        // Text asks for half its font size per character of its longest line, and 1.2 font sizes per line.
        private static float TextSize(string value, float fontSize, int axis)
        {
            var lines = (value ?? "").Split('\n');
            return axis == 0 ? lines.Max(line => line.Length) * fontSize * 0.5f : lines.Length * fontSize * 1.2f;
        }
    }
}
