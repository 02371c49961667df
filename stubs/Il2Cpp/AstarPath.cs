// Stand-in for the vehicle pathfinding host: a list of road nodes and graph names that the world
// sets, and a nearest-node query over them.
using System.Collections.Generic;
using Il2CppPathfinding;
using UnityEngine;

namespace Il2Cpp
{
    public partial class AstarPath
    {
        // The live pathfinding host, set when it is added to its game object.
        public static AstarPath active;

        // Graph names by graph index; a node's GraphIndex points into this list.
        public List<string> GraphNames = new();

        // The road nodes of every graph.
        public List<GraphNode> Nodes = new();

        protected internal override void Awake() => active = this;

        // The nearest node that meets the constraint, or an NNInfo with a null node.
        public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            GraphNode best = null;
            var bestDistance = float.PositiveInfinity;
            foreach (var node in Nodes)
            {
                if (node == null || constraint != null && !constraint.Suitable(node)) continue;
                var distance = (node.position - position).sqrMagnitude;
                if (distance >= bestDistance) continue;
                bestDistance = distance;
                best = node;
            }
            return new NNInfo { node = best, position = best == null ? position : best.position };
        }
    }
}
