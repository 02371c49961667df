// Stand-in for the game's IntegerItemInstance: an item carrying a whole number (e.g. rounds left).
namespace Il2CppScheduleOne.ItemFramework
{
    public partial class IntegerItemInstance
    {
        public int Value;

        public void SetValue(int value) => Value = value;

        internal override bool CanStackWith(ItemInstance other) =>
            base.CanStackWith(other) && ((IntegerItemInstance)other).Value == Value;
    }
}
