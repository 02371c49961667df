// Stand-in for the S1API.Cartel types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.Cartel
{
    public partial class Cartel { }
    public partial class GoonPool { }
    public partial class SpawnedGoon { }
}
