// Stand-in for placed storage (a shelf, a rack): its storage and the points to use it from.
using Il2CppScheduleOne.Storage;
using UnityEngine;

namespace Il2CppScheduleOne.ObjectScripts
{
    public partial class PlaceableStorageEntity
    {
        public StorageEntity StorageEntity;

        public Transform[] AccessPoints = System.Array.Empty<Transform>();
    }
}
