// Stand-in for the Il2CppScheduleOne.Cartel types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Cartel
{
    public partial class CartelGoon : Il2CppScheduleOne.NPCs.NPC { }
}
