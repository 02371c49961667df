// Stand-in for the game's SlotFilter: the item ids a player allows in a slot; none means any item.
using System.Collections.Generic;

namespace Il2CppScheduleOne.ItemFramework
{
    public partial class SlotFilter
    {
        public List<string> ItemIDs = new();

        public bool IsDefault() => ItemIDs.Count == 0;

        public bool DoesItemMatchFilter(ItemInstance item) => IsDefault() || item != null && ItemIDs.Contains(item.ID);

        public SlotFilter GetCopy() => new() { ItemIDs = new List<string>(ItemIDs) };
    }
}
