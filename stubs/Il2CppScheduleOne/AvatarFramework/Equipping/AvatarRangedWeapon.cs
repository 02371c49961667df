// Stand-in for the game's AvatarRangedWeapon: raised or not, a pause between shots, and a line of sight that buildings block.
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.NPCs;
using UnityEngine;

namespace Il2CppScheduleOne.AvatarFramework.Equipping
{
    public partial class AvatarRangedWeapon
    {
        public bool IsRaised;

        public float TimeBetweenShots = 0.5f;

        public float LastShotTime = float.NegativeInfinity;

        public bool CanShoot() => IsRaised && Time.time - LastShotTime >= TimeBetweenShots;

        internal void Fire() => LastShotTime = Time.time;

        // Neither the holder nor a target NPC may be inside a building.
        public bool IsTargetInLoS(ICombatTargetable target)
        {
            if (target == null || !target.IsCurrentlyTargetable) return false;
            var holder = GetComponentInParent<NPC>();
            if (holder != null && holder.isInBuilding) return false;
            var victim = target.NetworkObject == null ? null : target.NetworkObject.GetComponent<NPC>();
            return victim == null || !victim.isInBuilding;
        }
    }
}
