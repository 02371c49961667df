// Stand-in for the game's MoneyManager: the player's cash balance, cash items and money text.
using System;
using System.Globalization;
using Il2CppScheduleOne.ItemFramework;

namespace Il2CppScheduleOne.Money
{
    public partial class MoneyManager
    {
        public float cashBalance;

        // The item kind of cash: one per slot, the amount is the balance.
        public ItemDefinition CashDefinition = new() { ID = "cash", Name = "Cash", StackLimit = 1 };

        // Nothing is shown or played by the stand-in, so the two flags change nothing.
        public void ChangeCashBalance(float change, bool visualizeChange = true, bool playCashSound = false) =>
            cashBalance = Math.Max(0f, cashBalance + change);

        public CashInstance GetCashInstance(float amount)
        {
            var cash = new CashInstance { Definition = CashDefinition, Quantity = 1 };
            cash.SetBalance(amount);
            return cash;
        }

        // "$1,000", "-$25", "$12.50".
        public static string FormatAmount(float amount)
        {
            var magnitude = Math.Abs(amount);
            var format = magnitude % 1f == 0f ? "#,##0" : "#,##0.00";
            return (amount < 0f ? "-$" : "$") + magnitude.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
