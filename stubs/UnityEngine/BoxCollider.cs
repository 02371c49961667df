// Stand-in for UnityEngine.BoxCollider: a box in its transform's space; its world bounds enclose the box placed by the transform's position, rotation and lossy scale.
using System;

namespace UnityEngine
{
    public partial class BoxCollider
    {
        public Vector3 center;

        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var scaled = Vector3.Scale(size * 0.5f, transform.lossyScale);
                var half = new Vector3(MathF.Abs(scaled.x), MathF.Abs(scaled.y), MathF.Abs(scaled.z));
                return new Bounds(transform.TransformPoint(center), RotatedExtents(half, transform.rotation) * 2f);
            }
        }
    }
}
