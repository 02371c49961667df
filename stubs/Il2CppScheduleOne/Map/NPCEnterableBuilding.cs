// Stand-in for the game's NPCEnterableBuilding: a building NPCs go into, with its doors.
using UnityEngine;

namespace Il2CppScheduleOne.Map
{
    public partial class NPCEnterableBuilding
    {
        public StaticDoor[] Doors = new StaticDoor[0];

        // The door whose access point (or the door itself) is nearest; only usable ones when asked.
        public StaticDoor GetClosestDoor(Vector3 position, bool useableOnly)
        {
            StaticDoor best = null;
            var bestDistance = float.PositiveInfinity;
            foreach (var door in Doors)
            {
                if (door == null || useableOnly && !door.Usable) continue;
                var point = door.AccessPoint != null ? door.AccessPoint.position : door.transform.position;
                var distance = (point - position).sqrMagnitude;
                if (distance >= bestDistance) continue;
                best = door;
                bestDistance = distance;
            }
            return best;
        }
    }
}
