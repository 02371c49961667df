// Stand-in for the Il2CppInterop.Runtime.InteropTypes.Arrays types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public partial class Il2CppReferenceArray<T> : System.Collections.Generic.IEnumerable<T> { }
}
