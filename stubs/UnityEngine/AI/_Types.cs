// Stand-in for the UnityEngine.AI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace UnityEngine.AI
{
    public static partial class NavMesh { }
    public partial struct NavMeshHit { }
    public partial class NavMeshPath { }
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
}
