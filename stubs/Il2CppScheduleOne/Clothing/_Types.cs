// Stand-in for the Il2CppScheduleOne.Clothing types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Clothing
{
    public partial class ClothingDefinition : Il2CppScheduleOne.ItemFramework.StorableItemDefinition { }
    public partial class ClothingInstance : Il2CppScheduleOne.ItemFramework.StorableItemInstance { }
    public enum EClothingColor { White, LightGrey, DarkGrey, Charcoal, Black, Red, Crimson, Orange, Tan, Brown, Yellow, Lime, DarkGreen, Cyan, SkyBlue, Blue, Navy, Purple, Magenta, Pink }
}
