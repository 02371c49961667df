// Stand-in for MelonLoader's MelonPreferences_Entry: one named preference in a category, with a typed value that is written to and read from the preferences file as text (bool, int, float, string).
using System.Globalization;

namespace MelonLoader
{
    public partial class MelonPreferences_Entry
    {
        protected MelonPreferences_Entry(MelonPreferences_Category category, string identifier)
        {
            Category = category;
            Identifier = identifier;
        }

        public MelonPreferences_Category Category { get; }

        public string Identifier { get; }

        // The value as it is written to the preferences file.
        internal abstract string Serialize();
    }

    public partial class MelonPreferences_Entry<T>
    {
        internal MelonPreferences_Entry(MelonPreferences_Category category, string identifier, T defaultValue)
            : base(category, identifier)
        {
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        public T Value { get; set; }

        public T DefaultValue { get; }

        internal override string Serialize() => Value switch
        {
            bool flag => flag ? "true" : "false",
            int number => number.ToString(CultureInfo.InvariantCulture),
            float number => number.ToString("R", CultureInfo.InvariantCulture),
            string text => MelonPreferences.Quote(text),
            _ => MelonPreferences.Quote(System.Convert.ToString(Value, CultureInfo.InvariantCulture))
        };

        // Reads a saved value of this entry's type; false when the text does not hold one.
        internal static bool TryParse(string raw, out T value)
        {
            object parsed = null;
            var type = typeof(T);
            if (type == typeof(bool) && bool.TryParse(raw, out var flag)) parsed = flag;
            else if (type == typeof(int) && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole)) parsed = whole;
            else if (type == typeof(float) && float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var real)) parsed = real;
            else if (type == typeof(string) && MelonPreferences.TryUnquote(raw, out var text)) parsed = text;
            value = parsed is T typed ? typed : default;
            return parsed is T;
        }
    }
}
