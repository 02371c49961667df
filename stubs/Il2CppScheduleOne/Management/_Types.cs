// Stand-in for the Il2CppScheduleOne.Management types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Management
{
    public partial interface IConfigurable
    {
        EntityConfiguration Configuration { get; }
        EConfigurableType ConfigurableType { get; }
    }
    public partial class EntityConfiguration : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
    public partial class PackagerConfiguration : EntityConfiguration { public Il2CppScheduleOne.Employees.Employee packager; }
    public partial class CleanerConfiguration : EntityConfiguration { public Il2CppScheduleOne.Employees.Employee cleaner; }
    public enum EConfigurableType { Pot, PackagingStation, Botanist, Packager, Chemist, Cleaner }
    public static partial class ConfigurableType { }
    public partial class AdvancedTransitRoute { }
    public partial class ManagementWorldspaceCanvas : UnityEngine.MonoBehaviour { }
}
