// Stand-in for a property: ownership, spawn and idle points, loading docks, placed items and the
// box its bounds cover. OwnedProperties is the list of owned properties that a run fills.
using Il2CppScheduleOne.Delivery;
using Il2CppScheduleOne.EntityFramework;
using Il2CppSystem.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.Property
{
    public partial class Property
    {
        public static List<Property> OwnedProperties = new();

        public bool IsOwned;

        public Transform SpawnPoint;
        public Transform NPCSpawnPoint;
        public Transform[] EmployeeIdlePoints = System.Array.Empty<Transform>();

        public LoadingDock[] LoadingDocks = System.Array.Empty<LoadingDock>();

        public List<BuildableItem> BuildableItems = new();

        // The axis-aligned box the property covers.
        public Vector3 BoundsCenter;
        public Vector3 BoundsSize;

        public bool DoBoundsContainPoint(Vector3 point)
        {
            var offset = point - BoundsCenter;
            return System.Math.Abs(offset.x) <= BoundsSize.x * 0.5f
                && System.Math.Abs(offset.y) <= BoundsSize.y * 0.5f
                && System.Math.Abs(offset.z) <= BoundsSize.z * 0.5f;
        }
    }
}
