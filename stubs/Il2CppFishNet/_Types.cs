// Stand-in for the Il2CppFishNet types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppFishNet
{
    public static partial class InstanceFinder { }
}
