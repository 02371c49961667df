// Stand-in for the Il2CppFishNet.Managing types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppFishNet.Managing
{
    public partial class ServerManager : UnityEngine.MonoBehaviour { }
}
