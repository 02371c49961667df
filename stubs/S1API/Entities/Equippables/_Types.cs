// Stand-in for the S1API.Entities.Equippables types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.Entities.Equippables
{
    public partial class EquippablePath { }
}
