// Stand-in for the game's item Registry: item definitions by id, in a registry a run fills.
using System;
using System.Collections.Generic;
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne
{
    public static partial class Registry
    {
        public static readonly Dictionary<string, ItemDefinition> Items = new(StringComparer.OrdinalIgnoreCase);

        public static ItemDefinition GetItem(string id) =>
            id != null && Items.TryGetValue(id, out var item) && item != null ? item : null;
    }
}
