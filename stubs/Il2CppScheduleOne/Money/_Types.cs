// Stand-in for the Il2CppScheduleOne.Money types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Money
{
    public partial class MoneyManager : Il2CppScheduleOne.DevUtilities.NetworkSingleton<MoneyManager> { }
}
