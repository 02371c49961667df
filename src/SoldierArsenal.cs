using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Il2CppFishNet;
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.Equipping;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.NPCs.Behaviour;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.Persistence.Datas;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace CartelLogistics;

/// <summary>
/// Weapon and ammunition rules for soldiers, read straight from the carried item slots. Nothing
/// here changes a slot unless the move or spend can be checked afterwards.
/// </summary>
internal static class SoldierArsenal
{
    internal sealed record Weapon(
        ItemSlot Slot,
        AvatarWeapon Asset,
        Equippable_RangedWeapon? Ranged)
    {
        /// <summary>
        /// This is null for melee weapons and for ranged weapons without a magazine, and AmmoSlots
        /// then yields nothing.
        /// </summary>
        public string AmmoId => Ranged?.Magazine?.ID;
    }

    private static AvatarMeleeWeapon? _npcClub;

    /// <summary>Prefers a ranged weapon that can fire, unless a melee weapon is carried and the
    /// target is closer than the ranged weapon's minimum range.</summary>
    internal static Weapon? SelectWeapon(Il2CppSystem.Collections.Generic.List<ItemSlot> inventory,
        float distance)
    {
        var weapons = Weapons(inventory).ToList();
        var melee = weapons.FirstOrDefault(weapon => weapon.Ranged == null);
        // The && terms bind before ??, so melee is the fallback whenever no ranged weapon can
        // fire. With a melee weapon carried, a 2 m target and a MinUseRange of 5, the melee weapon
        // is chosen. Without melee, range is ignored. The result is null when nothing is usable.
        return weapons.FirstOrDefault(weapon =>
            weapon.Ranged != null &&
            (melee == null || distance >= weapon.Asset.MinUseRange) && CanFire(weapon, inventory)) ??
            melee;
    }

    // Cached baton asset, used for melee items that have no avatar weapon of their own.
    private static AvatarMeleeWeapon? NpcClub()
    {
        // Unity's == also treats a destroyed asset as null, so the baton is loaded again then. A
        // failed load is retried on the next call.
        if (_npcClub == null)
            _npcClub = Resources.Load<GameObject>("Avatar/Equippables/Baton")
                ?.GetComponent<AvatarMeleeWeapon>();
        return _npcClub;
    }

    /// <summary>
    /// &amp;&amp; binds before ||. A single loaded weapon with rounds left can fire, or else any
    /// carried ammunition slot that a round can be spent from.
    /// </summary>
    private static bool CanFire(Weapon weapon,
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory) =>
        weapon.Slot.Quantity == 1 && Cargo.CanTake(weapon.Slot) &&
         (weapon.Slot.ItemInstance?.TryCast<IntegerItemInstance>()?.Value ?? 0) > 0 ||
         AmmoSlots(inventory, weapon.AmmoId).Any(slot => CanSpendRound(slot, inventory));

    /// <summary>Takeable slots holding the given ammunition that still have rounds left.</summary>
    private static IEnumerable<ItemSlot> AmmoSlots(
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory, string id)
    {
        if (string.IsNullOrEmpty(id)) yield break;
        // An item without a round count counts as having one round left.
        foreach (var slot in inventory)
            if (Cargo.CanTake(slot) && slot.ItemInstance?.ID == id &&
                (slot.ItemInstance.TryCast<IntegerItemInstance>()?.Value ?? 1) > 0) yield return slot;
    }

    /// <summary>A rack slot to move one item from: a weapon of a kind not yet carried, otherwise
    /// ammunition while the carried rounds are below the larger of four and the magazine size.</summary>
    internal static ItemSlot? FindRestockSlot(Il2CppSystem.Collections.Generic.List<ItemSlot> rack,
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory)
    {
        var inventoryWeapons = Weapons(inventory).ToList();
        var ranged = inventoryWeapons.FirstOrDefault(weapon => weapon.Ranged != null);
        var needsMelee = !inventoryWeapons.Any(weapon => weapon.Ranged == null);
        // Weapons come first. A ranged weapon is only taken when none is carried, and a melee
        // weapon only when no melee is carried.
        foreach (var weapon in Weapons(rack))
            if ((weapon.Ranged == null ? needsMelee : ranged == null) &&
                CanReceiveOne(weapon.Slot, inventory) != null) return weapon.Slot;
        if (ranged == null) return null;
        var carried = AmmoSlots(inventory, ranged.AmmoId).Sum(CountRounds);
        // With a magazine size of 12 the target is 12 rounds. With a size of 2 it is 4.
        var want = Math.Max(4, ranged.Ranged!.MagazineSize);
        return carried >= want ? null : AmmoSlots(rack, ranged.AmmoId)
            .FirstOrDefault(slot => CanReceiveOne(slot, inventory) != null);
    }

