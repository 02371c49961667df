// Stand-in for a parking spot: where a vehicle lines up, how, and which vehicle holds it.
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace Il2CppScheduleOne.Map
{
    public partial class ParkingSpot
    {
        public Transform AlignmentPoint;

        public EParkingAlignment Alignment;

        // Set by LandVehicle.Park, cleared by ExitPark_Networked.
        public LandVehicle OccupantVehicle;
    }
}
