// Stand-in for the Il2CppScheduleOne.Delivery types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Delivery
{
    public partial class LoadingDock : UnityEngine.MonoBehaviour { }
}
