// Stand-in for UnityEngine.Sprite: a region of a texture with a pivot.
namespace UnityEngine
{
    public partial class Sprite
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        // The pivot is given as a fraction of the rect and kept in pixels, as sprites report it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new()
        {
            texture = texture,
            rect = rect,
            pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            name = texture == null ? "" : texture.name
        };
    }
}
