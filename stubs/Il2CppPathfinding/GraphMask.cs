// Stand-in for a graph mask: one bit per graph index of the active pathfinding host.
namespace Il2CppPathfinding
{
    public partial struct GraphMask
    {
        public int value;

        public GraphMask(int value) => this.value = value;

        public static GraphMask everything => new(-1);

        // The mask of the named graph of the active host, 0 when the graph is unknown.
        public static GraphMask FromGraphName(string graphName)
        {
            var host = Il2Cpp.AstarPath.active;
            var index = host == null ? -1 : host.GraphNames.IndexOf(graphName);
            return new GraphMask(index < 0 || index > 31 ? 0 : 1 << index);
        }

        public bool Contains(uint graphIndex) => graphIndex < 32 && (value >> (int)graphIndex & 1) != 0;

        public static implicit operator int(GraphMask mask) => mask.value;
    }
}
