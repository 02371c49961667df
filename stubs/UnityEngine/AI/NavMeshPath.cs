// Stand-in for UnityEngine.AI.NavMeshPath: the corners of a calculated path and whether it is complete.
namespace UnityEngine.AI
{
    public partial class NavMeshPath
    {
        public Vector3[] corners = System.Array.Empty<Vector3>();

        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }
}
