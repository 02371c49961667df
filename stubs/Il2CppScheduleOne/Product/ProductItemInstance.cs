// Stand-in for the game's ProductItemInstance: a product and the packaging applied to it.
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.Product
{
    public partial class ProductItemInstance
    {
        public PackagingDefinition AppliedPackaging;

        internal override bool CanStackWith(ItemInstance other) =>
            base.CanStackWith(other) && ((ProductItemInstance)other).AppliedPackaging == AppliedPackaging;
    }
}
