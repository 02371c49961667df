// Stand-in for UnityEngine.Physics on a flat world: rays hit the ground plane y = 0 (layer 0), and box overlaps find the live, enabled colliders whose world bounds meet the box.
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics
    {
        // The ground is on layer 0 and is hit from above.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            var unit = direction.normalized;
            if ((layerMask & 1) == 0 || origin.y < 0f || unit.y >= 0f) return false;
            var distance = origin.y / -unit.y;
            if (distance > maxDistance) return false;
            var point = origin + unit * distance;
            hitInfo = new RaycastHit { point = new Vector3(point.x, 0f, point.z), normal = Vector3.up, distance = distance };
            return true;
        }

        // Colliders carry no layer here, so they count as layer 0. The rotated box is tested through
        // its axis-aligned bounds.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            if ((layerMask & 1) == 0) return Array.Empty<Collider>();
            var box = new Bounds(center, Collider.RotatedExtents(halfExtents, orientation) * 2f);
            var triggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            return Object.FindObjectsOfType<Collider>()
                .Where(collider => collider.enabled && (triggers || !collider.isTrigger) && collider.bounds.Intersects(box))
                .ToArray();
        }
    }
}
