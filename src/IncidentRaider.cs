using System;
using System.Collections.Generic;
using HarmonyLib;
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.Cartel;
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.NPCs;
using S1API.Entities.Equippables;
using UnityEngine;

namespace CartelLogistics
{
    // Keep the already-spawned body from despawning while making the NPC's combat and movement
    // locally controlled.
    internal sealed class IncidentRaider
    {
        /// <summary>
        /// Keyed by the goon's native pointer. Adding the same goon twice while managed throws.
        /// </summary>
        private static readonly Dictionary<nint, IncidentRaider> Managed = new();
        private readonly nint _pointer;
        private readonly NPCScheduleManager _schedule;
        private readonly nint _schedulePointer;
        /// <summary>
        /// Captured at construction so Release restores the schedule only if it was running.
        /// </summary>
        private readonly bool _scheduleWasEnabled;
        private readonly CombatBehaviour _combat;
        private readonly AvatarWeapon _originalWeapon;
        private readonly Action _onDown;
        private bool _released;

        public CartelGoon Goon { get; }
        public bool Downed { get; private set; }
        /// <summary>
        /// Stays false once downed, even if the goon regains consciousness.
        /// </summary>
        public bool Active => Goon != null && Goon.IsGoonSpawned && Goon.IsConscious && !Downed;
        public float RemoveAt { get; set; }

        public IncidentRaider(CartelGoon goon)
        {
            Goon = goon;
            _pointer = goon.Pointer;
            _schedule = goon.GetComponentInChildren<NPCScheduleManager>(true);
            _schedulePointer = _schedule == null ? 0 : _schedule.Pointer;
            _scheduleWasEnabled = _schedule != null && _schedule.ScheduleEnabled;
            _combat = goon.Behaviour?.CombatBehaviour;
            _originalWeapon = _combat?._defaultWeapon;
            // Kept as one delegate so RemoveListener receives the same instance that was added.
            _onDown = CheckHealth;
        }

        public void Start(Vector3 position, string gunPath)
        {
            Managed.Add(_pointer, this);
            // The schedule is disabled so it cannot move the goon away from the warp point.
            if (_schedule != null) { IncidentGoonSchedule.Managed.Add(_schedule.Pointer); _schedule.DisableSchedule(); }
            // Own the death/KO event from spawn until release, rather than depending on fight timing.
            S1API.Utils.EventHelper.AddListener(_onDown, Goon.Health.onDieOrKnockedOut);
            if (Goon.isInBuilding) Goon.ExitBuilding();
            Goon.SetVisible(true);
            Goon.Movement.Warp(position);
            if (_combat != null)
            {
                var gun = gunPath == null ? null : UnityEngine.Resources.Load<GameObject>(gunPath)?.GetComponent<AvatarRangedWeapon>();
                // With no gun path or a failed load, the original weapon is kept only if it is
                // melee. Otherwise the default weapon is set to null.
                _combat.SetDefaultWeapon(gun != null ? gun : _originalWeapon?.TryCast<AvatarMeleeWeapon>());
            }
        }

        // When the body drops, combat stops. Keep the corpse visible until the raider is released.
        public void CheckHealth()
        {
            if (Goon == null || !Goon.IsGoonSpawned) return;
            if (Goon.Health.IsDead || Goon.Health.IsKnockedOut || !Goon.IsConscious)
            {
                Downed = true;
                if (_combat != null && _combat.Active) _combat.Disable();
            }
            // RemoteCall fleeing hides displayed NPCs. Restore the corpse without making
            // this lifetime guard disabled; attacks remain blocked by Downed.
            if (!Goon.isVisible) Goon.SetVisible(true);
        }

        private void StopFighting()
        {
            if (_combat != null && _combat.Active) _combat.Disable();
            Goon.Movement.Stop();
        }

        public void Release()
        {
            // Idempotent, so later calls do nothing.
            if (_released) return;
            _released = true;
            // Removed before Despawn, because while the goon is registered the Despawn and hide
            // prefixes would block the call.
            Managed.Remove(_pointer);
            if (_schedulePointer != 0) IncidentGoonSchedule.Managed.Remove(_schedulePointer);
            if (Goon == null) return;
            // Release must not leave this S1API callback attached to the pooled Cartel goon.
            S1API.Utils.EventHelper.RemoveListener(_onDown, Goon.Health.onDieOrKnockedOut);
            if (Goon.IsGoonSpawned)
            {
                StopFighting();
                // The original weapon is restored before despawn so the pooled goon does not keep
                // the raider gun.
                if (_combat != null) _combat.SetDefaultWeapon(_originalWeapon);
                Goon.Despawn();
            }
            if (_schedule != null && _scheduleWasEnabled) _schedule.EnableSchedule();
        }

        internal static bool KeepsBody(nint pointer) => Managed.ContainsKey(pointer);
        /// <summary>
        /// NPCs that are not managed are never restricted.
        /// </summary>
        internal static bool CanFight(NPC npc) => !Managed.TryGetValue(npc.Pointer, out var raider) || raider.Active;
    }

    internal static class RaiderLoadout
    {
        /// <summary>
        /// A null result means unarmed. With shotgunChance 20, weapon rolls 20 and 25 give a
        /// revolver, while rolls 21 to 24 give an M1911.
        /// </summary>
        public static string Choose(int armedChance, int shotgunChance, int armedRoll, int weaponRoll)
        {
            if (armedRoll >= armedChance) return null;
            if (weaponRoll < shotgunChance) return EquippablePath.PumpShotgun.ToString();
            // Spacing preserves the configured frequencies while preventing runs of revolvers.
            return (weaponRoll - shotgunChance) % 5 != 0 ? EquippablePath.M1911.ToString() : EquippablePath.Revolver.ToString();
        }
    }

    [HarmonyPatch(typeof(CartelGoon), nameof(CartelGoon.Despawn))]
    internal static class KeepIncidentGoonSpawned
    {
        private static bool Prefix(CartelGoon __instance) => !IncidentRaider.KeepsBody(__instance.Pointer);
    }

    [HarmonyPatch(typeof(NPC), nameof(NPC.SetVisible))]
    internal static class KeepIncidentGoonVisible
    {
        // Hidden bodies can be made visible, but never hidden while still claimed by this client's incident.
        private static bool Prefix(NPC __instance, bool __0) => __0 || !IncidentRaider.KeepsBody(__instance.Pointer);
    }

    // Once the body has dropped, a raider no longer starts attacks. Healthy timing/AI remain unchanged.
    [HarmonyPatch(typeof(CartelGoon), nameof(CartelGoon.AttackEntity))]
    internal static class DownedIncidentGoonAttack
    {
        private static bool Prefix(CartelGoon __instance) => IncidentRaider.CanFight(__instance);
    }
}
