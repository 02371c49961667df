// Stand-in for UnityEngine.Canvas: ForceUpdateCanvases brings each RectTransform's world position up to date with its rect.
using System.Linq;

namespace UnityEngine
{
    public partial class Canvas
    {
        public static void ForceUpdateCanvases()
        {
            foreach (var gameObject in GameObject.Live.ToArray())
                if (gameObject.transform is RectTransform rect && rect.parent is not RectTransform) rect.Refresh();
        }
    }
}
