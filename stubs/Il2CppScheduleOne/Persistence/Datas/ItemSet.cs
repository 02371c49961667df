// Stand-in for the game's ItemSet: saved contents of a list of slots, with each slot's filter.
using System.Linq;
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.Persistence.Datas
{
    public partial class ItemSet
    {
        // One entry per slot, null for an empty one.
        public ItemInstance[] Items;

        public SlotFilter[] Filters;

        public ItemSet(Il2CppSystem.Collections.Generic.List<ItemSlot> slots)
        {
            Items = slots.Select(slot => slot?.ItemInstance?.GetCopy()).ToArray();
            Filters = slots.Select(slot => slot?.PlayerFilter?.GetCopy()).ToArray();
        }
    }
}
