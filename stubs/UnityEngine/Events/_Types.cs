// Stand-in for the UnityEngine.Events types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace UnityEngine.Events
{
    public partial class UnityEvent { }
    public partial class UnityEvent<T> { }
}
