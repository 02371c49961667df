// Stand-in for the game's Outfit: the pieces an avatar wears.
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace Il2CppScheduleOne.Core.Avatar
{
    public partial class Outfit
    {
        public Il2CppReferenceArray<SerializedAvatarObject> AvatarObjects;
    }
}
