// Stand-in for the game's StaticDoor: a building door with the point NPCs stand at to use it.
using UnityEngine;

namespace Il2CppScheduleOne.Map
{
    public partial class StaticDoor
    {
        public Transform AccessPoint;

        public bool Usable = true;
    }
}
