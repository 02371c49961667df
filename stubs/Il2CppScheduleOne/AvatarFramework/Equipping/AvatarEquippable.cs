// Stand-in for the game's AvatarEquippable: an item an avatar holds, known by its asset path.
namespace Il2CppScheduleOne.AvatarFramework.Equipping
{
    public partial class AvatarEquippable
    {
        public string AssetPath = "";
    }
}
