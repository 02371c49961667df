// Stand-in for the Il2CppScheduleOne.UI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.UI
{
    public partial class NotificationsManager : Il2CppScheduleOne.DevUtilities.Singleton<NotificationsManager> { }
}
