// Stand-in for the Il2CppScheduleOne.Vehicles types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Vehicles
{
    public partial class LandVehicle : Il2CppFishNet.Object.NetworkBehaviour
    {
        public System.Guid GUID = System.Guid.NewGuid();
        public int Capacity = 2;
        public System.Collections.Generic.List<Il2CppScheduleOne.NPCs.NPC> OccupantNPCs = new();
        public int CurrentPlayerOccupancy;
        public Il2CppScheduleOne.Storage.StorageEntity Storage;
    }
    public partial class VehicleManager : Il2CppScheduleOne.DevUtilities.NetworkSingleton<VehicleManager> { }
    public partial class VehicleRecoveryPoint : UnityEngine.MonoBehaviour { }
    public partial struct ParkData { }
    public enum EParkingAlignment { FrontToKerb, RearToKerb }
}
