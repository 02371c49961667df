/*
 * Runs driver routes end to end in a test Game. A Driver boards a van, drives between parking
 * stops, and unloads labelled pickup shelves into the next stop's dropoff shelves or supplies a
 * dealer. The tests also cover recovery from occupied lots, blocked roads and unmet requirements.
 * Setup places two properties 200 units apart, each with a lot 20 units forward, hires the Driver
 * at A and parks a van 22 units forward of A. Drive turns label prefixes into stops, configures
 * the route and returns it. Progress is then followed through Operations.Status strings and
 * NextStop.
 */
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.NPCs.Behaviour;
using Il2CppScheduleOne.Product;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;
using Xunit;

namespace CartelLogistics.Tests;

public class RouteTests
{
    static readonly Vector3 A = new(100f, 0f, 0f), B = new(300f, 0f, 0f);

    // Two owned properties with a lot each, a Driver hired at A and a van beside A's lot.
    static (Employee Driver, LandVehicle Van, Property A, Property B) Setup(Game game)
    {
        var a = game.AddProperty("A", A);
        var b = game.AddProperty("B", B);
        game.AddLot(a, A + Vector3.forward * 20f);
        game.AddLot(b, B + Vector3.forward * 20f);
        return (game.Hire(Role.Driver, a), game.AddVan(A + Vector3.forward * 22f), a, b);
    }

    static Route Drive(Game game, Employee driver, LandVehicle van, params string[] labels)
    {
        // Each label picks the first available stop whose label starts with it, for example A for
        // A's lot or Benji for the dealer's stop.
        var stops = labels.Select(label => DriverRoutes.AvailableStops().First(option => option.Label.StartsWith(label)).Stop).ToList();
        game.Operations.ConfigureRoute(driver.ID, van.GUID.ToString(), stops);
        return game.Operations.FindDriverRoute(driver.ID)!;
    }

    [Fact]
    public void ARouteCarriesPickupGoodsToTheDropoffShelvesOfTheNextStop()
    {
        using var game = new Game();
        var (driver, van, a, b) = Setup(game);
        // Labels match without regard to case, and the dropoff label still counts with a suffix
        // after it.
        var pickup = game.AddShelf(a, "driver pickup", A + Vector3.right * 5f);
        var other = game.AddShelf(a, "Storage", A + Vector3.left * 5f);
        var dropoff = game.AddShelf(b, "DRIVER DROPOFF / Back", B + Vector3.right * 5f, slots: 2);
        var bystander = game.AddShelf(b, "Shelf", B + Vector3.left * 5f);
        pickup.ItemSlots[0].AddItem(Game.Item("weed", 5));
        pickup.ItemSlots[1].AddItem(Game.Item("meth", 3));
        other.ItemSlots[0].AddItem(Game.Item("coke", 2));
        // Locking slot 0 leaves the dropoff shelf a single slot, so weed fills slot 1 and meth,
        // with nowhere to go, stays in the van.
        dropoff.ItemSlots[0].IsLocked = true;
        var route = Drive(game, driver, van, "A", "B");
        string Status() => game.Operations.Status(route);
        Assert.Equal("Ready", Status());

        game.FramesUntil(() => Status() == "Boarding for B · Parking 1");
        // The game's behaviour stack keeps the idle behaviour running; the crew must not wander off.
        var idle = driver.Behaviour.GetBehaviour<IdleBehaviour>();
        // An idle point 30 units behind A and an active idle behaviour pull at the Driver, yet the
        // van must still depart within 5 seconds.
        idle.IdlePoint = Game.Marker("Idle", A + Vector3.back * 30f);
        idle.Active = true;
        game.FramesUntil(() => Status() == "Driving to B · Parking 1", 5f);
        // The van's storage is closed for the drive and fully open again once the stop completes.
        Assert.Equal(StorageEntity.EAccessSettings.Closed, van.Storage.AccessSettings);
        game.FramesUntil(() => Status() == "Working at B · Parking 1");
        Assert.True(van.IsPhysicallySimulated);
        game.FramesUntil(() => Status() == "Stop complete.");

        // After the second of two stops, NextStop wraps back to 0.
        Assert.Equal(0, route.NextStop);
        Assert.Equal(StorageEntity.EAccessSettings.Full, van.Storage.AccessSettings);
        Assert.Null(dropoff.ItemSlots[0].ItemInstance);
        Assert.Equal(("weed", 5), (dropoff.ItemSlots[1].ItemInstance.ID, dropoff.ItemSlots[1].Quantity));
        Assert.Equal("meth", Assert.Single(van.Storage.ItemSlots, slot => slot.ItemInstance != null).ItemInstance.ID);
        Assert.All(bystander.ItemSlots, slot => Assert.Null(slot.ItemInstance));
        // The coke on the Storage shelf is untouched because only pickup shelves are unloaded, and
        // the bystander shelf at B receives nothing.
        Assert.Equal(2, other.ItemSlots[0].Quantity);
    }

