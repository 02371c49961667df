// Stand-in for UnityEngine.Collider: a shape in the world with axis-aligned world bounds. A plain collider is a point at its transform.
using System;

namespace UnityEngine
{
    public partial class Collider
    {
        public bool enabled = true;

        public bool isTrigger;

        public virtual Bounds bounds => new(transform.position, Vector3.zero);

        // Half extents of the axis-aligned box around a box of the given half extents turned by rotation.
        internal static Vector3 RotatedExtents(Vector3 half, Quaternion rotation)
        {
            var x = rotation * new Vector3(half.x, 0f, 0f);
            var y = rotation * new Vector3(0f, half.y, 0f);
            var z = rotation * new Vector3(0f, 0f, half.z);
            return new Vector3(
                MathF.Abs(x.x) + MathF.Abs(y.x) + MathF.Abs(z.x),
                MathF.Abs(x.y) + MathF.Abs(y.y) + MathF.Abs(z.y),
                MathF.Abs(x.z) + MathF.Abs(y.z) + MathF.Abs(z.z));
        }
    }
}
