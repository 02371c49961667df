// Stand-in for the game's Equippable_Viewmodel: a held item with the avatar weapon NPCs use for it.
using Il2CppScheduleOne.AvatarFramework.Equipping;

namespace Il2CppScheduleOne.Equipping
{
    public partial class Equippable_Viewmodel
    {
        public AvatarEquippable AvatarEquippable;
    }
}
