// Stand-in for the Il2CppScheduleOne.Storage types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Storage
{
    public partial class StorageEntity : Il2CppFishNet.Object.NetworkBehaviour
    {
        public enum EAccessSettings { Closed, SinglePlayerOnly, Full }
        public Il2CppSystem.Collections.Generic.List<Il2CppScheduleOne.ItemFramework.ItemSlot> ItemSlots = new();
    }
}
