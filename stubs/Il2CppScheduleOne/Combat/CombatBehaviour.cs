// Stand-in for the game's CombatBehaviour: an NPC fighting one target, closing to weapon range and shooting.
using System.Runtime.CompilerServices;
using Il2CppFishNet.Object;
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.NPCs;
using UnityEngine;

namespace Il2CppScheduleOne.Combat
{
    public partial class CombatBehaviour
    {
        // Unarmed NPCs close to this distance.
        public const float UnarmedRange = 1.5f;

        public ICombatTargetable Target;

        // The weapon in hand: a copy of an asset, held under the NPC.
        public AvatarWeapon currentWeapon;

        // The weapon asset taken up whenever combat is enabled.
        public AvatarWeapon _defaultWeapon;

        private float _targetSeenAt = float.NegativeInfinity;

        // The target was seen during the current frame.
        public bool IsTargetImmediatelyVisible => Target != null && _targetSeenAt >= Time.time;

        public void SetDefaultWeapon(AvatarWeapon weapon) => _defaultWeapon = weapon;

        public void SetWeapon(string assetPath) => Equip(Resources.Load<GameObject>(assetPath)?.GetComponent<AvatarWeapon>());

        public void ClearWeapon()
        {
            if (currentWeapon != null) Object.Destroy(currentWeapon.gameObject);
            currentWeapon = null;
        }

        private void Equip(AvatarWeapon asset)
        {
            ClearWeapon();
            if (asset != null) currentWeapon = Object.Instantiate(asset, transform);
        }

        // Targets the object's combat target and starts fighting it with the default weapon.
        public void SetTargetAndEnable_Server(NetworkObject target)
        {
            var targetable = target == null ? null : target.GetComponent<ICombatTargetable>();
            if (targetable == null) return;
            if (!ReferenceEquals(targetable, Target)) _targetSeenAt = float.NegativeInfinity;
            Target = targetable;
            Active = true;
            if (currentWeapon == null || _defaultWeapon == null || currentWeapon.AssetPath != _defaultWeapon.AssetPath) Equip(_defaultWeapon);
        }

        public void Disable()
        {
            Active = false;
            Target = null;
            ClearWeapon();
        }

        public void MarkPlayerVisible() => _targetSeenAt = Time.time;

        public void SetWeaponRaised(bool raised)
        {
            if (currentWeapon is AvatarRangedWeapon ranged) ranged.IsRaised = raised;
        }

        // The stock destination choice: a point between the weapon's minimum and maximum range
        // from the target, on the NPC's side of it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDestination()
        {
            var npc = Npc;
            if (npc == null || Target == null) return;
            var weapon = currentWeapon;
            var range = weapon == null ? UnarmedRange : (weapon.MinUseRange + weapon.MaxUseRange) / 2f;
            var target = Target.CenterPoint;
            var away = npc.transform.position - target;
            away.y = 0f;
            var point = target + (away.sqrMagnitude > 1E-4f ? away.normalized : Vector3.forward) * range;
            point.y = npc.transform.position.y;
            npc.Movement?.SetDestination(point);
        }

        // Fires the raised ranged weapon: the target takes an impact of the weapon's damage.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Shoot()
        {
            if (currentWeapon is not AvatarRangedWeapon ranged || Target == null || !ranged.CanShoot()) return false;
            ranged.Fire();
            var impact = new Impact { ImpactSource = Npc?.NetworkObject, ImpactDamage = ranged.Damage };
            var victim = Target.NetworkObject == null ? null : Target.NetworkObject.GetComponent<NPC>();
            if (victim != null) victim.ReceiveImpact(impact);
            return true;
        }

        public void OnActiveTick()
        {
            if (!Active || Npc == null) return;
            if (Target == null || !Target.IsCurrentlyTargetable)
            {
                Disable();
                return;
            }
            if (!InRange()) SetDestination();
            if (!InRange() || currentWeapon is not AvatarRangedWeapon ranged || !ranged.IsTargetInLoS(Target)) return;
            MarkPlayerVisible();
            if (!ranged.IsRaised) SetWeaponRaised(true);
            if (ranged.CanShoot()) Shoot();
        }

        private bool InRange()
        {
            if (currentWeapon == null) return false;
            var distance = Vector3.Distance(Npc.transform.position, Target.CenterPoint);
            return distance >= currentWeapon.MinUseRange && distance <= currentWeapon.MaxUseRange;
        }
    }
}
