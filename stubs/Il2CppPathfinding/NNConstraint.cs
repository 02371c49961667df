// Stand-in for a nearest-node constraint: the graphs to search and whether nodes must be walkable.
namespace Il2CppPathfinding
{
    public partial class NNConstraint
    {
        public GraphMask graphMask = GraphMask.everything;

        // When true only walkable nodes are accepted.
        public bool walkable = true;

        public bool Suitable(GraphNode node) => (!walkable || node.Walkable) && graphMask.Contains(node.GraphIndex);
    }
}
