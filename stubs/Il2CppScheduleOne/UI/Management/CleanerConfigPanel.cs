// Stand-in for the cleaner's clipboard panel: bed and bins fields.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Management.UI;
using Il2CppSystem.Collections.Generic;

namespace Il2CppScheduleOne.UI.Management
{
    public partial class CleanerConfigPanel
    {
        public ObjectFieldUI BedUI;
        public ObjectListFieldUI BinsUI;

        /// <summary>
        /// Only stores configs; the game's also binds fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindInternal(List<EntityConfiguration> configs) => base.BindInternal(configs);
    }
}
