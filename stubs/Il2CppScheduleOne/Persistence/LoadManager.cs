// Stand-in for the game loader: whether a save is loaded or loading, and its folder.
namespace Il2CppScheduleOne.Persistence
{
    public partial class LoadManager
    {
        public bool IsGameLoaded;
        public bool IsLoading;
        public string LoadedGameFolderPath = "";
    }
}
