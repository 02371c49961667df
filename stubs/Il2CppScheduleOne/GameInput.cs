// Stand-in for the game's input state: IsTyping is raised while a text field has focus.
namespace Il2CppScheduleOne
{
    public static partial class GameInput
    {
        public static bool IsTyping;
    }
}
