// Stand-in for the game's Equippable_RangedWeapon: the magazine item it loads and its size.
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.Equipping
{
    public partial class Equippable_RangedWeapon
    {
        public ItemDefinition Magazine;

        public int MagazineSize = 1;
    }
}
