// Stand-in for a clipboard field that picks one object: its caption and its button.
using Il2CppTMPro;
using UnityEngine.UI;

namespace Il2CppScheduleOne.Management.UI
{
    public partial class ObjectFieldUI
    {
        public TextMeshProUGUI FieldLabel;

        public Button Button;
    }
}
