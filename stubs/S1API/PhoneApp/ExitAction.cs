// Stand-in for S1API's ExitAction: a back press on the phone, marked used once something handles it.
namespace S1API.PhoneApp
{
    public partial class ExitAction
    {
        public bool Used;
    }
}
