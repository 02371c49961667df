// Stand-in for the Il2CppInterop.Runtime types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppInterop.Runtime
{
    public static partial class Il2CppType { }
}
