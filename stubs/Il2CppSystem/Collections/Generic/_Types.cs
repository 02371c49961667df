// Stand-in for the Il2CppSystem.Collections.Generic types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppSystem.Collections.Generic
{
    public partial class List<T> : System.Collections.Generic.List<T> { }
    public partial class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }
}
