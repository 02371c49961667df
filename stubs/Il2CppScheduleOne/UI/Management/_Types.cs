// Stand-in for the Il2CppScheduleOne.UI.Management types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.UI.Management
{
    public partial class ManagementInterface : Il2CppScheduleOne.DevUtilities.Singleton<ManagementInterface> { }
    public partial class ConfigPanel : UnityEngine.MonoBehaviour { }
    public partial class PackagerConfigPanel : ConfigPanel { }
    public partial class CleanerConfigPanel : ConfigPanel { }
    public partial class SelectionInfoUI : UnityEngine.MonoBehaviour { }
}
