// Stand-in for a clipboard field that picks a list of objects: its button.
using UnityEngine.UI;

namespace Il2CppScheduleOne.Management.UI
{
    public partial class ObjectListFieldUI
    {
        public Button Button;
    }
}
