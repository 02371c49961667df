// Stand-in for the Il2CppScheduleOne.Core.Avatar types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Core.Avatar
{
    public partial class Outfit : UnityEngine.ScriptableObject { }
    public partial class SerializedAvatarObject : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
}
