// Stand-in for the game's AvatarWeapon: the distances it is used at and the damage it does.
namespace Il2CppScheduleOne.AvatarFramework.Equipping
{
    public partial class AvatarWeapon
    {
        public float MinUseRange;

        public float MaxUseRange = 2f;

        public float Damage = 25f;
    }
}
