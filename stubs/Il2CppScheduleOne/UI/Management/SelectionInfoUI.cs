// Stand-in for the clipboard's selected-unit card: its title names what is selected.
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Management;
using Il2CppSystem.Collections.Generic;
using Il2CppTMPro;

namespace Il2CppScheduleOne.UI.Management
{
    public partial class SelectionInfoUI
    {
        public TextMeshProUGUI Title;

        // Stock: the type name for one unit, "<type> (xN)" for several of one type, "N units" for a mix.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(List<IConfigurable> configurables)
        {
            var count = configurables?.Count ?? 0;
            var types = count == 0 ? new EConfigurableType[0] : configurables.Select(configurable => configurable.ConfigurableType).Distinct().ToArray();
            Title.text = count == 0 ? ""
                : types.Length > 1 ? $"{count} units"
                : count == 1 ? ConfigurableType.GetTypeName(types[0])
                : $"{ConfigurableType.GetTypeName(types[0])} (x{count})";
        }
    }
}
