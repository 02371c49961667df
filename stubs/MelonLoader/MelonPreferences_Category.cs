// Stand-in for MelonLoader's MelonPreferences_Category: a named group of preference entries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelonLoader
{
    public partial class MelonPreferences_Category
    {
        internal readonly List<MelonPreferences_Entry> Entries = new();

        internal MelonPreferences_Category(string identifier) { Identifier = identifier; }

        public string Identifier { get; }

        // An entry that was saved before starts from the saved value; otherwise from the default.
        // Creating the same entry again returns the existing one.
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value)
        {
            var existing = Entries.FirstOrDefault(entry => entry.Identifier == identifier);
            if (existing is MelonPreferences_Entry<T> same) return same;
            if (existing != null)
                throw new InvalidOperationException($"Preference {Identifier}.{identifier} already exists with another type.");
            var created = new MelonPreferences_Entry<T>(this, identifier, default_value);
            var stored = MelonPreferences.StoredValue(Identifier, identifier);
            if (stored != null && MelonPreferences_Entry<T>.TryParse(stored, out var saved)) created.Value = saved;
            Entries.Add(created);
            return created;
        }
    }
}
