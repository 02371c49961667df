// Stand-in for the game's Dealer: a recruited dealer's home, cash and trade screen, and the player's dealers.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Map;

namespace Il2CppScheduleOne.Economy
{
    public partial class Dealer
    {
        public static Il2CppSystem.Collections.Generic.List<Dealer> AllPlayerDealers = new();

        public bool IsRecruited;

        public float Cash;

        // Set when the dealer's state needs saving.
        public bool HasChanged;

        public NPCEnterableBuilding Home;

        // The trade screen with the dealer's inventory is open.
        public bool IsTrading;

        // The player opens the trade screen with a recruited dealer.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TradeItems() => IsTrading = IsRecruited && Inventory != null;

        public void RpcLogic___SetCash_431000436(float cash)
        {
            Cash = cash;
            HasChanged = true;
        }
    }
}
