/*
 * Two Harmony patches. Before a recruited dealer trades, every inventory slot is made
 * player-filterable. After a slot filter is set on an inventory belonging to a recruited dealer,
 * that dealer is marked changed.
 */
using Il2CppScheduleOne.Economy;

namespace CartelLogistics;

[HarmonyLib.HarmonyPatch(typeof(Dealer), nameof(Dealer.TradeItems))]
internal static class DealerInventoryFilters
{
    private static void Prefix(Dealer __instance)
    {
        if (!__instance.IsRecruited || __instance.Inventory == null) return;
        foreach (var slot in __instance.Inventory.ItemSlots) slot.CanPlayerSetFilter = true;
    }
}

[HarmonyLib.HarmonyPatch(typeof(Il2CppScheduleOne.NPCs.NPCInventory), "RpcLogic___SetSlotFilter_Internal_527532783")]
internal static class SaveDealerInventoryFilters
{
    private static void Postfix(Il2CppScheduleOne.NPCs.NPCInventory __instance)
    {
        var dealer = __instance.GetComponentInParent<Dealer>();
        if (dealer != null && dealer.IsRecruited) dealer.HasChanged = true;
    }
}
