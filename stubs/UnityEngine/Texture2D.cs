// Stand-in for UnityEngine.Texture2D: a grid of pixels that can be written, read back and applied.
namespace UnityEngine
{
    public partial class Texture2D
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            this.mipChain = mipChain;
            _pixels = new Color[width * height];
        }

        public int width { get; }

        public int height { get; }

        public TextureFormat format { get; }

        public bool mipChain { get; }

        // True once Apply has uploaded the pixels, and false again after any later SetPixel.
        public bool applied { get; private set; }

        // Like the real texture, coordinates outside the grid are clamped to its edge.
        public void SetPixel(int x, int y, Color color)
        {
            _pixels[Index(x, y)] = color;
            applied = false;
        }

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        public void Apply() => applied = true;

        private int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
    }
}
