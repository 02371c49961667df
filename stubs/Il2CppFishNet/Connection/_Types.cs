// Stand-in for the Il2CppFishNet.Connection types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppFishNet.Connection
{
    public partial class NetworkConnection { }
}
