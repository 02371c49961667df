// Stand-in for UnityEngine.AI.NavMesh on a flat world: the walkable surface is the ground plane y = 0, so samples snap straight down (or up) to it and paths between ground points are straight lines.
namespace UnityEngine.AI
{
    public static partial class NavMesh
    {
        public const int AllAreas = -1;

        // How far above or below the ground a path's ends may lie and still count as on the surface.
        public static float PathEndTolerance = 2f;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var ground = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            var distance = Mathf.Abs(sourcePosition.y);
            if (areaMask == 0 || distance > maxDistance)
            {
                hit = new NavMeshHit { position = sourcePosition, hit = false, distance = float.PositiveInfinity };
                return false;
            }
            hit = new NavMeshHit { position = ground, hit = true, distance = distance };
            return true;
        }

        // Both ends must be on the surface (within PathEndTolerance of the ground); the path is then
        // complete, from one ground point to the other.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = System.Array.Empty<Vector3>();
            path.status = NavMeshPathStatus.PathInvalid;
            if (!SamplePosition(sourcePosition, out var start, PathEndTolerance, areaMask)
                || !SamplePosition(targetPosition, out var end, PathEndTolerance, areaMask)) return false;
            path.corners = new[] { start.position, end.position };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }
}
