// Stand-in for the Il2CppScheduleOne.Property types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Property
{
    public partial class Property : Il2CppFishNet.Object.NetworkBehaviour
    {
        public string PropertyCode = "";
        public string PropertyName = "";
        public Il2CppSystem.Collections.Generic.List<Il2CppScheduleOne.Employees.Employee> Employees = new();
        public int EmployeeCapacity = 10;
    }
    public partial class Business : Property { }
    public partial class LaunderingOperation { }
}
