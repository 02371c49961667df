// Stand-in for a road node of a pathfinding graph: its position, walkable flag and graph index.
using UnityEngine;

namespace Il2CppPathfinding
{
    public partial class GraphNode
    {
        public Vector3 position;

        public bool Walkable = true;

        // Index into AstarPath.GraphNames.
        public uint GraphIndex;
    }
}
