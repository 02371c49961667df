// Stand-in for the Il2CppScheduleOne.Persistence types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Persistence
{
    public partial class LoadManager : Il2CppScheduleOne.DevUtilities.Singleton<LoadManager> { }
    public partial class SaveManager : Il2CppScheduleOne.DevUtilities.Singleton<SaveManager> { }
}
