using System;
using System.Collections.Generic;
using System.Linq;
using ItemFramework = Il2CppScheduleOne.ItemFramework;

namespace CartelLogistics;

internal static partial class Cargo
{
    /// <summary>
    /// A product item with packaging applied; Drivers hand dealers nothing else.
    /// </summary>
    public static bool IsPackagedProduct(ItemFramework.ItemInstance item)
        => item?.TryCast<Il2CppScheduleOne.Product.ProductItemInstance>()?.AppliedPackaging != null;

    /// <summary>
    /// Takes the amount from the shelves' cash, then calls start. The money exists only once: when
    /// a slot does not take its change, or start returns false or throws, every slot gets its
    /// original back (an exception is rethrown after the restore).
    /// </summary>
    public static bool TrySpendCash(IEnumerable<Stash> shelves, float amount, Func<bool> start)
    {
        var stashes = shelves.ToList();
        if (!float.IsFinite(amount) || amount <= 0f || amount > CountCash(stashes)) return false;
        // Debits are planned in slot order before any slot changes; the last one takes the rest.
        var debits = new List<CashDebit>();
        var left = amount;
        foreach (var (slot, cash) in CashSlots(stashes))
        {
            if (left <= 0f) break;
            var taken = Math.Min(cash.Balance, left);
            left -= taken;
            debits.Add(new CashDebit(slot, cash, cash.Balance, cash.Balance - taken));
        }
        var started = false;
        try
        {
            foreach (var debit in debits)
            {
                if (debit.Remaining <= 0f) debit.Slot.ClearStoredInstance(false);
                else debit.Original.SetBalance(debit.Remaining, true);
            }
            started = debits.All(Holds) && start();
            return started;
        }
        finally
        {
            if (!started)
                foreach (var debit in debits)
                {
                    debit.Original.SetBalance(debit.Balance, true);
                    debit.Slot.SetStoredItem(debit.Original, false);
                }
        }
    }

    static bool Holds(CashDebit debit) => debit.Remaining <= 0f
        ? debit.Slot.ItemInstance == null
        : debit.Slot.ItemInstance?.TryCast<ItemFramework.CashInstance>()?.Balance == debit.Remaining;
}
