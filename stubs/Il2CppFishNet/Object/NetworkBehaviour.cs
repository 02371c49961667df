// Stand-in for FishNet's NetworkBehaviour: a behaviour with the NetworkObject of its game object.
namespace Il2CppFishNet.Object
{
    public partial class NetworkBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>() ?? gameObject.AddComponent<NetworkObject>();

        public bool IsSpawned => NetworkObject.IsSpawned;
    }

    public partial class NetworkObject
    {
        // Spawned unless a run marks it otherwise.
        public bool IsSpawned = true;
    }
}
