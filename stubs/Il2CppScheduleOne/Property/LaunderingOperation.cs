// Stand-in for a laundering operation: the business, the amount and the minutes since it started.
namespace Il2CppScheduleOne.Property
{
    public partial class LaunderingOperation
    {
        public Business business;
        public float amount;
        public int minutesSinceStarted;
    }
}
