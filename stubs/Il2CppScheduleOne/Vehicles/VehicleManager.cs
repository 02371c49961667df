// Stand-in for the vehicle manager: the player-owned vehicles, a list a run fills.
using Il2CppSystem.Collections.Generic;

namespace Il2CppScheduleOne.Vehicles
{
    public partial class VehicleManager
    {
        public List<LandVehicle> PlayerOwnedVehicles = new();
    }
}
