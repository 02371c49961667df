// Stand-in for the MelonLoader types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace MelonLoader
{
    public partial class MelonBase { }
    public partial class MelonMod : MelonBase { }
    public partial class MelonLogger { }
    public static partial class MelonPreferences { }
    public partial class MelonPreferences_Category { }
    public abstract partial class MelonPreferences_Entry { }
    public partial class MelonPreferences_Entry<T> : MelonPreferences_Entry { }
    public partial class MelonInfoAttribute : System.Attribute { }
    public partial class MelonGameAttribute : System.Attribute { }
}
