// Stand-in for the Il2Cpp types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2Cpp
{
    public partial class AstarPath : UnityEngine.MonoBehaviour { }
}
