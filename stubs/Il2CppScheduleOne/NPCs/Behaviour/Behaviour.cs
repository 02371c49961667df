// Stand-in for the game's NPC Behaviour: one behaviour of an NPC, with whether it is active.
namespace Il2CppScheduleOne.NPCs.Behaviour
{
    public partial class Behaviour
    {
        public bool Active;

        public NPC Npc => GetComponentInParent<NPC>();
    }
}
