/*
 * Tests how cash held on storage shelves is spent and laundered. Each test builds a fresh Game,
 * fills shelf slots with cash instances and then either calls Cargo directly or turns on
 * auto-laundering and runs frames. The mod then moves cash off the shelves into laundering
 * operations at businesses. The last two tests reach the Shops alias, whose static state the
 * Casino helper overwrites before each use: cash goes to that mod's operations only when its save
 * key matches this save and it is enabled.
 */
using Il2CppFishNet;
using Il2CppFishNet.Connection;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Storage;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Shops = MoreBusiness.Mod;

namespace CartelLogistics.Tests;

public class CashTests
{
    /// <summary>
    /// Shelves carrying this label are the ones the auto-launder tests draw from; the label plus "
    /// / Casino" ties a shelf to the Casino shop instead.
    /// </summary>
    const string Dropoff = Settings.DefaultDropoffLabel;

    /// <summary>
    /// Fills slots in order with one cash instance per balance and leaves the rest empty.
    /// Game.AddShelf gives four slots by default, so more than four balances throws.
    /// </summary>
    static StorageEntity CashShelf(Game game, Property property, string name, params float[] balances)
    {
        var shelf = game.AddShelf(property, name, property.transform.position);
        for (var slot = 0; slot < balances.Length; slot++) shelf.ItemSlots[slot].SetStoredItem(game.Money.GetCashInstance(balances[slot]));
        return shelf;
    }

    /// <summary>
    /// Gives null both for an empty slot and for a slot holding anything but cash, so null after
    /// spending means the slot was emptied.
    /// </summary>
    static float? Cash(StorageEntity shelf, int slot = 0) => (shelf.ItemSlots[slot].ItemInstance as CashInstance)?.Balance;

    [Fact]
    public void SpendingTakesTheAmountAcrossShelvesOnlyWhenTheStartSucceeds()
    {
        using var game = new Game();
        var home = game.AddProperty("Home", Vector3.zero);
        var first = CashShelf(game, home, "A", 300f);
        var second = CashShelf(game, home, "B", 500f);
        var shelves = World.Stashes(home).ToList();
        var started = false;
        // 300 + 500 = 800 is short of 801, so it fails before the start callback is ever invoked,
        // as the false flag proves.
        Assert.False(Cargo.TrySpendCash(shelves, 801f, () => started = true));
        Assert.False(started);
        // A start that returns false counts as failure and must leave both shelves as they were,
        // as checked two lines down.
        Assert.False(Cargo.TrySpendCash(shelves, 600f, () => false));
        // An exception from the start is not swallowed, and the cash is still put back.
        Assert.Throws<InvalidOperationException>(() => Cargo.TrySpendCash(shelves, 600f, () => throw new InvalidOperationException()));
        Assert.Equal((300f, 500f), (Cash(first), Cash(second)));
        // The start runs once the cash is out of the shelves.
        Assert.True(Cargo.TrySpendCash(shelves, 600f, () => Cargo.CountCash(shelves) == 200f));
        // The 600 empties A's 300 and takes 300 of B's 500, leaving 200 in B.
        Assert.Equal((null, 200f), (Cash(first), Cash(second)));
    }

    [Fact]
    public void TheAutoLaunderToggleStartsARunWithExactlyTheCapacityAndTellsTheClients()
    {
        using var game = new Game();
        var bar = (Business)game.AddProperty("Bar", Vector3.zero, business: true);
        // 600 + 500 = 1100 is on hand, more than the 1000 the run takes.
        var shelf = CashShelf(game, bar, Dropoff, 600f, 500f);
        var clients = InstanceFinder.ServerManager.Clients;
        // Client 0 is the host and client 1 a guest; only the guest should get the operation sent
        // to it.
        clients[0] = new NetworkConnection { ClientId = 0, IsHost = true };
        var guest = clients[1] = new NetworkConnection { ClientId = 1 };
        var app = game.Host.Apps.OfType<LogisticsPhoneApp>().Single();
        app.Open();
        var toggle = app.Container.GetComponentsInChildren<Button>().Single(button => button.transform.parent.gameObject.name == "Auto launder");
        Assert.True(toggle.Click());
        // Two frames give the mod time to act on the toggle.
        game.Frames(2);
        Assert.Equal(1000f, Assert.Single(bar.LaunderingOperations).amount);
        // 1000 taken in slot order: slot 0's 600 is emptied, then 400 of slot 1's 500, leaving
        // 100.
        Assert.Equal((null, 100f), (Cash(shelf), Cash(shelf, 1)));
        var sent = Assert.Single(bar.SentOperations);
        Assert.Equal((guest, 1000f), (sent.Connection, sent.Operation.amount));
        Assert.Contains(game.Notifications.Sent, note => note.Subtitle == "Laundering started at Bar.");
    }

