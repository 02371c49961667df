// Stand-in for the game's ItemInstance: a quantity of one item kind; copies are independent.
using System;

namespace Il2CppScheduleOne.ItemFramework
{
    public partial class ItemInstance
    {
        public ItemDefinition Definition;

        public int Quantity = 1;

        public string ID => Definition?.ID;

        public string Name => Definition?.Name;

        internal int StackLimit => Definition != null ? Math.Max(1, Definition.StackLimit) : 1;

        // A copy with its own identity; a negative quantity keeps this one's.
        public ItemInstance GetCopy(int quantity = -1)
        {
            var copy = (ItemInstance)MemberwiseClone();
            copy.Pointer = NextPointer();
            if (quantity >= 0) copy.Quantity = quantity;
            return copy;
        }

        // Items stack when they are the same kind of instance of the same item.
        internal virtual bool CanStackWith(ItemInstance other) =>
            other != null && other.GetType() == GetType() && string.Equals(other.ID, ID, StringComparison.Ordinal);
    }
}
