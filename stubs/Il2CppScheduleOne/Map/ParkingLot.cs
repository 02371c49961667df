// Stand-in for a parking lot: its GUID, entry point and spots.
using Il2CppSystem.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.Map
{
    public partial class ParkingLot
    {
        public System.Guid GUID = System.Guid.NewGuid();

        // Where vehicles drive in and out; may be null.
        public Transform EntryPoint;

        public List<ParkingSpot> ParkingSpots = new();
    }
}
