// Stand-in for the Il2CppScheduleOne types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne
{
    public static partial class GameInput { }
    public static partial class Registry { }
}
