// Stand-in for the game's StorageEntity: named storage, who may open it, and opening it.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.Storage
{
    public partial class StorageEntity
    {
        public EAccessSettings AccessSettings = EAccessSettings.Full;

        public string StorageEntityName = "Storage";

        // Open for the player right now.
        public bool IsOpened;

        // Replaces the slots with the given number of empty ones.
        public void SetSlotCount(int count)
        {
            ItemSlots.Clear();
            for (var i = 0; i < count; i++) ItemSlots.Add(new ItemSlot());
        }

        // The player opens the storage; closed storage stays shut.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Open() => IsOpened = AccessSettings != EAccessSettings.Closed;
    }
}
