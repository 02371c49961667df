// Stand-in for the game's Impact: one hit, with who dealt it and how much damage it does.
using Il2CppFishNet.Object;

namespace Il2CppScheduleOne.Combat
{
    public partial class Impact
    {
        public NetworkObject ImpactSource;

        public float ImpactDamage;
    }
}
