// Stand-in for the game's CashInstance: a cash item (quantity 1) holding a balance.
namespace Il2CppScheduleOne.ItemFramework
{
    public partial class CashInstance
    {
        public float Balance;

        // The stand-in has no clients, so the network flag changes nothing.
        public void SetBalance(float balance, bool network = false) => Balance = balance;

        internal override bool CanStackWith(ItemInstance other) => false;
    }
}
