// Stand-in for storage placed on a surface: its storage.
using Il2CppScheduleOne.Storage;

namespace Il2CppScheduleOne.ObjectScripts
{
    public partial class SurfaceStorageEntity
    {
        public StorageEntity StorageEntity;
    }
}
