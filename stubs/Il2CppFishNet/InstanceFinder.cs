// Stand-in for FishNet's InstanceFinder and connections: whether this machine is the host, and the
// server's client connections, all set up by a run.
namespace Il2CppFishNet
{
    public static partial class InstanceFinder
    {
        public static bool IsHost;

        public static Managing.ServerManager ServerManager => Managing.ServerManager.Current;
    }
}

namespace Il2CppFishNet.Managing
{
    public partial class ServerManager
    {
        internal static ServerManager Current;

        public Il2CppSystem.Collections.Generic.Dictionary<int, Connection.NetworkConnection> Clients = new();

        protected internal override void Awake() => Current = this;
    }
}

namespace Il2CppFishNet.Connection
{
    public partial class NetworkConnection
    {
        public int ClientId;

        public bool IsHost;
    }
}
