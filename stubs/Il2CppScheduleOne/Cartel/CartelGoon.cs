// Stand-in for the game's CartelGoon: a pooled cartel NPC that is spawned, attacks and despawns.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Combat;

namespace Il2CppScheduleOne.Cartel
{
    public partial class CartelGoon
    {
        // Spawned into the world from the pool; an unspawned goon is not on the network either.
        public bool IsGoonSpawned;

        // A goon starts in the pool, unspawned and hidden.
        protected internal override void Awake()
        {
            base.Awake();
            NetworkObject.IsSpawned = false;
            isVisible = false;
        }

        // Back to the pool: combat stops and the body is hidden and unspawned.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn()
        {
            if (!IsGoonSpawned) return;
            IsGoonSpawned = false;
            Behaviour?.CombatBehaviour?.Disable();
            Movement?.Stop();
            SetVisible(false);
            NetworkObject.IsSpawned = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AttackEntity(ICombatTargetable target)
        {
            if (target?.NetworkObject == null) return;
            Behaviour?.CombatBehaviour?.SetTargetAndEnable_Server(target.NetworkObject);
        }
    }
}