    [Fact]
    public void AutoLaunderingTakesNothingWhenShortAndLeavesABusinessThatIsLaunderingAlone()
    {
        using var game = new Game();
        var poor = (Business)game.AddProperty("Poor", Vector3.zero, business: true);
        var busy = (Business)game.AddProperty("Busy", new Vector3(100f, 0f, 0f), business: true);
        // 999 is one short of the 1000 taken per run, so Poor must keep all of it.
        var poorShelf = CashShelf(game, poor, Dropoff, 999f);
        var busyShelf = CashShelf(game, busy, Dropoff, 2000f);
        // Gives Busy a laundering operation already under way, so auto-laundering must skip it
        // despite its 2000.
        busy.RpcLogic___ReceiveLaunderingOperation_1001022388(null, 50f, 0);
        CartelLogisticsMod.CurrentSettings.SetAutoLaunder(true);
        // Eight frames, more than the two that suffice above, show that nothing is taken later
        // either.
        game.Frames(8);
        Assert.Empty(poor.LaunderingOperations);
        Assert.Single(busy.LaunderingOperations);
        Assert.Equal((999f, 2000f), (Cash(poorShelf), Cash(busyShelf)));
    }

    /// <summary>
    /// Overwrites the Shops statics: the enabled entry, the save key, three laundering days, and a
    /// single owned casino with capacity 500. It clears earlier operations and shops first, because
    /// these fields outlive each Game.
    /// </summary>
    static Shops.Shop Casino(string saveKey, bool enabled)
    {
        var settings = MelonPreferences.CreateCategory("MoreBusiness");
        Shops._enabled = settings.CreateEntry("Enabled", enabled);
        Shops._saveKey = saveKey;
        Shops._launderDays = settings.CreateEntry("LaunderDays", 3);
        Shops.Ops.Clear();
        Shops.Shops.Clear();
        Shops.Shops.Add(new Shops.Shop { Id = "casino", Name = "Casino", Owned = true, Capacity = settings.CreateEntry("CasinoCapacity", 500) });
        return Shops.Shops[0];
    }

    [Fact]
    public void TheBridgeAddsAnOperationForAnOwnedShopWithCashOnItsShelf()
    {
        using var game = new Game();
        // Using the save folder's name as the key makes the bridge treat this save as the casino's
        // own.
        var shop = Casino(Path.GetFileName(game.SaveFolder), true);
        var shelf = CashShelf(game, game.AddProperty("Home", Vector3.zero), Dropoff + " / Casino", 700f);
        game.Clock.ElapsedDays = 12;
        CartelLogisticsMod.CurrentSettings.SetAutoLaunder(true);
        game.Frames(2);
        var operation = Assert.Single(Shops.Ops);
        // The amount is the 500 capacity out of 700. DueDay 15 = 12 + 3 laundering days. StartMin
        // 12 * 1440 + 720 is day 12 in minutes plus the clock's 1200 read as 12:00, that is 720
        // minutes.
        Assert.Equal(("casino", 500f, 15, 12 * 1440 + 720), (operation.ShopId, operation.Amount, operation.DueDay, operation.StartMin));
        Assert.Equal(200f, Cash(shelf));
        Assert.Contains(game.Notifications.Sent, note => note.Subtitle == "Laundering started at Casino.");
    }

    [Theory, InlineData(true, true), InlineData(false, false)]
    public void TheBridgeDoesNothingForAnotherSavesKeyOrADisabledMod(bool otherSave, bool enabled)
    {
        using var game = new Game();
        // The two cases are a matching key with the mod disabled, and an enabled mod with another
        // save's key.
        Casino(otherSave ? "Another save" : Path.GetFileName(game.SaveFolder), enabled);
        var shelf = CashShelf(game, game.AddProperty("Home", Vector3.zero), Dropoff + " / Casino", 700f);
        CartelLogisticsMod.CurrentSettings.SetAutoLaunder(true);
        game.Frames(8);
        Assert.Empty(Shops.Ops);
        Assert.Equal(700f, Cash(shelf));
    }
}
