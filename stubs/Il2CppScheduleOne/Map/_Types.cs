// Stand-in for the Il2CppScheduleOne.Map types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Map
{
    public partial class ParkingLot : UnityEngine.MonoBehaviour { }
    public partial class ParkingSpot : UnityEngine.MonoBehaviour { }
    public partial class NPCEnterableBuilding : UnityEngine.MonoBehaviour { }
    public partial class StaticDoor : UnityEngine.MonoBehaviour { }
}
