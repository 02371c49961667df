// Stand-in for the game's NPCManager: the registry of every NPC, and the host frame's NPC tick.
using System.Linq;
using Il2CppScheduleOne.Employees;

namespace Il2CppScheduleOne.NPCs
{
    public static partial class NPCManager
    {
        public static Il2CppSystem.Collections.Generic.List<NPC> NPCRegistry = new();

        // One NPC frame: riders follow their vehicle; a conscious NPC fights while its combat is
        // active, else an employee works, and an NPC with nothing to do runs its idle behaviour.
        public static void Tick()
        {
            foreach (var npc in NPCRegistry.ToArray())
            {
                if (npc == null) continue;
                if (npc.CurrentVehicle != null) npc.transform.position = npc.CurrentVehicle.transform.position;
                if (!npc.IsConscious || !npc.IsSpawned) continue;
                var behaviour = npc.Behaviour;
                var combat = behaviour?.CombatBehaviour;
                if (combat != null && combat.Active)
                {
                    combat.OnActiveTick();
                    continue;
                }
                if (npc is Employee employee && employee.Tick()) continue;
                var idle = behaviour?.GetBehaviour<Behaviour.IdleBehaviour>();
                if (idle != null && idle.Active && !npc.IsInVehicle) idle.OnActiveTick();
            }
        }
    }
}
