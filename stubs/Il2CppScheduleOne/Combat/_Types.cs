// Stand-in for the Il2CppScheduleOne.Combat types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Combat
{
    public partial interface ICombatTargetable
    {
        bool IsCurrentlyTargetable { get; }
        UnityEngine.Vector3 CenterPoint { get; }
        Il2CppFishNet.Object.NetworkObject NetworkObject { get; }
        bool IsPlayer { get; }
    }
    public partial class Impact : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
    public partial class CombatBehaviour : Il2CppScheduleOne.NPCs.Behaviour.Behaviour { }
}
