// Stand-in for the S1API.PhoneApp types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.PhoneApp
{
    public abstract partial class PhoneApp { }
    public partial class ExitAction { }
}
