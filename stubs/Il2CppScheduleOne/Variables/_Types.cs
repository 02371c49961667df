// Stand-in for the Il2CppScheduleOne.Variables types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Variables
{
    public partial class VariableDatabase : Il2CppScheduleOne.DevUtilities.NetworkSingleton<VariableDatabase> { }
}
