// Stand-in for UnityEngine.RaycastHit: where a ray met a surface, the surface normal and the distance.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }
}
