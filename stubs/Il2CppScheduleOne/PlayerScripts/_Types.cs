// Stand-in for the Il2CppScheduleOne.PlayerScripts types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.PlayerScripts
{
    public partial class Player : Il2CppFishNet.Object.NetworkBehaviour, Il2CppScheduleOne.Combat.ICombatTargetable { }
}
