// Stand-in for a business: its laundering capacity and running operations, the local call that
// starts one, and the message that sends one to a client (recorded in SentOperations).
// OwnedBusinesses is the list of owned businesses that a run fills.
using Il2CppFishNet.Connection;
using Il2CppSystem.Collections.Generic;

namespace Il2CppScheduleOne.Property
{
    public partial class Business
    {
        public static List<Business> OwnedBusinesses = new();

        public float LaunderCapacity = 1000f;

        public List<LaunderingOperation> LaunderingOperations = new();

        // Each operation sent to a client, with the connection it went to.
        public System.Collections.Generic.List<(NetworkConnection Connection, LaunderingOperation Operation)> SentOperations = new();

        public void RpcLogic___ReceiveLaunderingOperation_1001022388(NetworkConnection conn, float amount, int minutesSinceStarted) =>
            LaunderingOperations.Add(new LaunderingOperation { business = this, amount = amount, minutesSinceStarted = minutesSinceStarted });

        public void ReceiveLaunderingOperation(NetworkConnection conn, float amount, int minutesSinceStarted) =>
            SentOperations.Add((conn, new LaunderingOperation { business = this, amount = amount, minutesSinceStarted = minutesSinceStarted }));
    }
}
