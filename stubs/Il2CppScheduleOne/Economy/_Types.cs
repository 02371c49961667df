// Stand-in for the Il2CppScheduleOne.Economy types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.Economy
{
    public partial class Dealer : Il2CppScheduleOne.NPCs.NPC { }
}