    /// <summary>
    /// Three magazines of 10 rounds count as 30. An item without a round count counts as one.
    /// </summary>
    private static int CountRounds(ItemSlot slot) => slot.Quantity *
        (slot.ItemInstance?.TryCast<IntegerItemInstance>()?.Value ?? 1);

    // A carried slot that can take one item from the source; loaded magazines only go into
    // empty slots.
    private static ItemSlot? CanReceiveOne(ItemSlot source,
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory)
    {
        if (!Cargo.CanTake(source)) return null;
        // The source slot itself is skipped. An item with a round count only goes into an empty
        // slot, so it is never stacked onto another.
        foreach (ItemSlot target in inventory)
            if (target.Pointer != source.Pointer && !target.IsLocked && !target.IsRemovalLocked &&
                !target.IsAddLocked && target.GetCapacityForItem(source.ItemInstance, true) >= 1 &&
                (source.ItemInstance.TryCast<IntegerItemInstance>() == null ||
                 target.ItemInstance == null)) return target;
        return null;
    }

    internal static bool TryMoveOne(ItemSlot source,
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory)
    {
        ItemSlot target = CanReceiveOne(source, inventory);
        if (target == null) return false;
        // This keeps a copy of what the target held, so the target can be put back if either half
        // of the move fails.
        ItemInstance old = target.ItemInstance?.GetCopy(target.Quantity);
        int previousTarget = target.Quantity;
        target.AddItem(source.ItemInstance.GetCopy(1));
        // Anything but exactly one more item counts as a failure. The target is only restored if
        // its quantity actually changed.
        if (target.Quantity != previousTarget + 1)
        {
            if (target.Quantity != previousTarget) target.SetStoredItem(old);
            return false;
        }

        int expectedSource = source.Quantity - 1;
        // The finally block restores the target even when SetQuantity throws, so the moved item is
        // never duplicated.
        try { source.SetQuantity(expectedSource); }
        finally
        {
            if (source.Quantity != expectedSource) target.SetStoredItem(old);
        }
        return source.Quantity == expectedSource;
    }

    /// <summary>Spends one round for the carried ranged weapon with the given asset path: from a
    /// single loaded weapon first, then from carried ammunition. A stacked multi-round magazine
    /// is split into an empty slot, and the split is undone if the source cannot be reduced.</summary>
    internal static bool TrySpendRound(Il2CppSystem.Collections.Generic.List<ItemSlot> inventory,
        string weaponPath)
    {
        Weapon? weapon = Weapons(inventory).FirstOrDefault(candidate =>
            candidate.Ranged != null && candidate.Asset.AssetPath == weaponPath);
        if (weapon == null) return false;
        IntegerItemInstance? held = weapon.Slot.ItemInstance?.TryCast<IntegerItemInstance>();
        if (weapon.Slot.Quantity == 1 && held != null && held.Value > 0 &&
            Cargo.CanTake(weapon.Slot))
            return SetRoundCount(weapon.Slot, held, held.Value - 1);
        foreach (ItemSlot source in AmmoSlots(inventory, weapon.AmmoId))
        {
            IntegerItemInstance load = source.ItemInstance?.TryCast<IntegerItemInstance>();
            // A single-round or uncounted item is spent by removing one item from the stack.
            if (load == null || load.Value == 1)
            {
                int expected = source.Quantity - 1;
                source.SetQuantity(expected);
                return source.Quantity == expected;
            }
            // A lone magazine has its count lowered in place.
            if (source.Quantity == 1) return SetRoundCount(source, load, load.Value - 1);
            ItemSlot emptyTarget = EmptySlotFor(inventory, load);
            if (emptyTarget == null) continue;
            // Splitting a stack of three 10-round magazines leaves a 9-round magazine in the empty
            // slot and two 10-round magazines in the source.
            var spent = load.GetCopy(1).Cast<IntegerItemInstance>();
            spent.SetValue(load.Value - 1);
            emptyTarget.SetStoredItem(spent);
            if (emptyTarget.ItemInstance?.TryCast<IntegerItemInstance>()?.Value != spent.Value)
                return false;
            int expectedSource = source.Quantity - 1;
            try { source.SetQuantity(expectedSource); }
            finally
            {
                // If the source stack was not reduced, the split copy is cleared so no round is
                // gained.
                if (source.Quantity != expectedSource) emptyTarget.SetStoredItem(null);
            }
            return source.Quantity == expectedSource;
        }
        return false;
    }

