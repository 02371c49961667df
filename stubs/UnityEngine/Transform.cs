// Stand-in for UnityEngine.Transform: world position, rotation and scale, and the parent/child
// hierarchy. Positions are kept in world space; moving a parent does not move its children.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : IEnumerable
    {
        internal List<Transform> Children = new();

        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        internal void ResetHierarchy()
        {
            Children = new List<Transform>();
            parent = null;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// This stub ignores worldPositionStays, so reparenting never changes the world position,
        /// unlike Unity, where false keeps the local position and the object moves with its new
        /// parent.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(child => child.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public bool IsChildOf(Transform ancestor)
        {
            for (var current = this; current != null; current = current.parent)
                if (current == ancestor) return true;
            return false;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(point, lossyScale);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }
}
