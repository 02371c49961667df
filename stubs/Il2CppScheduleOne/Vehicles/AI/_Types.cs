// Stand-in for the Il2CppScheduleOne.Vehicles.AI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Vehicles.AI
{
    public partial class VehicleAgent : UnityEngine.MonoBehaviour { public enum ENavigationResult { Failed, Complete, Stopped } }
    public partial class DriveFlags { }
    public partial class NavigationSettings { }
    public partial class VehiclePath { }
}
