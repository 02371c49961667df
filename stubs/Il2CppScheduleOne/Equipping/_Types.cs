// Stand-in for the Il2CppScheduleOne.Equipping types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Equipping
{
    public partial class Equippable : UnityEngine.MonoBehaviour { }
    public partial class Equippable_Viewmodel : Equippable { }
    public partial class Equippable_RangedWeapon : Equippable_Viewmodel { }
    public partial class Equippable_MeleeWeapon : Equippable_Viewmodel { }
}
