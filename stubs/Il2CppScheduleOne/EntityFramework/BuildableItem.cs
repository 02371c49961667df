// Stand-in for a placed item: its GUID and the name the player gives it in management.
namespace Il2CppScheduleOne.EntityFramework
{
    public partial class BuildableItem
    {
        public System.Guid GUID = System.Guid.NewGuid();

        // The name the player gave the item; empty when none.
        public string ManagementName = "";

        public string GetManagementName() => string.IsNullOrEmpty(ManagementName) ? gameObject.name : ManagementName;
    }
}
