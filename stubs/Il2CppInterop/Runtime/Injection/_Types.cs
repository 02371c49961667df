// Stand-in for the Il2CppInterop.Runtime.Injection types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppInterop.Runtime.Injection
{
    public static partial class ClassInjector { }
}
