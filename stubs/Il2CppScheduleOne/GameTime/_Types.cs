// Stand-in for the Il2CppScheduleOne.GameTime types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.GameTime
{
    public partial class TimeManager : Il2CppScheduleOne.DevUtilities.NetworkSingleton<TimeManager> { }
}
