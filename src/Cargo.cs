/*
 * Moves items and cash between item slots and checks each step against loss or duplication.
 * Transfer snapshots the destination, makes the change, reads both slots back and restores the
 * snapshot on a mismatch. CollectDealerCash undoes its deposit unless the dealer's balance was
 * zeroed. Transfer and its dry run CanTransfer back dealer resupply, FindCashDestination backs
 * dealer cash pickup, CashSlots finds shelf cash, and TryLaunderFullRun pays for a business's
 * full-capacity job through TrySpendCash before telling remote clients about it.
 */
using System;
using System.Linq;
using ItemFramework = Il2CppScheduleOne.ItemFramework;
using Property = Il2CppScheduleOne.Property;
using UnityEngine;
using MelonLoader;

namespace CartelLogistics;

internal static partial class Cargo
{
    public static bool Any(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> slots)
    { foreach (var slot in slots) if (slot.ItemInstance != null) return true; return false; }
    public static bool CanTake(ItemFramework.ItemSlot slot)
        => slot.ItemInstance != null && !slot.IsLocked && !slot.IsRemovalLocked;
    public static bool HasTransferable(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> slots, bool cashOnly)
    {
        foreach (var slot in slots)
            if (CanTake(slot) && (!cashOnly || slot.ItemInstance.TryCast<ItemFramework.CashInstance>() != null)) return true;
        return false;
    }
    /// <summary>
    /// Dry run of Transfer, true once one takeable source item could move a positive quantity; a
    /// null filter passes everything because filter?.Invoke then yields null, not false.
    /// </summary>
    public static bool CanTransfer(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> source,
        Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> destination, bool cashOnly = false,
        Predicate<ItemFramework.ItemInstance> filter = null)
    {
        foreach (var from in source)
        {
            if (!CanTake(from)) continue;
            var item = from.ItemInstance;
            bool isCash = item.TryCast<ItemFramework.CashInstance>() != null;
            if ((cashOnly && !isCash) || filter?.Invoke(item) == false) continue;
            foreach (var to in destination)
                if (TransferQuantity(from, to, item, isCash) > 0) return true;
        }
        return false;
    }
    public static int Transfer(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> source,
        Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> destination, bool cashOnly = false,
        Predicate<ItemFramework.ItemInstance> filter = null)
    {
        int moved = 0;
        foreach (var from in source)
        {
            if (!CanTake(from)) continue;
            foreach (var to in destination)
            {
                // Re-read for each destination, since an earlier partial move may have shrunk or
                // emptied the source; an empty or rejected source ends the inner loop.
                var item = from.ItemInstance; if (item == null) break;
                bool isCash = item.TryCast<ItemFramework.CashInstance>() != null;
                if ((cashOnly && !isCash) || (filter != null && !filter(item))) break;
                // With 20 in the source and room for 15 here, 15 move now and the other 5 go to a
                // later destination.
                int quantity = TransferQuantity(from, to, item, isCash);
                if (quantity <= 0) continue;
                var originalToItem = to.ItemInstance;
                var original = originalToItem != null ? Copy(originalToItem, originalToItem.Quantity) : null;
                int quantityBefore = to.Quantity;
                to.AddItem(Copy(item, quantity), false);
                int addedQuantity = to.Quantity - quantityBefore;
                // An add that stored a different amount is undone back to the snapshot, and the
                // source is left untouched.
                if (addedQuantity != quantity)
                {
                    if (addedQuantity > 0) to.SetStoredItem(original, false);
                    continue;
                }
                int remaining = from.Quantity - quantity;
                // If SetQuantity throws or lands on another value, the finally restores the
                // destination so items are not doubled; only a confirmed decrement counts toward
                // moved.
                try { from.SetQuantity(remaining, false); }
                finally { if (from.Quantity != remaining) to.SetStoredItem(original, false); }
                if (from.Quantity == remaining) moved += quantity;
            }
        }
        return moved;
    }
    static int TransferQuantity(ItemFramework.ItemSlot from, ItemFramework.ItemSlot to,
        ItemFramework.ItemInstance item, bool isCash)
    {
        // Refuses the source slot itself (matched by native pointer), locked destinations, and,
        // for cash, any occupied slot, so cash never joins an existing stack.
        if (from.Pointer == to.Pointer || to.IsLocked || to.IsRemovalLocked || to.IsAddLocked
            || (isCash && to.ItemInstance != null)) return 0;
        return Math.Min(item.Quantity, to.GetCapacityForItem(item, true));
    }
    /// <summary>
    /// Cash copies get the source balance set explicitly after GetCopy.
    /// </summary>
    static ItemFramework.ItemInstance Copy(ItemFramework.ItemInstance item, int quantity)
    {
        var copy = item.GetCopy(quantity);
        if (item.TryCast<ItemFramework.CashInstance>() is { } cash)
            copy.Cast<ItemFramework.CashInstance>().SetBalance(cash.Balance, true);
        return copy;
    }
    public static bool CanSupplyDealer(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> trunk,
        Il2CppScheduleOne.Economy.Dealer dealer)
        => CanTransfer(trunk, dealer.Inventory.ItemSlots, false, IsPackagedProduct);
    /// <summary>
    /// Only items passing IsPackagedProduct move, and the dealer is flagged HasChanged only when
    /// something did.
    /// </summary>
    public static int SupplyDealer(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> trunk,
        Il2CppScheduleOne.Economy.Dealer dealer)
    {
        var moved = Transfer(trunk, dealer.Inventory.ItemSlots, false, IsPackagedProduct);
        if (moved > 0) dealer.HasChanged = true;
        return moved;
    }
    public static bool CanCollectDealerCash(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> trunk,
        Il2CppScheduleOne.Economy.Dealer dealer)
        => FindCashDestination(trunk, dealer.Cash, out _) != null;
    public static bool CollectDealerCash(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> trunk,
        Il2CppScheduleOne.Economy.Dealer dealer)
    {
        var amount = dealer.Cash;
        var destination = FindCashDestination(trunk, amount, out var cash);
        if (destination == null) return false;
        // The finally empties the trunk slot whenever collection failed, except when the dealer
        // was already zeroed after assignment, so the money ends up in one place.
        var moved = false; var assigned = false;
        try
        {
            // SetStoredItem assigns the exact cash instance to one compatible free-space slot.
            destination.SetStoredItem(cash, false);
            // The slot must hold cash of exactly the amount read earlier, and the dealer's balance
            // must be unchanged before it is zeroed; success needs it to read 0 afterwards.
            if (destination.ItemInstance?.TryCast<ItemFramework.CashInstance>()?.Balance != amount
                || dealer.Cash != amount) return false;
            assigned = true;
            dealer.RpcLogic___SetCash_431000436(0f);
            return moved = dealer.Cash == 0f;
        }
        finally { if (!moved && (!assigned || dealer.Cash != 0f)) destination.ClearStoredInstance(false); }
    }
    static ItemFramework.ItemSlot FindCashDestination(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> trunk,
        float balance, out ItemFramework.CashInstance cash)
    {
        cash = null;
        // Rejects NaN, infinite, zero and negative balances. The cash instance is made only when a
        // free unlocked slot turns up and is reused for later slots; cash stays null if none
        // qualifies.
        if (!float.IsFinite(balance) || balance <= 0f) return null;
        foreach (var slot in trunk)
        {
            if (slot.ItemInstance != null || slot.IsLocked || slot.IsRemovalLocked || slot.IsAddLocked) continue;
            if (cash == null) cash = World.Money.GetCashInstance(balance);
            if (slot.GetCapacityForItem(cash, true) >= cash.Quantity) return slot;
        }
        return null;
    }
    sealed record CashDebit(ItemFramework.ItemSlot Slot, ItemFramework.CashInstance Original, float Balance, float Remaining);
    static System.Collections.Generic.IEnumerable<(ItemFramework.ItemSlot Slot, ItemFramework.CashInstance Cash)> CashSlots(
        System.Collections.Generic.IEnumerable<Stash> shelves)
    {
        // De-duplicates by native pointer so a slot reachable through several shelves counts once.
        var seen = new System.Collections.Generic.HashSet<nint>();
        foreach (var shelf in shelves)
            foreach (var slot in shelf.Storage.ItemSlots)
                if (seen.Add(slot.Pointer) && CanTake(slot)
                    && slot.ItemInstance?.TryCast<ItemFramework.CashInstance>() is { Balance: > 0f } cash
                    && float.IsFinite(cash.Balance)) yield return (slot, cash);
    }
    public static float CountCash(System.Collections.Generic.IEnumerable<Stash> shelves)
        => CashSlots(shelves).Sum(entry => entry.Cash.Balance);
    /// <summary>
    /// Wraps the Action in a callback that always reports success.
    /// </summary>
    public static bool TrySpendCash(System.Collections.Generic.IEnumerable<Stash> shelves, float amount, Action start)
        => TrySpendCash(shelves, amount, () => { start(); return true; });

