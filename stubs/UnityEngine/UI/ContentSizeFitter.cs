// Stand-in for UnityEngine.UI.ContentSizeFitter: the fit modes the mod sets.
namespace UnityEngine.UI
{
    public partial class ContentSizeFitter
    {
        public FitMode horizontalFit = FitMode.Unconstrained;

        public FitMode verticalFit = FitMode.Unconstrained;
    }
}
