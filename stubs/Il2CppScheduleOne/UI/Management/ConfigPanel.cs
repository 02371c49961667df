// Stand-in for a clipboard configuration panel: it keeps the configurations it was bound to.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Management;
using Il2CppSystem.Collections.Generic;

namespace Il2CppScheduleOne.UI.Management
{
    public partial class ConfigPanel
    {
        // The configurations of the last bind.
        public List<EntityConfiguration> BoundConfigurations = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void BindInternal(List<EntityConfiguration> configs) => BoundConfigurations = configs ?? new List<EntityConfiguration>();
    }
}
