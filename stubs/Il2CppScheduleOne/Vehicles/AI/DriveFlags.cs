// Stand-in for the agent's driving preferences.
namespace Il2CppScheduleOne.Vehicles.AI
{
    public partial class DriveFlags
    {
        public bool UseRoads;
        public bool IgnoreTrafficLights;
    }
}
