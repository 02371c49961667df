// Stand-in for the game's SerializedAvatarObject: one worn piece, by item id and colour.
namespace Il2CppScheduleOne.Core.Avatar
{
    public partial class SerializedAvatarObject
    {
        public string ItemID;

        public Il2CppScheduleOne.Clothing.EClothingColor Color;
    }
}
