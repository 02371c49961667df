// Stand-in for the handler's clipboard panel: bed, stations and routes fields.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Management.UI;
using Il2CppSystem.Collections.Generic;

namespace Il2CppScheduleOne.UI.Management
{
    public partial class PackagerConfigPanel
    {
        public ObjectFieldUI BedUI;
        public ObjectListFieldUI StationsUI;
        public RouteListFieldUI RoutesUI;

        /// <summary>
        /// Only stores configs; the game's panel also binds fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindInternal(List<EntityConfiguration> configs) => base.BindInternal(configs);
    }
}
