// Stand-in for the Il2CppScheduleOne.NPCs types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.NPCs
{
    public partial class NPC : Il2CppFishNet.Object.NetworkBehaviour, Il2CppScheduleOne.Combat.ICombatTargetable { }
    public partial class NPCHealth : Il2CppFishNet.Object.NetworkBehaviour { }
    public partial class NPCMovement : Il2CppFishNet.Object.NetworkBehaviour { }
    public partial class NPCInventory : Il2CppFishNet.Object.NetworkBehaviour { }
    public partial class NPCScheduleManager : UnityEngine.MonoBehaviour { }
    public static partial class NPCManager { }
}
