// Stand-in for the Il2CppScheduleOne.ItemFramework types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.ItemFramework
{
    public partial class ItemDefinition : UnityEngine.ScriptableObject { }
    public partial class StorableItemDefinition : ItemDefinition { }
    public partial class ItemInstance : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
    public partial class StorableItemInstance : ItemInstance { }
    public partial class CashInstance : StorableItemInstance { }
    public partial class IntegerItemInstance : StorableItemInstance { }
    public partial class QualityItemInstance : StorableItemInstance { }
    public partial class ItemSlot : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
    public partial class SlotFilter : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
}
