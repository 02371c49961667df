// Stand-in for the Il2CppScheduleOne.Persistence.Datas types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Persistence.Datas
{
    public partial class ItemSet { }
}
