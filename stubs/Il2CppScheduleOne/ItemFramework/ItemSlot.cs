// Stand-in for the game's ItemSlot: one item stack, kept to its stack limit, locks and (when asked) player filter.
using System;

namespace Il2CppScheduleOne.ItemFramework
{
    public partial class ItemSlot
    {
        public ItemInstance ItemInstance { get; private set; }

        public int Quantity => ItemInstance?.Quantity ?? 0;

        // Locks: IsLocked allows no change, IsRemovalLocked nothing taken out, IsAddLocked nothing put in.
        public bool IsLocked;

        public bool IsRemovalLocked;

        public bool IsAddLocked;

        public bool CanPlayerSetFilter;

        public SlotFilter PlayerFilter = new();

        // Adds as much of the item as fits: into an empty slot, or onto a stack it can join.
        public void AddItem(ItemInstance item, bool internalChange = false)
        {
            if (item == null) return;
            var amount = Math.Min(item.Quantity, GetCapacityForItem(item));
            if (amount <= 0) return;
            if (ItemInstance == null) ItemInstance = amount == item.Quantity ? item : item.GetCopy(amount);
            else ItemInstance.Quantity += amount;
        }

        // Changes the stack's size, up to the stack limit; 0 or less empties the slot.
        public void SetQuantity(int quantity, bool internalChange = false)
        {
            if (ItemInstance == null || IsLocked) return;
            quantity = Math.Min(quantity, ItemInstance.StackLimit);
            if (quantity < Quantity && IsRemovalLocked || quantity > Quantity && IsAddLocked) return;
            if (quantity <= 0) ItemInstance = null;
            else ItemInstance.Quantity = quantity;
        }

        // Replaces the slot's contents with the item (at most a full stack); null empties it.
        public void SetStoredItem(ItemInstance item, bool internalChange = false)
        {
            if (item == null || item.Quantity <= 0)
            {
                ClearStoredInstance(internalChange);
                return;
            }
            if (IsLocked || IsAddLocked || ItemInstance != null && IsRemovalLocked) return;
            ItemInstance = item.Quantity > item.StackLimit ? item.GetCopy(item.StackLimit) : item;
        }

        public void ClearStoredInstance(bool internalChange = false)
        {
            if (!IsLocked && !IsRemovalLocked) ItemInstance = null;
        }

        // How many of the item the slot could still take.
        public int GetCapacityForItem(ItemInstance item, bool checkPlayerFilters = false)
        {
            if (item == null || IsLocked || IsAddLocked) return 0;
            if (checkPlayerFilters && PlayerFilter != null && !PlayerFilter.DoesItemMatchFilter(item)) return 0;
            if (ItemInstance == null) return item.StackLimit;
            return ItemInstance.CanStackWith(item) ? Math.Max(0, ItemInstance.StackLimit - Quantity) : 0;
        }
    }
}
