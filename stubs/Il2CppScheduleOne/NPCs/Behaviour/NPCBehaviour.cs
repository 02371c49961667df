// Stand-in for the game's NPCBehaviour: finds the behaviours of its NPC.
using Il2CppScheduleOne.Combat;

namespace Il2CppScheduleOne.NPCs.Behaviour
{
    public partial class NPCBehaviour
    {
        public CombatBehaviour CombatBehaviour => GetBehaviour<CombatBehaviour>();

        public T GetBehaviour<T>() where T : Behaviour => GetComponentInChildren<T>(true);
    }
}
