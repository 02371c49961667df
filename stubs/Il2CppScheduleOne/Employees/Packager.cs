// Stand-in for the game's Packager (Handler): its configuration and a work tick over stations, presses and routes.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.ObjectScripts;

namespace Il2CppScheduleOne.Employees
{
    public partial class Packager
    {
        public List<PackagingStation> StationsToAttend = new();

        public List<PackagingStation> StationsNeedingItems = new();

        public List<BrickPress> BrickPressesToAttend = new();

        public List<BrickPress> BrickPressesNeedingItems = new();

        // Routes with an item ready to carry along them.
        public List<(AdvancedTransitRoute Route, ItemInstance Item)> ReadyTransitRoutes = new();

        private PackagerConfiguration _configuration;

        public EntityConfiguration Configuration =>
            _configuration != null && _configuration.packager == this ? _configuration : _configuration = new PackagerConfiguration { packager = this };

        public EConfigurableType ConfigurableType => EConfigurableType.Packager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PackagingStation GetStationToAttend() => StationsToAttend.FirstOrDefault(station => station != null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PackagingStation GetStationMoveItems() => StationsNeedingItems.FirstOrDefault(station => station != null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BrickPress GetBrickPress() => BrickPressesToAttend.FirstOrDefault(press => press != null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BrickPress GetBrickPressMoveItems() => BrickPressesNeedingItems.FirstOrDefault(press => press != null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdvancedTransitRoute GetTransitRouteReady(out ItemInstance item)
        {
            foreach (var (route, ready) in ReadyTransitRoutes)
            {
                if (route == null || ready == null) continue;
                item = ready;
                return route;
            }
            item = null;
            return null;
        }

        // Packaging first, then pressing, then supplying a station or press, then a transit route.
        public override bool Tick()
        {
            if (!PrepareWork()) return CurrentTask != null;
            var station = GetStationToAttend();
            if (station != null) return StartTask("Packaging", station);
            var press = GetBrickPress();
            if (press != null) return StartTask("Pressing bricks", press);
            station = GetStationMoveItems();
            if (station != null) return StartTask("Supplying a packaging station", station);
            press = GetBrickPressMoveItems();
            if (press != null) return StartTask("Supplying a brick press", press);
            var route = GetTransitRouteReady(out var item);
            if (route == null || item == null) return false;
            CurrentTask = "Moving " + (item.Name ?? item.ID);
            TaskTarget = route;
            return true;
        }
    }
}
