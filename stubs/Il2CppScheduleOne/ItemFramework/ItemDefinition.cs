// Stand-in for the game's ItemDefinition: an item kind with id, name, stack limit and equippable.
using Il2CppScheduleOne.Equipping;

namespace Il2CppScheduleOne.ItemFramework
{
    public partial class ItemDefinition
    {
        public string ID = "";

        public string Name = "";

        public int StackLimit = 10;

        public Equippable Equippable;
    }
}
