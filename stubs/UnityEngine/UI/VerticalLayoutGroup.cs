// Stand-in for UnityEngine.UI.VerticalLayoutGroup: a layout group that stacks its children from the top.
namespace UnityEngine.UI
{
    public partial class VerticalLayoutGroup
    {
        internal override int MainAxis => 1;
    }
}
