// Stand-in for S1API's UIFactory: makes coloured panels and text labels as RectTransform children.
using UnityEngine;
using UnityEngine.UI;

namespace S1API.UI
{
    public static partial class UIFactory
    {
        // A panel with an Image of the colour. fullAnchor stretches it over the parent; otherwise it
        // spans the given anchors (the parent's centre when none are given) with no offsets.
        public static GameObject Panel(string name, Transform parent, Color color, Vector2? anchorMin = null,
            Vector2? anchorMax = null, bool fullAnchor = false)
        {
            var panel = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)panel.transform;
            rect.SetParent(parent, false);
            var center = new Vector2(0.5f, 0.5f);
            rect.anchorMin = fullAnchor ? Vector2.zero : anchorMin ?? center;
            rect.anchorMax = fullAnchor ? Vector2.one : anchorMax ?? center;
            rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero;
            panel.AddComponent<Image>().color = color;
            return panel;
        }

        // A white text label stretched over the parent.
        public static UnityEngine.UI.Text Text(string name, string text, Transform parent, int size = 14,
            TextAnchor anchor = TextAnchor.UpperLeft, FontStyle style = FontStyle.Normal)
        {
            var label = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)label.transform;
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero;
            var component = label.AddComponent<UnityEngine.UI.Text>();
            component.text = text; component.fontSize = size; component.alignment = anchor; component.fontStyle = style;
            component.color = Color.white;
            return component;
        }
    }
}
