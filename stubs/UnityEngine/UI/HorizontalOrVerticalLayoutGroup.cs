// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup: the spacing and child sizing the mod sets.
namespace UnityEngine.UI
{
    public partial class HorizontalOrVerticalLayoutGroup
    {
        public float spacing;

        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
    }
}
