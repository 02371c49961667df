// Stand-in for the game's TimeManager: day count, time of day (HHMM) and sleeping to the next morning.
using Il2CppScheduleOne.NPCs;

namespace Il2CppScheduleOne.GameTime
{
    public partial class TimeManager
    {
        public const int WakeTime = 700;

        public int ElapsedDays;

        // Time of day as HHMM, e.g. 1830.
        public int CurrentTime = WakeTime;

        // Start inclusive, end exclusive; a start after the end wraps past midnight (2200 to 600).
        public bool IsCurrentTimeWithinRange(int start, int end) =>
            start <= end ? CurrentTime >= start && CurrentTime < end : CurrentTime >= start || CurrentTime < end;

        // The player sleeps: NPCs' sleep handling runs, and the next day starts at wake time.
        public void Sleep()
        {
            foreach (var npc in NPCManager.NPCRegistry.ToArray())
                if (npc != null) npc.Inventory?.OnSleepStart();
            ElapsedDays++;
            CurrentTime = WakeTime;
        }
    }
}
