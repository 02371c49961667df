// Stand-in for the Il2CppScheduleOne.Levelling types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Levelling
{
    public partial class LevelManager : Il2CppScheduleOne.DevUtilities.NetworkSingleton<LevelManager> { }
    public enum ERank { Street_Rat, Hoodlum, Peddler, Hustler, Bagman, Enforcer, Shot_Caller, Block_Boss, Underlord, Baron, Kingpin }
}
