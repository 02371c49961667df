// Stand-in for UnityEngine.Color: an RGBA colour with real component-wise comparison.
using System;

namespace UnityEngine
{
    public partial struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new(1f, 1f, 1f, 1f);
        public static Color black => new(0f, 0f, 0f, 1f);
        public static Color clear => new(0f, 0f, 0f, 0f);

        // Colours compare equal when every channel agrees to within a small tolerance.
        public static bool operator ==(Color left, Color right) =>
            MathF.Abs(left.r - right.r) < 1E-05f && MathF.Abs(left.g - right.g) < 1E-05f
            && MathF.Abs(left.b - right.b) < 1E-05f && MathF.Abs(left.a - right.a) < 1E-05f;

        public static bool operator !=(Color left, Color right) => !(left == right);

        /// <summary>
        /// Unlike Unity, Equals here uses the tolerance: Unity's Equals compares channels exactly,
        /// and its == tests the summed squared channel differences.
        /// </summary>
        public bool Equals(Color other) => this == other;

        public override bool Equals(object other) => other is Color color && this == color;

        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }
}
