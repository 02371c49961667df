// Stand-in for UnityEngine.CanvasGroup: the opacity and interaction flags over a UI subtree.
namespace UnityEngine
{
    public partial class CanvasGroup
    {
        public float alpha = 1f;

        public bool interactable = true;

        public bool blocksRaycasts = true;
    }
}
