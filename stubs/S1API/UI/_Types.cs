// Stand-in for the S1API.UI types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.UI
{
    public static partial class UIFactory { }
}
