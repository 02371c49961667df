// Stand-in for MelonLoader's MelonPreferences: categories of typed entries, saved to a plain text file that the next start reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelonLoader
{
    // Save writes every category and entry to FilePath; entries created after the file is read start
    // from the saved values. Reset forgets the categories, as a fresh start in the same process would.
    public static partial class MelonPreferences
    {
        // Where Save writes and where the first CreateCategory after a start (or Reset) reads.
        public static string FilePath = Path.Combine(Directory.GetCurrentDirectory(), "UserData", "MelonPreferences.cfg");

        private static readonly List<MelonPreferences_Category> Categories = new();

        // Raw values read from the file, by category and entry; null until the file has been read.
        private static Dictionary<string, Dictionary<string, string>> _stored;

        public static MelonPreferences_Category CreateCategory(string identifier)
        {
            var existing = Categories.FirstOrDefault(category => category.Identifier == identifier);
            if (existing != null) return existing;
            _stored ??= Read(FilePath);
            var created = new MelonPreferences_Category(identifier);
            Categories.Add(created);
            return created;
        }

        // Writes the entries of every category, and keeps values read from the file whose entries
        // were not created in this start.
        public static void Save()
        {
            var values = new Dictionary<string, Dictionary<string, string>>();
            foreach (var (category, entries) in _stored ?? new Dictionary<string, Dictionary<string, string>>())
                values[category] = new Dictionary<string, string>(entries);
            foreach (var category in Categories)
            {
                if (!values.TryGetValue(category.Identifier, out var entries)) values[category.Identifier] = entries = new Dictionary<string, string>();
                foreach (var entry in category.Entries) entries[entry.Identifier] = entry.Serialize();
            }
            var text = new StringBuilder();
            foreach (var (category, entries) in values)
            {
                text.Append('[').Append(category).Append(']').Append('\n');
                foreach (var (key, value) in entries) text.Append(key).Append(" = ").Append(value).Append('\n');
                text.Append('\n');
            }
            var folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllText(FilePath, text.ToString());
            _stored = values;
        }

        // Forgets the categories and what was read, so the next CreateCategory reads the file again.
        public static void Reset()
        {
            Categories.Clear();
            _stored = null;
        }

        internal static string StoredValue(string category, string entry) =>
            _stored != null && _stored.TryGetValue(category, out var entries) && entries.TryGetValue(entry, out var value) ? value : null;

        // Lines are "[Category]" headers and "Entry = value" pairs; blank lines and # comments are skipped.
        private static Dictionary<string, Dictionary<string, string>> Read(string path)
        {
            var values = new Dictionary<string, Dictionary<string, string>>();
            if (!File.Exists(path)) return values;
            Dictionary<string, string> current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    var name = line[1..^1].Trim();
                    if (!values.TryGetValue(name, out current)) values[name] = current = new Dictionary<string, string>();
                    continue;
                }
                var split = line.IndexOf('=');
                if (split <= 0 || current == null) continue;
                current[line[..split].Trim()] = line[(split + 1)..].Trim();
            }
            return values;
        }

        internal static string Quote(string value)
        {
            var text = new StringBuilder("\"");
            foreach (var character in value ?? "")
            {
                switch (character)
                {
                    case '\\': text.Append("\\\\"); break;
                    case '"': text.Append("\\\""); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    case '\t': text.Append("\\t"); break;
                    default: text.Append(character); break;
                }
            }
            return text.Append('"').ToString();
        }

        // Reads back a quoted value; returns false when the text is not one.
        internal static bool TryUnquote(string raw, out string value)
        {
            value = null;
            if (raw == null || raw.Length < 2 || raw[0] != '"' || raw[^1] != '"') return false;
            var text = new StringBuilder();
            for (var i = 1; i < raw.Length - 1; i++)
            {
                var character = raw[i];
                if (character != '\\' || i + 1 >= raw.Length - 1) { text.Append(character); continue; }
                var next = raw[++i];
                text.Append(next switch { 'n' => '\n', 'r' => '\r', 't' => '\t', _ => next });
            }
            value = text.ToString();
            return true;
        }
    }
}
