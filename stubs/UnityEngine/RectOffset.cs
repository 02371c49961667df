// Stand-in for UnityEngine.RectOffset: padding on the four sides of a rectangle.
namespace UnityEngine
{
    public partial class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left; this.right = right; this.top = top; this.bottom = bottom;
        }

        public int horizontal => left + right;

        public int vertical => top + bottom;
    }
}
