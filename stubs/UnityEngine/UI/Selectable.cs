// Stand-in for UnityEngine.UI.Selectable: a UI control with a target graphic, state tints and an interactable flag; canvas groups above it can switch interaction off or let clicks pass through.
namespace UnityEngine.UI
{
    public partial class Selectable
    {
        public Graphic targetGraphic;

        public ColorBlock colors = new()
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
        };

        public bool interactable = true;

        // Whether a player's pointer can reach and use this control: it is active and enabled,
        // interactable itself, and no canvas group on it or above it turns interaction or raycasts off.
        internal bool Reachable()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            for (var current = transform; current != null; current = current.parent)
            {
                var group = current.gameObject.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts)) return false;
            }
            return true;
        }

        protected internal override void Awake() => RectTransform.Require(gameObject);
    }
}
