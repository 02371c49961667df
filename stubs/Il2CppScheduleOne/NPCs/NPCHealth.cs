// Stand-in for the game's NPCHealth: hit points, death and knock-out, and the events they fire.
using UnityEngine.Events;

namespace Il2CppScheduleOne.NPCs
{
    public partial class NPCHealth
    {
        public float MaxHealth = 100f;

        public float Health = 100f;

        public bool IsDead;

        public bool IsKnockedOut;

        public UnityEvent onDie = new();

        public UnityEvent onDieOrKnockedOut = new();

        // Health reaching 0 kills the NPC, or knocks it out when the damage is not lethal.
        public void TakeDamage(float damage, bool isLethal = true)
        {
            if (IsDead || damage <= 0f) return;
            Health = System.Math.Max(0f, Health - damage);
            if (Health > 0f) return;
            if (isLethal)
            {
                IsDead = true;
                IsKnockedOut = false;
                onDie.Invoke();
                onDieOrKnockedOut.Invoke();
            }
            else if (!IsKnockedOut)
            {
                IsKnockedOut = true;
                onDieOrKnockedOut.Invoke();
            }
        }

        // Full health, alive and awake again.
        public void Revive()
        {
            Health = MaxHealth;
            IsDead = false;
            IsKnockedOut = false;
        }
    }
}
