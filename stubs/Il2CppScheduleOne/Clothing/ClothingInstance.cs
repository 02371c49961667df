// Stand-in for the game's ClothingInstance: a clothing item in a colour, as an avatar wears it.
using Il2CppScheduleOne.Core.Avatar;

namespace Il2CppScheduleOne.Clothing
{
    public partial class ClothingInstance
    {
        public EClothingColor Color;

        public SerializedAvatarObject GetSerializedAvatarObject() => new() { ItemID = ID, Color = Color };
    }
}
