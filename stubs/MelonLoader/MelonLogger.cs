// Stand-in for MelonLoader's logger: prints to the console.
using System;

namespace MelonLoader
{
    public partial class MelonLogger
    {
        private readonly string _name;

        public MelonLogger(string name) { _name = name; }

        /// <summary>
        /// Console only here; MelonLoader's logger also writes to its log file.
        /// </summary>
        public static void Msg(string text) => Console.WriteLine(text);

        public static void Warning(string text) => Console.WriteLine("[Warning] " + text);

        public static void Error(string text) => Console.Error.WriteLine("[Error] " + text);

        public partial class Instance
        {
            private readonly string _name;

            public Instance(string name) { _name = name; }

            public void Msg(string text) => Console.WriteLine($"[{_name}] {text}");

            public void Warning(string text) => Console.WriteLine($"[{_name}] [Warning] {text}");

            public void Error(string text) => Console.Error.WriteLine($"[{_name}] [Error] {text}");
        }
    }
}
