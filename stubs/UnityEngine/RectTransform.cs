// Stand-in for UnityEngine.RectTransform: anchors, pivot, anchored position and size delta, with the rect computed from the parent's rect.
using System.Linq;

namespace UnityEngine
{
    // A child's world position and rotation follow its parent's rect whenever its layout values change
    // or the canvases are updated.
    public partial class RectTransform
    {
        private Vector2 _anchorMin = new(0.5f, 0.5f);
        private Vector2 _anchorMax = new(0.5f, 0.5f);
        private Vector2 _pivot = new(0.5f, 0.5f);
        private Vector2 _anchoredPosition;
        private Vector2 _sizeDelta;

        public Vector2 anchorMin { get => _anchorMin; set { _anchorMin = value; Refresh(); } }

        public Vector2 anchorMax { get => _anchorMax; set { _anchorMax = value; Refresh(); } }

        // Changing the pivot keeps the anchored position and size, so the rect moves around it.
        public Vector2 pivot { get => _pivot; set { _pivot = value; Refresh(); } }

        public Vector2 anchoredPosition { get => _anchoredPosition; set { _anchoredPosition = value; Refresh(); } }

        public Vector2 sizeDelta { get => _sizeDelta; set { _sizeDelta = value; Refresh(); } }

        // Lower-left corner relative to the lower-left anchor.
        public Vector2 offsetMin
        {
            get => new(_anchoredPosition.x - _sizeDelta.x * _pivot.x, _anchoredPosition.y - _sizeDelta.y * _pivot.y);
            set
            {
                var max = offsetMax;
                _sizeDelta = max - value;
                _anchoredPosition = new Vector2(value.x + _sizeDelta.x * _pivot.x, value.y + _sizeDelta.y * _pivot.y);
                Refresh();
            }
        }

        // Upper-right corner relative to the upper-right anchor.
        public Vector2 offsetMax
        {
            get => new(_anchoredPosition.x + _sizeDelta.x * (1f - _pivot.x), _anchoredPosition.y + _sizeDelta.y * (1f - _pivot.y));
            set
            {
                var min = offsetMin;
                _sizeDelta = value - min;
                _anchoredPosition = new Vector2(min.x + _sizeDelta.x * _pivot.x, min.y + _sizeDelta.y * _pivot.y);
                Refresh();
            }
        }

        // The rectangle in this transform's own space, with the pivot at the origin. Under a parent
        // RectTransform the size follows the parent's rect and the anchors; a root uses its sizeDelta.
        public Rect rect
        {
            get
            {
                var size = _sizeDelta;
                if (parent is RectTransform owner)
                {
                    var area = owner.rect;
                    size = new Vector2(area.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                        area.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        // Moves this rect's pivot to where the parent's rect and the anchors put it, then does the
        // same for the RectTransforms below it. UI elements carry no rotation of their own.
        internal void Refresh()
        {
            if (parent is RectTransform owner)
            {
                var area = owner.rect;
                var own = rect;
                var x = area.xMin + area.width * _anchorMin.x + offsetMin.x + own.width * _pivot.x;
                var y = area.yMin + area.height * _anchorMin.y + offsetMin.y + own.height * _pivot.y;
                position = owner.TransformPoint(new Vector3(x, y, 0f));
                rotation = owner.rotation;
            }
            foreach (var child in Children.OfType<RectTransform>().ToArray()) child.Refresh();
        }

        // Gives a game object a RectTransform in place of its plain Transform, as UI components
        // require, keeping its place among its siblings, its children and its world placement.
        internal static RectTransform Require(GameObject gameObject)
        {
            var old = gameObject.transform;
            if (old is RectTransform existing) return existing;
            var replacement = new RectTransform { position = old.position, rotation = old.rotation, localScale = old.localScale, name = old.name };
            replacement.attachedTo = gameObject;
            gameObject.Components[0] = replacement;
            var owner = old.parent;
            if (owner != null)
            {
                var index = owner.Children.IndexOf(old);
                old.SetParent(null);
                replacement.SetParent(owner);
                owner.Children.Remove(replacement);
                owner.Children.Insert(index, replacement);
            }
            foreach (var child in old.Children.ToArray()) child.SetParent(replacement);
            old.destroyed = true;
            return replacement;
        }
    }
}
