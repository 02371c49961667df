// Stand-in for the options of one navigation request.
namespace Il2CppScheduleOne.Vehicles.AI
{
    public partial class NavigationSettings
    {
        public bool ensureProximityToGraph;
        public bool teleportToGraphIfCalculationFails;
    }
}
