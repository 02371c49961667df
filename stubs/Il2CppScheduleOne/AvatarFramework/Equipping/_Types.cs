// Stand-in for the Il2CppScheduleOne.AvatarFramework.Equipping types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.AvatarFramework.Equipping
{
    public partial class AvatarEquippable : UnityEngine.MonoBehaviour { }
    public partial class AvatarWeapon : AvatarEquippable { }
    public partial class AvatarRangedWeapon : AvatarWeapon { }
    public partial class AvatarMeleeWeapon : AvatarWeapon { }
}
