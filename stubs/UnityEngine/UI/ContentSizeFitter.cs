// Stand-in for UnityEngine.UI.ContentSizeFitter: resizes its own RectTransform to the minimum or preferred size of its content when the layout runs.
namespace UnityEngine.UI
{
    public partial class ContentSizeFitter
    {
        public FitMode horizontalFit = FitMode.Unconstrained;

        public FitMode verticalFit = FitMode.Unconstrained;

        internal void Fit()
        {
            if (transform is not RectTransform rect) return;
            for (var axis = 0; axis < 2; axis++)
            {
                var mode = axis == 0 ? horizontalFit : verticalFit;
                if (mode == FitMode.Unconstrained) continue;
                var (min, preferred, _) = LayoutGroup.SizesOf(rect, axis);
                rect.SetSize(axis, mode == FitMode.MinSize ? min : preferred);
            }
        }
    }
}
