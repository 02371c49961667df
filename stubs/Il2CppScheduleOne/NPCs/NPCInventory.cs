// Stand-in for the game's NPCInventory: carried slots, emptied at sleep, with filters set from the player's screen.
using System.Runtime.CompilerServices;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.NPCs
{
    public partial class NPCInventory
    {
        public const int DefaultSlotCount = 5;

        public Il2CppSystem.Collections.Generic.List<ItemSlot> ItemSlots = new();

        public NPC _npc;

        protected internal override void Awake()
        {
            _npc = GetComponentInParent<NPC>();
            for (var i = 0; i < DefaultSlotCount; i++) ItemSlots.Add(new ItemSlot());
        }

        // The stock handling at sleep: the NPC's carried items are gone.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSleepStart()
        {
            foreach (var slot in ItemSlots) slot.ClearStoredInstance();
        }

        // The player's filter screen: sets a slot's filter when the player may filter that slot.
        public bool SetSlotFilter(int slotIndex, SlotFilter filter)
        {
            if (slotIndex < 0 || slotIndex >= ItemSlots.Count || !ItemSlots[slotIndex].CanPlayerSetFilter) return false;
            RpcLogic___SetSlotFilter_Internal_527532783(null, slotIndex, filter);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RpcLogic___SetSlotFilter_Internal_527532783(NetworkConnection conn, int slotIndex, SlotFilter filter)
        {
            if (slotIndex >= 0 && slotIndex < ItemSlots.Count) ItemSlots[slotIndex].PlayerFilter = filter ?? new SlotFilter();
        }
    }
}
