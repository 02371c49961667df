// Stand-in for the Il2CppScheduleOne.EntityFramework types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.EntityFramework
{
    public partial class BuildableItem : Il2CppFishNet.Object.NetworkBehaviour { }
}
