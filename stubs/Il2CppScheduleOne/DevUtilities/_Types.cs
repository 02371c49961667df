// Stand-in for the Il2CppScheduleOne.DevUtilities types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.DevUtilities
{
    public partial class Singleton<T> : UnityEngine.MonoBehaviour where T : Singleton<T> { }
    public partial class NetworkSingleton<T> : Il2CppFishNet.Object.NetworkBehaviour where T : NetworkSingleton<T> { }
}
