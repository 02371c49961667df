// Stand-in for the S1API.Map namespace, which the clipboard imports; the mod calls nothing in it.
namespace S1API.Map
{
    internal static class Placeholder { }
}
