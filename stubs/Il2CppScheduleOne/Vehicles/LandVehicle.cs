// Stand-in for a land vehicle: its agent, parking state, exit points, a transform setter that
// carries its child objects along, and the per-frame physics check and save flows of the game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Persistence.Datas;
using Il2CppScheduleOne.Vehicles.AI;
using UnityEngine;

namespace Il2CppScheduleOne.Vehicles
{
    public partial class LandVehicle
    {
        public string VehicleName = "";
        public string VehicleCode = "";
        public bool IsPlayerOwned;

        // False while the vehicle is culled out of view.
        public bool IsVisible = true;

        // Current speed; movement is instant, so a run sets it to model a moving vehicle.
        public float Speed_Kmh;

        public bool overrideControls;
        public bool handbrakeOverride;

        public VehicleAgent Agent;
        public Rigidbody Rb;
        public BoxCollider boundingBox;

        // Where the driver gets in, and the doors passengers use; a run may set them.
        public Transform driverEntryPoint;
        public List<Transform> ExitPoints = new();

        public ParkingLot CurrentParkingLot;
        public ParkingSpot CurrentParkingSpot;

        // Set by UpdatePhysics each frame from ShouldBePhysicallySimulated.
        public bool IsPhysicallySimulated;

        // The contents written by the last SaveContents.
        public ItemSet SavedContents;

        protected internal override void Awake()
        {
            base.Awake();
            Agent = gameObject.AddComponent<VehicleAgent>();
            Agent.Vehicle = this;
            Rb = gameObject.AddComponent<Rigidbody>();
            boundingBox = gameObject.AddComponent<BoxCollider>();
            boundingBox.size = new Vector3(2.2f, 2f, 5f);
            boundingBox.center = new Vector3(0f, 1f, 0f);
        }

        public Transform GetClosestExitPoint(Vector3 position) =>
            ExitPoints.Where(point => point != null)
                .OrderBy(point => (point.position - position).sqrMagnitude)
                .FirstOrDefault();

        // Moves the vehicle; its child objects (doors, colliders) keep their place on it.
        public void SetTransform(Vector3 position, Quaternion rotation)
        {
            var oldPosition = transform.position;
            var undo = Quaternion.Inverse(transform.rotation);
            foreach (var child in Descendants(transform))
            {
                var local = undo * (child.position - oldPosition);
                child.position = position + rotation * local;
                child.rotation = rotation * (undo * child.rotation);
            }
            transform.position = position;
            transform.rotation = rotation;
        }

        private static IEnumerable<Transform> Descendants(Transform parent)
        {
            for (var index = 0; index < parent.childCount; index++)
            {
                var child = parent.GetChild(index);
                yield return child;
                foreach (var grandchild in Descendants(child)) yield return grandchild;
            }
        }

        // Leaves the current lot and frees its spot; optionally drives out to the lot's entry.
        public void ExitPark_Networked(NetworkConnection conn, bool moveToExitPoint)
        {
            var lot = CurrentParkingLot;
            if (lot == null) return;
            if (CurrentParkingSpot != null && CurrentParkingSpot.OccupantVehicle == this) CurrentParkingSpot.OccupantVehicle = null;
            CurrentParkingLot = null;
            CurrentParkingSpot = null;
            if (moveToExitPoint && lot.EntryPoint != null) SetTransform(lot.EntryPoint.position, lot.EntryPoint.rotation);
        }

        // Parks in spot data.spotIndex of the live lot with data.lotGUID, when that spot is free.
        public void Park(NetworkConnection conn, ParkData data, bool moveToSpot)
        {
            var lot = Object.FindObjectsOfType<ParkingLot>().FirstOrDefault(candidate => candidate.GUID == data.lotGUID);
            if (lot == null || data.spotIndex < 0 || data.spotIndex >= lot.ParkingSpots.Count) return;
            var spot = lot.ParkingSpots[data.spotIndex];
            if (spot == null || spot.OccupantVehicle != null && spot.OccupantVehicle != this) return;
            if (CurrentParkingLot != null && CurrentParkingSpot != spot) ExitPark_Networked(conn, false);
            CurrentParkingLot = lot;
            CurrentParkingSpot = spot;
            spot.OccupantVehicle = this;
            if (!moveToSpot || spot.AlignmentPoint == null) return;
            var rotation = spot.AlignmentPoint.rotation;
            if (data.alignment == EParkingAlignment.RearToKerb) rotation = rotation * Quaternion.Euler(0f, 180f, 0f);
            SetTransform(spot.AlignmentPoint.position, rotation);
        }

        // Stock: simulated when a player drives it, or when it is unparked, visible and moving.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldBePhysicallySimulated() =>
            CurrentPlayerOccupancy > 0
            || CurrentParkingLot == null && IsVisible
                && (Mathf.Abs(Speed_Kmh) > 0.5f || Agent != null && Agent.AutoDriving);

        // The game's per-frame physics flow.
        public void UpdatePhysics() => IsPhysicallySimulated = ShouldBePhysicallySimulated();

        // Stock: no contents when every slot is empty, else the set of all slots.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemSet GetContentsSet()
        {
            if (Storage == null || Storage.ItemSlots.All(slot => slot == null || slot.ItemInstance == null)) return null;
            return new ItemSet(Storage.ItemSlots);
        }

        // The game's save flow for this vehicle.
        public ItemSet SaveContents() => SavedContents = GetContentsSet();
    }
}
