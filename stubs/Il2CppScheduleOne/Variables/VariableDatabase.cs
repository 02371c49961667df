// Stand-in for the game's VariableDatabase: named save variables kept as text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Il2CppScheduleOne.Variables
{
    public partial class VariableDatabase
    {
        public Dictionary<string, string> Values = new(StringComparer.OrdinalIgnoreCase);

        // The variable read as T; default when it is unset or does not read as T.
        public T GetValue<T>(string variableName)
        {
            if (variableName == null || !Values.TryGetValue(variableName, out var text)) return default;
            try { return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
            catch (Exception exception) when (exception is FormatException or InvalidCastException or OverflowException) { return default; }
        }

        // The stand-in has no clients, so the network flag changes nothing.
        public void SetVariableValue(string variableName, string value, bool network = true) => Values[variableName] = value;
    }
}
