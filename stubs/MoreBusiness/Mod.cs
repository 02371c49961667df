// Stand-in for the More Business mod: only the members that the laundering bridge binds. Shops,
// settings and laundering operations are plain state that a run sets up.
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.GameTime;
using MelonLoader;

namespace MoreBusiness
{
    public static class Mod
    {
        public sealed class Shop
        {
            public string Id = "";
            public string Name = "";
            public bool Owned;
            public MelonPreferences_Entry<int> Capacity;
        }

        public sealed class Op
        {
            public string ShopId = "";
            public float Amount;
            public int DueDay;
            public int StartMin;
        }

        public static MelonPreferences_Entry<bool> _enabled;
        public static string _saveKey;
        public static MelonPreferences_Entry<int> _launderDays;
        public static List<Shop> Shops = new();
        public static List<Op> Ops = new();

        public static bool IsOwned(Shop shop) => shop.Owned;

        // The amount the shop is laundering now: its operations still running.
        public static float Laundering(Shop shop) => Ops.Where(op => op.ShopId == shop.Id && op.DueDay > Today()).Sum(op => op.Amount);

        public static int Today() => NetworkSingleton<TimeManager>.Instance.ElapsedDays;
    }
}
