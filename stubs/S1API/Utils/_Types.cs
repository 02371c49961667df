// Stand-in for the S1API.Utils types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.Utils
{
    public static partial class EventHelper { }
}