    public static bool TryLaunderFullRun(Property.Business business,
        System.Collections.Generic.IEnumerable<Stash> shelves)
    {
        if (business == null || business.LaunderingOperations.Count != 0) return false;
        var amount = business.LaunderCapacity;
        if (!TrySpendCash(shelves, amount, () =>
        {
            // Rechecked because a job may have appeared after the first check; an exception after
            // a job exists is only logged, while one without a job propagates.
            if (business.LaunderingOperations.Count != 0) return false;
            try { business.RpcLogic___ReceiveLaunderingOperation_1001022388(null, amount, 0); }
            catch (Exception exception) when (business.LaunderingOperations.Count != 0)
            { MelonLogger.Warning("A laundering job started before its callback failed. " + exception.Message); }
            return business.LaunderingOperations.Count > 0;
        })) return false;
        // Each non-host client is told separately; a failure is logged and the job still counts as
        // started.
        foreach (var client in Il2CppFishNet.InstanceFinder.ServerManager.Clients.Values)
            if (!client.IsHost)
            {
                try { business.ReceiveLaunderingOperation(client, amount, 0); }
                catch (Exception exception) { MelonLogger.Warning("Could not update a client about the new laundering job. " + exception.Message); }
            }
        return true;
    }

    /// <summary>
    /// Clears the first takeable slot that really empties; a slot still filled after clearing is
    /// passed over.
    /// </summary>
    public static bool StealOne(Il2CppSystem.Collections.Generic.List<ItemFramework.ItemSlot> slots)
    {
        foreach (var slot in slots)
            if (CanTake(slot)) { slot.ClearStoredInstance(false); if (slot.ItemInstance == null) return true; }
        return false;
    }
}
