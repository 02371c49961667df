// Stand-in for UnityEngine.Canvas: ForceUpdateCanvases runs the layout of the live UI and updates RectTransform positions.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    // ForceUpdateCanvases lays out every live UI hierarchy now (size fitters and layout groups, parents
    // before children) and brings each RectTransform's world position up to date with its rect.
    public partial class Canvas
    {
        public static void ForceUpdateCanvases()
        {
            RefreshRoots();
            var controllers = GameObject.Live.Where(gameObject => gameObject.activeInHierarchy && gameObject.transform is RectTransform)
                .OrderBy(Depth).ToArray();
            foreach (var gameObject in controllers)
            {
                var fitter = gameObject.GetComponent<ContentSizeFitter>();
                if (fitter != null && fitter.enabled) fitter.Fit();
                var group = gameObject.GetComponent<LayoutGroup>();
                if (group != null && group.enabled) group.Arrange();
            }
            RefreshRoots();
        }

        private static int Depth(GameObject gameObject)
        {
            var depth = 0;
            for (var current = gameObject.transform.parent; current != null; current = current.parent) depth++;
            return depth;
        }

        private static void RefreshRoots()
        {
            foreach (var gameObject in GameObject.Live.ToArray())
                if (gameObject.transform is RectTransform rect && rect.parent is not RectTransform) rect.Refresh();
        }
    }
}
