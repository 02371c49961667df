// Stand-in for the Il2CppScheduleOne.Management.UI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Management.UI
{
    public partial class ObjectFieldUI : UnityEngine.MonoBehaviour { }
    public partial class ObjectListFieldUI : UnityEngine.MonoBehaviour { }
    public partial class RouteListFieldUI : UnityEngine.MonoBehaviour { }
}
