// Stand-in for the S1API.Console types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.Console
{
    public abstract partial class BaseConsoleCommand { }
    public static partial class ConsoleCommands { }
}
