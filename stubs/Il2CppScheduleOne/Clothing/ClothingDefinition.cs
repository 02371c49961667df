// Stand-in for the game's ClothingDefinition: a clothing item kind that makes instances in a colour.
namespace Il2CppScheduleOne.Clothing
{
    public partial class ClothingDefinition
    {
        public ClothingInstance GetDefaultInstance(EClothingColor color) =>
            new() { Definition = this, Quantity = 1, Color = color };
    }
}