    [Fact]
    public void ADealerStopSuppliesPackagedProductOnlyAndCollectsTheDealersCash()
    {
        using var game = new Game();
        var (driver, van, a, _) = Setup(game);
        var home = new GameObject("Home").AddComponent<NPCEnterableBuilding>();
        home.transform.position = new Vector3(100f, 0f, 200f);
        var dealer = new GameObject("Dealer").AddComponent<Dealer>();
        (dealer.ID, dealer.FullName, dealer.IsRecruited, dealer.Cash, dealer.Home) = ("benji", "Benji", true, 500f, home);
        Dealer.AllPlayerDealers.Add(dealer);
        // No lot near the dealer: the van holds a roadside stop on the road beside the home.
        game.AddRoad(home.transform.position + Vector3.right * 10f);
        var pickup = game.AddShelf(a, "DRIVER PICKUP", A + Vector3.right * 5f);
        // Each product stack is og with a stack limit of 20, and null packaging marks it as
        // unpackaged.
        ProductItemInstance Product(int quantity, PackagingDefinition packaging) =>
            new() { Definition = new ItemDefinition { ID = "og", StackLimit = 20 }, Quantity = quantity, AppliedPackaging = packaging };
        // Only the four packaged units go to the dealer; the two unpackaged ones stay in the van
        // next to the dealer's 500 cash.
        pickup.ItemSlots[0].AddItem(Product(4, new PackagingDefinition()));
        pickup.ItemSlots[1].AddItem(Product(2, null));
        var route = Drive(game, driver, van, "A", "Benji");

        game.FramesUntil(() => game.Operations.Status(route) == "Working at Benji · Home");
        Assert.True(van.overrideControls && van.handbrakeOverride);
        // NextStop returning to 0 means the dealer stop has finished.
        game.FramesUntil(() => route.NextStop == 0);

        Assert.Equal(0f, dealer.Cash);
        Assert.Equal(4, Assert.IsType<ProductItemInstance>(dealer.Inventory.ItemSlots[0].ItemInstance).Quantity);
        var trunk = van.Storage.ItemSlots.Select(slot => slot.ItemInstance).Where(item => item != null).ToList();
        Assert.Equal(2, trunk.Count);
        Assert.Contains(trunk, item => item is ProductItemInstance { AppliedPackaging: null, Quantity: 2 });
        Assert.Contains(trunk, item => item is CashInstance { Balance: 500f });
        // Releasing the convoy hands the controls back.
        Assert.False(van.overrideControls || van.handbrakeOverride);
    }

    [Fact]
    public void ABodyguardOfTheDriverRidesAlongWhenTheNamedEscortCannot()
    {
        using var game = new Game();
        var (driver, van, a, _) = Setup(game);
        var named = game.Hire(Role.Soldier, a);
        var guard = game.Hire(Role.Soldier, a);
        // The named escort is unpaid for today, so it cannot ride.
        named.PaidForToday = false;
        game.Operations.ConfigureSoldier(guard.ID, driver.ID, null);
        var route = Drive(game, driver, van, "A", "B");
        // EscortId is set after Drive to name the unpaid Soldier; the guard assigned to the Driver
        // joins the crew in transit instead.
        route.EscortId = named.ID;

        game.FramesUntil(() => game.Operations.Status(route) == "Driving to B · Parking 1");
        Assert.Contains(guard.Pointer, Convoy.CrewInTransit);
    }