    // A stacked multi-round magazine needs an empty compatible slot to split into.
    private static bool CanSpendRound(ItemSlot slot,
        Il2CppSystem.Collections.Generic.List<ItemSlot> inventory)
    {
        var load = slot.ItemInstance?.TryCast<IntegerItemInstance>();
        return load == null || load.Value <= 1 || slot.Quantity == 1 ||
            EmptySlotFor(inventory, load) != null;
    }

    private static ItemSlot EmptySlotFor(Il2CppSystem.Collections.Generic.List<ItemSlot> inventory,
        ItemInstance item)
    {
        foreach (ItemSlot target in inventory)
            if (target.ItemInstance == null && !target.IsLocked && !target.IsAddLocked &&
                !target.IsRemovalLocked && target.GetCapacityForItem(item, true) >= 1) return target;
        return null;
    }

    // Stores a single copy with the given round count and checks that the slot took it.
    private static bool SetRoundCount(ItemSlot slot, IntegerItemInstance item, int rounds)
    {
        IntegerItemInstance spent = item.GetCopy(1).Cast<IntegerItemInstance>();
        spent.SetValue(rounds);
        slot.SetStoredItem(spent);
        return slot.ItemInstance?.TryCast<IntegerItemInstance>()?.Value == rounds;
    }

    private static IEnumerable<Weapon> Weapons(
        Il2CppSystem.Collections.Generic.List<ItemSlot> slots)
    {
        foreach (var slot in slots)
        {
            var item = slot?.ItemInstance;
            var equippable = item?.Definition?.Equippable?.TryCast<Equippable_Viewmodel>();
            if (equippable == null) continue;
            var ranged = equippable.TryCast<Equippable_RangedWeapon>();
            AvatarWeapon? asset = ranged != null
                ? equippable.AvatarEquippable?.TryCast<AvatarRangedWeapon>()
                : equippable.AvatarEquippable?.TryCast<AvatarMeleeWeapon>();
            // A melee item without its own avatar weapon falls back to the baton. Weapons without
            // an asset path are never returned.
            if (asset == null && ranged == null && equippable.TryCast<Equippable_MeleeWeapon>() != null)
                asset = NpcClub();
            if (asset != null && !string.IsNullOrEmpty(asset.AssetPath)) yield return new Weapon(slot, asset, ranged);
        }
    }
}

/// <summary>On the host, soldiers skip the stock destination choice while a clear firing line
/// is found for them.</summary>
[HarmonyPatch(typeof(CombatBehaviour), nameof(CombatBehaviour.SetDestination))]
internal static class SoldierFiringPosition
{
    private static bool Prefix(CombatBehaviour __instance)
    {
        if (!InstanceFinder.IsHost ||
            __instance.Npc == null || !World.IsRole(__instance.Npc.ID, Role.Soldier))
            return true;
        // If a firing line is found, the stock destination choice is skipped. Otherwise it runs as
        // usual.
        return SoldierDuty.ClearFiringLine(__instance) == null;
    }
}

