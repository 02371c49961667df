// Stand-in for the game's NPCMovement: movement is instant, so a destination puts the NPC there.
using UnityEngine;

namespace Il2CppScheduleOne.NPCs
{
    public partial class NPCMovement
    {
        // The last destination set and not yet stopped.
        public Vector3? CurrentDestination;

        // Moving while a destination is set that the NPC is not standing on.
        public bool IsMoving => CurrentDestination is { } destination && transform.position != destination;

        public void Warp(Vector3 position)
        {
            CurrentDestination = null;
            transform.position = position;
        }

        // Set by a run when the NPC's way is blocked: it keeps its destination but stays put.
        public bool Blocked;

        // An NPC seated in a vehicle does not walk.
        public void SetDestination(Vector3 position)
        {
            if (GetComponent<NPC>() is { IsInVehicle: true }) return;
            CurrentDestination = position;
            if (!Blocked) transform.position = position;
        }

        public void Stop() => CurrentDestination = null;
    }
}
