// Stand-in for the game's NPC: identity, parts, vehicle seats, buildings, visibility, hits; a combat target.
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace Il2CppScheduleOne.NPCs
{
    public partial class NPC
    {
        public string ID = "";

        public string FullName = "";

        public LandVehicle CurrentVehicle;

        // The building the NPC is inside, or null when it is outdoors.
        public NPCEnterableBuilding CurrentBuilding;

        public bool isVisible = true;

        public NPCHealth Health => GetComponent<NPCHealth>();

        public NPCMovement Movement => GetComponent<NPCMovement>();

        public global::Il2CppScheduleOne.NPCs.Behaviour.NPCBehaviour Behaviour =>
            GetComponent<global::Il2CppScheduleOne.NPCs.Behaviour.NPCBehaviour>();

        public NPCInventory Inventory => GetComponent<NPCInventory>();

        public bool IsConscious => Health == null || !Health.IsDead && !Health.IsKnockedOut;

        public bool IsInVehicle => CurrentVehicle != null;

        public bool isInBuilding => CurrentBuilding != null;

        public bool IsCurrentlyTargetable => IsConscious && IsSpawned;

        public Vector3 CenterPoint => transform.position + Vector3.up;

        public bool IsPlayer => false;

        // Adding an NPC builds its parts and registers it with the NPCManager.
        protected internal override void Awake()
        {
            Add<NPCHealth>();
            Add<NPCMovement>();
            Add<NPCInventory>();
            Add<NPCScheduleManager>();
            Add<global::Il2CppScheduleOne.NPCs.Behaviour.NPCBehaviour>();
            Add<global::Il2CppScheduleOne.NPCs.Behaviour.IdleBehaviour>();
            Add<CombatBehaviour>();
            NPCManager.NPCRegistry.Add(this);
        }

        private void Add<T>() where T : Component
        {
            if (GetComponent<T>() == null) gameObject.AddComponent<T>();
        }

        // Takes a free seat: the vehicle holds fewer NPCs than its capacity. The NPC then rides at
        // the vehicle's position (NPCManager.Tick keeps it there).
        public void EnterVehicle(NetworkConnection conn, LandVehicle vehicle)
        {
            if (vehicle == null || IsInVehicle || vehicle.OccupantNPCs.Count(occupant => occupant != null) >= vehicle.Capacity) return;
            var seat = vehicle.OccupantNPCs.FindIndex(occupant => occupant == null);
            if (seat >= 0) vehicle.OccupantNPCs[seat] = this;
            else vehicle.OccupantNPCs.Add(this);
            CurrentVehicle = vehicle;
            Movement?.Stop();
            transform.position = vehicle.transform.position;
        }

        // Leaves the seat and stands 2 units to the vehicle's left.
        public void ExitVehicle()
        {
            var vehicle = CurrentVehicle;
            if (vehicle is null) return;
            var seat = vehicle.OccupantNPCs.IndexOf(this);
            if (seat >= 0) vehicle.OccupantNPCs[seat] = null;
            CurrentVehicle = null;
            if (vehicle != null) transform.position = vehicle.transform.position - vehicle.transform.right * 2f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVisible(bool visible) => isVisible = visible;

        // Leaves the building through its closest door, at the door's access point when it has one.
        public void ExitBuilding()
        {
            var building = CurrentBuilding;
            if (building == null) return;
            CurrentBuilding = null;
            var door = building.GetClosestDoor(transform.position, true);
            var exit = door == null ? building.transform : door.AccessPoint != null ? door.AccessPoint : door.transform;
            Movement?.Warp(exit.position);
        }

        // A hit lowers health by the impact's damage.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReceiveImpact(Impact impact)
        {
            if (impact == null || Health == null) return;
            Health.TakeDamage(impact.ImpactDamage);
        }
    }
}