// Records an attack on the host when an impact lowers an employee's health.
[HarmonyPatch(typeof(NPC), nameof(NPC.ReceiveImpact))]
internal static class SoldierAttackResponse
{
    private static void Prefix(NPC __instance, out float __state)
    {
        // NaN marks an impact that is not tracked. float.IsFinite rejects it in the postfix.
        __state = InstanceFinder.IsHost && __instance.Health != null &&
            __instance.GetComponent<Il2CppScheduleOne.Employees.Employee>() != null
                ? __instance.Health.Health : float.NaN;
    }

    private static void Postfix(NPC __instance, Impact impact, float __state)
    {
        // Only an actual drop in health between prefix and postfix is recorded as an attack.
        if (float.IsFinite(__state) && __instance.Health != null &&
            __instance.Health.Health < __state) SoldierDuty.RecordAttack(__instance, impact);
    }
}

/// <summary>A soldier only shoots when the host can spend one carried round for the equipped
/// ranged weapon; otherwise the shot is cancelled.</summary>
[HarmonyPatch(typeof(CombatBehaviour), nameof(CombatBehaviour.Shoot))]
internal static class SoldierAmmunition
{
    private static bool Prefix(CombatBehaviour __instance, ref bool __result)
    {
        NPC npc = __instance.Npc;
        if (npc == null || !World.IsRole(npc.ID, Role.Soldier)) return true;
        // On clients a soldier's shot is always cancelled. Only the host spends a round, and only
        // then does the stock shot run.
        if (InstanceFinder.IsHost && __instance.Target != null)
        {
            AvatarRangedWeapon ranged = __instance.currentWeapon?.TryCast<AvatarRangedWeapon>();
            if (ranged != null &&
                SoldierArsenal.TrySpendRound(npc.Inventory.ItemSlots, ranged.AssetPath))
                return true;
        }
        // Reporting false tells the caller that no shot was fired.
        __result = false;
        return false;
    }
}

/// <summary>Soldiers keep their carried inventory when they go to sleep.</summary>
[HarmonyPatch(typeof(NPCInventory), nameof(NPCInventory.OnSleepStart))]
internal static class PreserveSoldierSupplies
{
    /// <summary>
    /// Returning false skips the stock sleep handling for soldiers only.
    /// </summary>
    private static bool Prefix(NPCInventory __instance) =>
        __instance._npc == null || !World.IsRole(__instance._npc.ID, Role.Soldier);
}

// Idle wandering is skipped while soldier duty controls the NPC's movement.
[HarmonyPatch(typeof(IdleBehaviour), nameof(IdleBehaviour.OnActiveTick))]
internal static class SoldierIdleMovement
{
    private static bool Prefix(IdleBehaviour __instance)
    {
        return __instance.Npc == null ||
            !SoldierDuty.ControlsMovement(__instance.Npc.Pointer);
    }
}

// The storage of a player-owned vehicle always lets the player set slot filters.
[HarmonyPatch(typeof(StorageEntity), nameof(StorageEntity.Open))]
internal static class PlayerVehicleInventoryFilters
{
    private static void Prefix(StorageEntity __instance)
    {
        // Only the vehicle's own Storage is changed, not other storage entities under it.
        if (__instance.GetComponentInParent<LandVehicle>() is not
            { IsPlayerOwned: true } vehicle || vehicle.Storage != __instance) return;
        foreach (var slot in __instance.ItemSlots)
            slot.CanPlayerSetFilter = true;
    }
}

/// <summary>Saves a player vehicle's contents when only slot filters differ from the default,
/// which the stock method would return as no contents.</summary>
[HarmonyPatch(typeof(LandVehicle), nameof(LandVehicle.GetContentsSet))]
internal static class SaveEmptyVehicleInventoryFilters
{
    private static void Postfix(LandVehicle __instance, ref ItemSet? __result)
    {
        if (__result != null || !__instance.IsPlayerOwned || __instance.Storage == null) return;
        var slots = __instance.Storage.ItemSlots;
        foreach (var slot in slots)
        {
            // One non-default filter is enough. The set is built from all slots, so empty slots
            // keep their filters when saved.
            if (slot.PlayerFilter == null || slot.PlayerFilter.IsDefault()) continue;
            __result = new ItemSet(slots);
            return;
        }
    }
}
