// Stand-in for the Il2CppFishNet.Object types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppFishNet.Object
{
    public partial class NetworkBehaviour : UnityEngine.MonoBehaviour { }
    public partial class NetworkObject : UnityEngine.MonoBehaviour { }
}
