// Stand-in for a clipboard field that edits transit routes: its button.
using UnityEngine.UI;

namespace Il2CppScheduleOne.Management.UI
{
    public partial class RouteListFieldUI
    {
        public Button Button;
    }
}
