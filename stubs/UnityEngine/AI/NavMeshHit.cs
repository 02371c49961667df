// Stand-in for UnityEngine.AI.NavMeshHit: the result of a navigation mesh sample.
namespace UnityEngine.AI
{
    public partial struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
        public float distance;
    }
}
