// Stand-in for the vehicle's driving agent. Navigation is instant: it lays a straight path, puts the
// vehicle at the target and reports Complete, unless the world marks the agent Blocked; then it
// keeps the path and stays auto-driving where it is, with no progress and no callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.Vehicles.AI
{
    public partial class VehicleAgent
    {
        public const string VehicleGraphName = "General Vehicle Graph";

        // Spacing of the points of a laid path.
        public const float PathStep = 5f;

        public LandVehicle Vehicle;

        // Set by the world: the agent cannot move.
        public bool Blocked;

        public DriveFlags Flags = new() { UseRoads = true };
        public bool AutoDriving;
        public bool NavigationCalculationInProgress;
        public bool IsReversing;
        public float targetSpeed;

        // Speed the agent aims for while it drives.
        public float CruiseSpeed = 12f;

        public VehiclePath path;

        private LandVehicle Van => Vehicle != null ? Vehicle : Vehicle = GetComponentInParent<LandVehicle>();

        public void Navigate(Vector3 target, NavigationSettings settings, Action<VehicleAgent.ENavigationResult> callback)
        {
            var start = Van.transform.position;
            var points = new List<Vector3> { start };
            // Joining the graph first puts the nearest road node at the head of the path.
            if (settings != null && settings.ensureProximityToGraph && TryNearestRoad(start, out var road)) points.Add(road);
            var from = points[points.Count - 1];
            var steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(from, target) / PathStep));
            for (var step = 1; step <= steps; step++) points.Add(from + (target - from) * ((float)step / steps));
            path = new VehiclePath { vectorPath = points };
            NavigationCalculationInProgress = false;
            IsReversing = false;
            AutoDriving = true;
            targetSpeed = CruiseSpeed;
            if (Blocked) return;
            var heading = new Vector3(target.x - start.x, 0f, target.z - start.z);
            Van.SetTransform(target, heading.sqrMagnitude > 1E-4f ? Quaternion.LookRotation(heading, Vector3.up) : Van.transform.rotation);
            AutoDriving = false;
            targetSpeed = 0f;
            callback?.Invoke(ENavigationResult.Complete);
        }

        public void StopNavigating()
        {
            AutoDriving = false;
            IsReversing = false;
            NavigationCalculationInProgress = false;
            targetSpeed = 0f;
            path = null;
        }

        public void StartReverse() => IsReversing = true;

        // Distance from the vehicle to the nearest walkable node of the vehicle graph.
        public float GetDistanceFromVehicleGraph() =>
            TryNearestRoad(Van.transform.position, out var road) ? Vector3.Distance(Van.transform.position, road) : float.MaxValue;

        private static bool TryNearestRoad(Vector3 position, out Vector3 road)
        {
            road = position;
            var host = Il2Cpp.AstarPath.active;
            if (host == null) return false;
            var mask = Il2CppPathfinding.GraphMask.FromGraphName(VehicleGraphName);
            if (mask == 0) return false;
            var nearest = host.GetNearest(position, new Il2CppPathfinding.NNConstraint { graphMask = mask, walkable = true });
            if (nearest.node == null) return false;
            road = nearest.position;
            return true;
        }
    }
}
