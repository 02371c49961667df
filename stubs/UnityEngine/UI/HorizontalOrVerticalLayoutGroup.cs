// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup: lines its children up along one axis with spacing.
using System;
using System.Linq;

namespace UnityEngine.UI
{
    // Children are sized from what they ask for when the group controls their size; spare room is
    // shared by their flexible sizes, or evenly when they are forced to expand.
    public partial class HorizontalOrVerticalLayoutGroup
    {
        public float spacing;

        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;

        // The axis the children are lined up along: 0 = x, 1 = y.
        internal virtual int MainAxis => 0;

        internal override (float Min, float Preferred) Measure(int axis)
        {
            var children = LayoutChildren();
            var pad = axis == 0 ? padding.horizontal : padding.vertical;
            if (children.Length == 0) return (pad, pad);
            var sizes = children.Select(child => SizesOf(child, axis)).ToArray();
            if (axis == MainAxis)
            {
                var gaps = spacing * (children.Length - 1);
                return (pad + sizes.Sum(size => size.Min) + gaps, pad + sizes.Sum(size => size.Preferred) + gaps);
            }
            return (pad + sizes.Max(size => size.Min), pad + sizes.Max(size => size.Preferred));
        }

        internal override void Arrange()
        {
            var children = LayoutChildren();
            if (children.Length == 0) return;
            var area = OwnRect.rect;
            var starts = new float[2][];
            var lengths = new float[2][];
            for (var axis = 0; axis < 2; axis++)
            {
                var control = axis == 0 ? childControlWidth : childControlHeight;
                var expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
                var inner = (axis == 0 ? area.width - padding.horizontal : area.height - padding.vertical);
                var lead = axis == 0 ? padding.left : padding.top;
                var sizes = children.Select(child => SizesOf(child, axis)).ToArray();
                var current = children.Select(child => axis == 0 ? child.rect.width : child.rect.height).ToArray();
                (starts[axis], lengths[axis]) = axis == MainAxis
                    ? Line(sizes, current, control, expand, inner, lead, Alignment(axis))
                    : Across(sizes, current, control, expand, inner, lead, Alignment(axis));
            }
            for (var i = 0; i < children.Length; i++)
                children[i].SetFromTopLeft(starts[0][i], starts[1][i], lengths[0][i], lengths[1][i]);
        }

        private (float[] Starts, float[] Lengths) Line((float Min, float Preferred, float Flexible)[] sizes, float[] current,
            bool control, bool expand, float inner, float lead, float alignment)
        {
            var count = sizes.Length;
            var lengths = control ? sizes.Select(size => size.Preferred).ToArray() : current.ToArray();
            var gaps = spacing * (count - 1);
            var spare = inner - gaps - lengths.Sum();
            var slack = new float[count];
            if (control && spare < 0f)
            {
                // Too little room: shrink from the preferred sizes toward the minimum sizes.
                var minimum = sizes.Sum(size => size.Min);
                var preferred = sizes.Sum(size => size.Preferred);
                var share = preferred > minimum ? Math.Clamp((inner - gaps - minimum) / (preferred - minimum), 0f, 1f) : 0f;
                for (var i = 0; i < count; i++) lengths[i] = sizes[i].Min + (sizes[i].Preferred - sizes[i].Min) * share;
            }
            else if (spare > 0f)
            {
                var flexible = sizes.Sum(size => size.Flexible);
                if (control && flexible > 0f)
                    for (var i = 0; i < count; i++) lengths[i] += spare * sizes[i].Flexible / flexible;
                else if (control && expand)
                    for (var i = 0; i < count; i++) lengths[i] += spare / count;
                else if (expand)
                    for (var i = 0; i < count; i++) slack[i] = spare / count;
            }
            var used = lengths.Sum() + slack.Sum() + gaps;
            var position = lead + Math.Max(0f, inner - used) * alignment;
            var starts = new float[count];
            for (var i = 0; i < count; i++)
            {
                starts[i] = position + slack[i] * alignment;
                position += lengths[i] + slack[i] + spacing;
            }
            return (starts, lengths);
        }

        private static (float[] Starts, float[] Lengths) Across((float Min, float Preferred, float Flexible)[] sizes, float[] current,
            bool control, bool expand, float inner, float lead, float alignment)
        {
            var count = sizes.Length;
            var starts = new float[count];
            var lengths = new float[count];
            for (var i = 0; i < count; i++)
            {
                lengths[i] = !control ? current[i]
                    : expand || sizes[i].Flexible > 0f ? Math.Max(sizes[i].Min, inner)
                    : Math.Max(sizes[i].Min, Math.Min(sizes[i].Preferred, inner));
                starts[i] = lead + (inner - lengths[i]) * alignment;
            }
            return (starts, lengths);
        }
    }
}
