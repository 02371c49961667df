// Stand-in for the Il2CppScheduleOne.ObjectScripts types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace Il2CppScheduleOne.ObjectScripts
{
    public partial class PlaceableStorageEntity : Il2CppScheduleOne.EntityFramework.BuildableItem { }
    public partial class SurfaceStorageEntity : Il2CppScheduleOne.EntityFramework.BuildableItem { }
    public partial class PackagingStation : Il2CppScheduleOne.EntityFramework.BuildableItem { }
    public partial class BrickPress : Il2CppScheduleOne.EntityFramework.BuildableItem { }
}
