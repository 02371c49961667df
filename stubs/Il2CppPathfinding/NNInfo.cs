// Stand-in for a nearest-node result: the node found (null when none) and its position.
using UnityEngine;

namespace Il2CppPathfinding
{
    public partial class NNInfo
    {
        public GraphNode node;

        public Vector3 position;
    }
}
