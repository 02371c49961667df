// Stand-in for a loading dock: its name, its parking lot and the vehicles that hold it.
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Vehicles;

namespace Il2CppScheduleOne.Delivery
{
    public partial class LoadingDock
    {
        public string Name = "";

        public ParkingLot Parking;

        // A vehicle left standing in the dock, and one that is using it now; set by the world.
        public LandVehicle StaticOccupant;
        public LandVehicle DynamicOccupant;
    }
}
