// Stand-in for the game's LevelManager: the player's rank.
namespace Il2CppScheduleOne.Levelling
{
    public partial class LevelManager
    {
        public ERank Rank;
    }
}
