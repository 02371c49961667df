// Stand-in for the Il2CppScheduleOne.Product types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Product
{
    public partial class ProductItemInstance : Il2CppScheduleOne.ItemFramework.QualityItemInstance { }
    public partial class PackagingDefinition : Il2CppScheduleOne.ItemFramework.StorableItemDefinition { }
}
