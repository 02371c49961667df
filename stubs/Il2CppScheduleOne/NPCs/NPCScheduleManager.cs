// Stand-in for the game's NPCScheduleManager: whether the NPC's daily schedule runs.
using System.Runtime.CompilerServices;

namespace Il2CppScheduleOne.NPCs
{
    public partial class NPCScheduleManager
    {
        public bool ScheduleEnabled = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableSchedule() => ScheduleEnabled = true;

        public void DisableSchedule() => ScheduleEnabled = false;
    }
}