    [Fact]
    public void AnOccupiedLotIsWaitedForThenSkipped()
    {
        using var game = new Game();
        var (driver, van, _, b) = Setup(game);
        // A second van parked in spot 0 of B's lot occupies the first stop.
        game.AddVan(B).Park(null, new ParkData(b.GetComponentInChildren<ParkingLot>().GUID, 0, default), true);
        var route = Drive(game, driver, van, "B", "A");
        string Status() => game.Operations.Status(route);

        game.FramesUntil(() => Status() == "Waiting for parking at B · Parking 1");
        var waiting = Time.time;
        game.FramesUntil(() => Status() == "Parking occupied. Moving to the next stop.");
        // The route waits about 12 seconds for the spot, then moves on, and NextStop 1 points at
        // A.
        Assert.InRange(Time.time - waiting, 12f, 12.5f);
        Assert.Equal(1, route.NextStop);
    }

    [Fact]
    public void ABlockedDriveClimbsTheStallLadderThenRetriesTheStop()
    {
        using var game = new Game();
        var (driver, van, _, _) = Setup(game);
        // Stuck at a red light: the agent cannot move and aims for no speed.
        (van.Agent.Blocked, van.Agent.CruiseSpeed) = (true, 0f);
        // A crate 6 units down the road refuses the first relocation pose.
        Game.Marker("Crate", van.transform.position + new Vector3(6f, 1f, 0f)).gameObject.AddComponent<BoxCollider>();
        var route = Drive(game, driver, van, "B", "A");
        string Status() => game.Operations.Status(route);

        // The stall ladder goes in this order: reverse, leave the roads, ignore traffic lights,
        // and finally, within 150 seconds, give up with a retry status.
        game.FramesUntil(() => van.Agent.IsReversing);
        game.FramesUntil(() => !van.Agent.Flags.UseRoads);
        Assert.Equal("Clearing a blockage on the way to B · Parking 1", Status());
        game.FramesUntil(() => van.Agent.Flags.IgnoreTrafficLights);
        game.FramesUntil(() => Status() == "Road blocked. Retrying B · Parking 1.", 150f);
        var blocked = Time.time;

        // Three relocations along the path: 10 units (past the crate), then 7 and 7.
        Assert.Equal(124f, van.transform.position.x, 0.1f);
        // Giving up restores road use and traffic lights and reopens the storage.
        Assert.True(van.Agent.Flags.UseRoads);
        Assert.False(van.Agent.Flags.IgnoreTrafficLights);
        Assert.Equal(StorageEntity.EAccessSettings.Full, van.Storage.AccessSettings);
        game.FramesUntil(() => Status() == "Move the vehicle onto a road or into a marked parking spot.");
        // About 25 seconds after the retry status, the route asks the player to move the vehicle.
        Assert.InRange(Time.time - blocked, 25f, 25.5f);
    }

    [Fact]
    public void ARouteThatCannotRunWaitsWithItsReason()
    {
        // A saved route that was switched off stays paused.
        var folder = Directory.CreateTempSubdirectory().FullName;
        var routes = Directory.CreateDirectory(Path.Combine(folder, "Modded", "CartelLogistics")).FullName;
        // The saved route is disabled and its DriverId matches no employee; it still reports
        // Paused.
        File.WriteAllText(Path.Combine(routes, "routes.json"), """{"Routes":[{"DriverId":"gone","Enabled":false}]}""");
        // The using block disposes the loaded game before the next Game is created.
        using (var saved = new Game(saveFolder: folder))
            Assert.Equal("Paused", saved.Operations.Status(saved.Operations.Data.Routes[0]));

        using var game = new Game();
        var (driver, van, _, _) = Setup(game);
        // Choosing B twice gives two identical stops, which the route refuses.
        var route = Drive(game, driver, van, "B", "B");
        string Status() => game.Operations.Status(route);
        game.Frames(1);
        Assert.Equal("Assign a vehicle and two distinct parking stops.", Status());
        // An unpaid Driver fails the requirements check.
        driver.PaidForToday = false;
        Drive(game, driver, van, "B", "A");
        game.Frames(1);
        Assert.Equal("The Driver needs a locker, wages, and an active shift.", Status());
        (driver.PaidForToday, van.Capacity) = (true, 0);
        game.FramesUntil(() => Status() == "Boarding for B · Parking 1");
        var boarding = Time.time;
        game.FramesUntil(() => Status() == "The crew could not board. Check access to the vehicle.");
        Assert.InRange(Time.time - boarding, 65f, 66f);
        // Clearing the owned vehicles makes the van unavailable, which is reported within 13
        // seconds.
        game.Vehicles.PlayerOwnedVehicles.Clear();
        game.FramesUntil(() => Status() == "Driver or vehicle unavailable.", 13f);
    }
}
