// Stand-in for the Il2CppScheduleOne.NPCs.Behaviour types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.NPCs.Behaviour
{
    public partial class NPCBehaviour : Il2CppFishNet.Object.NetworkBehaviour { }
    public partial class Behaviour : Il2CppFishNet.Object.NetworkBehaviour { }
    public partial class IdleBehaviour : Behaviour { }
}
