// Stand-in for the Il2CppPathfinding types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppPathfinding
{
    public partial struct GraphMask { }
    public partial class NNConstraint { }
    public partial class NNInfo { }
    public partial class GraphNode { }
}
