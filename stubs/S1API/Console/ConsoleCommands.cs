// Stand-in for the game console as S1API feeds it: registered commands, and a typed line runs the command named by its first word with the other words as arguments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace S1API.Console
{
    public static partial class ConsoleCommands
    {
        public static readonly List<BaseConsoleCommand> Registered = new();

        public static void Register(BaseConsoleCommand command) => Registered.Add(command);

        // Stand-in flow: the player types a line into the console. Words match without regard to
        // case; returns false when no registered command has the line's first word.
        public static bool Run(string line)
        {
            var words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            var command = Registered.FirstOrDefault(candidate => string.Equals(candidate.CommandWord, words[0], StringComparison.OrdinalIgnoreCase));
            if (command == null) return false;
            command.ExecuteCommand(words.Skip(1).ToList());
            return true;
        }
    }
}
