// Stand-in for the Il2CppScheduleOne.Employees types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Employees
{
    public partial class Employee : Il2CppScheduleOne.NPCs.NPC { }
    public partial class Packager : Employee, Il2CppScheduleOne.Management.IConfigurable { }
    public partial class Cleaner : Employee, Il2CppScheduleOne.Management.IConfigurable { }
    public partial class EmployeeHome : UnityEngine.MonoBehaviour { }
    public partial class EmployeeManager : Il2CppScheduleOne.DevUtilities.NetworkSingleton<EmployeeManager> { }
    public enum EEmployeeType { Botanist, Handler, Chemist, Cleaner }
}
