// Stand-in for S1API's BaseConsoleCommand: a console command by its word, with help texts and what it does.
using System.Collections.Generic;

namespace S1API.Console
{
    public partial class BaseConsoleCommand
    {
        public abstract string CommandWord { get; }

        public abstract string CommandDescription { get; }

        public abstract string ExampleUsage { get; }

        public abstract void ExecuteCommand(List<string> args);
    }
}
