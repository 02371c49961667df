/*
 * Finds a place further along a stuck van's last path where it can be teleported. TryFindClearPose
 * projects the van onto the nearest path segment, then walks forward sampling points every 3 units
 * from 7 to 27 units along the path. TryPlace accepts the first sample with flat ground under and
 * around it, no foreign colliders in a padded van-sized box, and no player close by. TryGround
 * performs each downward raycast.
 */
using System.Linq;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace CartelLogistics;

internal static class ConvoyRoadRecovery
{
    private const float MaximumMove = 27f;

    public static bool TryFindClearPose(LandVehicle van, Vector3[] path, out Pose pose)
    {
        pose = default;
        var box = van.boundingBox;
        if (path.Length < 2 || box == null) return false;
        var current = van.transform.position;
        var best = float.MaxValue;
        var segment = 0;
        var sample = path[0];
        for (var i = 0; i < path.Length - 1; i++)
        {
            var edge = path[i + 1] - path[i];
            // Degenerate edges shorter than 0.1 units are skipped.
            if (edge.sqrMagnitude < 0.01f) continue;
            var nearest = path[i] + edge * Mathf.Clamp01(Vector3.Dot(current - path[i], edge) / edge.sqrMagnitude);
            var distance = (current - nearest).sqrMagnitude;
            if (distance >= best) continue;
            best = distance;
            sample = nearest;
            segment = i;
        }
        // Relocation is refused if the van is more than 7 units from the path.
        if (best > 7f * 7f) return false;

        // These are half extents in world scale, with the box centre expressed in the van's local
        // frame.
        var half = Vector3.Scale(box.size * 0.5f, box.transform.lossyScale);
        var center = Quaternion.Inverse(van.transform.rotation) * (box.transform.TransformPoint(box.center) - current);
        var walked = 0f;
        // Distances are measured along the path from the projected point. For example, a 10 unit
        // first edge yields samples at 7 and 10, and then the next sample starts at 13.
        var next = 7f;
        for (var i = segment; i < path.Length - 1 && next <= MaximumMove; i++)
        {
            var end = path[i + 1];
            var edge = end - sample;
            var length = edge.magnitude;
            var forward = new Vector3(edge.x, 0f, edge.z).normalized;
            while (forward.sqrMagnitude > 0.5f && next <= Mathf.Min(MaximumMove, walked + length))
            {
                var point = sample + edge * ((next - walked) / length);
                next += 3f;
                var distanceSquared = (point - current).sqrMagnitude;
                // A sample is accepted only when it lies 6 to 27 units from the van in a straight
                // line (36 to 729 squared).
                if (distanceSquared >= 36f && distanceSquared <= 729f && TryPlace(van, point, forward, center, half, out pose)) return true;
            }
            walked += length;
            next = Mathf.Max(next, walked);
            sample = end;
        }
        return false;
    }

    private static bool TryPlace(LandVehicle van, Vector3 sample, Vector3 forward, Vector3 center, Vector3 half, out Pose pose)
    {
        pose = default;
        // Ground is probed at the sample and at 65% of the half length ahead and behind, with a
        // minimum of 0.5. The two ends may differ in height by at most 0.85.
        var step = forward * Mathf.Max(0.5f, half.z * 0.65f);
        if (!TryGround(sample, out var front) || !TryGround(sample + step, out var ahead) || !TryGround(sample - step, out var behind) || Mathf.Abs(ahead.point.y - behind.point.y) > 0.85f) return false;
        var rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(forward, front.normal), front.normal);
        // The lift above the ground is clamped to between 0.25 and 0.85.
        var lift = Mathf.Clamp(half.y - center.y, 0.25f, 0.85f);
        var position = front.point + front.normal * lift;
        var boxCenter = position + rotation * (center + Vector3.up * 0.2f);
        // The test box is padded 0.25 sideways and 0.4 lengthwise and raised 0.2. The mask ~4
        // excludes layer 2, and the van's own child colliders are ignored.
        var overlap = new Vector3(half.x + 0.25f, half.y, half.z + 0.4f);
        foreach (var collider in Physics.OverlapBox(boxCenter, overlap, rotation, ~4, QueryTriggerInteraction.Ignore))
        {
            if (collider != null && !collider.transform.IsChildOf(van.transform)) return false;
        }
        // Every player must stay farther than the larger horizontal half extent plus 1.5 units.
        var playerClearance = Mathf.Max(half.x, half.z) + 1.5f;
        if (World.ActivePlayers().Any(player => (player.transform.position - position).sqrMagnitude < playerClearance * playerClearance)) return false;
        pose = new Pose(position, rotation);
        return true;
    }

    private static bool TryGround(Vector3 point, out RaycastHit hit)
    {
        // The ray starts 1.15 above the point and reaches 1.15 below it. A hit counts only if its
        // normal has y of at least 0.88.
        return Physics.Raycast(point + Vector3.up * 1.15f, Vector3.down, out hit, 2.3f, ~4, QueryTriggerInteraction.Ignore) && hit.normal.y >= 0.88f;
    }
}
