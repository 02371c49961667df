/*
 * Drives hiring through the Fixer dialogue and the employee simulation of a test Game. Driver and
 * Soldier are built on the Packager and Cleaner employee types. The tests check that these roles
 * are charged, tagged and dressed differently from vanilla hires, and that they are kept out of
 * their base type's work. Every test makes and disposes its own Game. Wardrobe seeds the clothing
 * registry and empties the static uniform cache, so uniforms are rebuilt from the seeded items.
 * Fixer opens the role menu for a chosen property. A last test covers player slot filters on
 * dealers and van storage and how those filters reach the save.
 */
using System.Collections;
using System.Reflection;
using Il2CppScheduleOne;
using Il2CppScheduleOne.Clothing;
using Il2CppScheduleOne.Core.Avatar;
using Il2CppScheduleOne.Dialogue;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.ObjectScripts;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.Variables;
using UnityEngine;
using Xunit;
using Property = Il2CppScheduleOne.Property.Property;

namespace CartelLogistics.Tests;

public class HiringTests
{
    [Fact]
    public void ADriverHiredAtTheFixerPaysTheFeeAndWearsTheDriverUniform()
    {
        using var game = new Game();
        // Wardrobe must run before any hire, or a uniform cached by an earlier test would be
        // reused.
        Wardrobe();
        // Passing null leaves selectedProperty unset, which is what makes the first CONFIRM fail.
        var fixer = Fixer(null);
        Assert.Contains(fixer.CurrentChoices, choice => choice.ChoiceLabel == WarehouseHiring.DriverChoice && choice.ChoiceText == "Driver");
        fixer.Choose(WarehouseHiring.DriverChoice);
        // The Driver costs a $500 signing fee and $100 a day, so the starting 10000 drops to the
        // 9500 checked after the hire.
        Assert.Equal("That's $500 up front, then $100 a day.", fixer.CurrentText);
        // Without a property the hire is refused over the Fixer's head, and nothing is paid.
        Assert.True(fixer.Choose("CONFIRM"));
        // Choose still returned true, so the refusal arrives as a single worldspace line instead
        // of an invalid reason, and the balance is untouched.
        Assert.Equal("Choose a property for the new employee.", Assert.Single(fixer.handler.WorldspaceLines));
        Assert.Equal(10000f, game.Money.cashBalance);

        fixer.selectedProperty = game.AddProperty("Barn", Vector3.zero);
        // With a property now set, StartHiring reopens the role menu before the Driver is chosen
        // again.
        fixer.StartHiring();
        fixer.Choose(WarehouseHiring.DriverChoice);
        fixer.Choose("CONFIRM");
        // A Driver is a Packager employee; the role is recorded by its ID and read back with
        // World.IsRole.
        var driver = Assert.IsType<Packager>(Assert.Single(fixer.selectedProperty.Employees));
        Assert.True(World.IsRole(driver.ID, Role.Driver));
        Assert.Equal(9500f, game.Money.cashBalance);
        // This is the first hire, so the initial-confirmation flag is set and ClipboardAcquired is
        // stored as the string True.
        Assert.True(fixer.lastConfirmationWasInitial);
        Assert.Equal("True", VariableDatabase.Instance.Values["ClipboardAcquired"]);
        // The uniform has five pieces in this fixed order, and the second piece, the collarjacket,
        // is the one coloured orange.
        Assert.Equal(["tshirt", "collarjacket", "cargopants", "combatboots", "cap"], driver.EmployeeOutfit.AvatarObjects.Select(piece => piece.ItemID));
        Assert.Equal(EClothingColor.Orange, driver.EmployeeOutfit.AvatarObjects[1].Color);
    }

    [Fact]
    public void ASoldierIsQuotedAndPaidDoubleAndRefusedWithoutThatCashWhileACleanerStaysVanilla()
    {
        using var game = new Game();
        Wardrobe();
        // The property is set from the start here, so CONFIRM goes straight to the cash check.
        var fixer = Fixer(game.AddProperty("Barn", Vector3.zero));
        fixer.Choose(WarehouseHiring.SoldierChoice);
        // The Soldier quote is twice the Driver's, $800 and $160, with each amount wrapped in
        // colour tags.
        Assert.Equal("That's <color=#54E717>$800</color> up front, then <color=#54E717>$160</color> a day.", fixer.CurrentText);
        // A balance of 799 is one dollar short of the $800 fee, so Choose returns false and gives
        // the reason; at 1200 the hire succeeds and leaves 400.
        game.Money.cashBalance = 799f;
        Assert.False(fixer.Choose("CONFIRM"));
        Assert.Equal("Insufficient cash", fixer.LastInvalidReason);
        game.Money.cashBalance = 1200f;
        Assert.True(fixer.Choose("CONFIRM"));
        // A Soldier is a Cleaner employee that carries the doubled SigningFee and DailyWage.
        var soldier = Assert.IsType<Cleaner>(Assert.Single(fixer.selectedProperty.Employees));
        Assert.True(World.IsRole(soldier.ID, Role.Soldier));
        Assert.Equal((800f, 160f), (soldier.SigningFee, soldier.DailyWage));
        // In the second outfit slot, the Soldier wears the tacticalvest where the Driver wears the
        // collarjacket.
        Assert.Equal("tacticalvest", soldier.EmployeeOutfit.AvatarObjects[1].ItemID);

        fixer.StartHiring();
        // A Cleaner chosen by its vanilla label keeps the vanilla $400 and $80 and is not tagged
        // as logistics staff.
        fixer.Choose("Cleaner");
        Assert.Equal("That's $400 up front, then $80 a day.", fixer.CurrentText);
        fixer.Choose("CONFIRM");
        var cleaner = fixer.selectedProperty.Employees[1];
        Assert.False(World.IsLogisticsStaff(cleaner.ID));
        // 1200 minus the Soldier's 800 minus the Cleaner's 400 leaves exactly 0.
        Assert.Equal((0f, 400f), (game.Money.cashBalance, cleaner.SigningFee));
        // After an earlier hire the initial-confirmation flag is false.
        Assert.False(fixer.lastConfirmationWasInitial);
    }

    [Fact]
    public void AGuestIsOfferedNoRolesAndReappliesASoldiersPay()
    {
        // Passing host: false makes the Game a guest session.
        using var game = new Game(host: false);
        var property = game.AddProperty("Barn", Vector3.zero);
        // The guest's menu holds 4 choices, which is the count without any role choices added.
        Assert.Equal(4, Fixer(property).CurrentChoices.Count);
        // This employee is created directly rather than through Game.Hire, so only its ID marks it
        // as a Soldier, and it starts at the vanilla fee of 400.
        var soldier = game.Employees.CreateEmployee(property, EEmployeeType.Cleaner, "cartellogistics-soldier-1");
        soldier.SigningFee = 400f;
        // Once the game counts as loaded, a single frame is enough for the guest to double the fee
        // from 400 to 800.
        game.Load.IsGameLoaded = true;
        game.Frames(1);
        Assert.Equal(800f, soldier.SigningFee);
    }

    [Fact]
    public void AMissingClothingItemLeavesTheVanillaOutfitAndWarns()
    {
        using var game = new Game();
        // Leaving cap out of the registry means the Driver uniform, which includes a cap, cannot
        // be built.
        Wardrobe("cap");
        // The Driver is hired from the Handler prefab, so this fresh Outfit is the vanilla outfit
        // it should keep.
        var vanilla = game.Employees.EmployeePrefabs[EEmployeeType.Handler].EmployeeOutfit = ScriptableObject.CreateInstance<Outfit>();
        var console = Console.Out;
        var log = new StringWriter();
        // Console output is captured to read the warning, and the finally block restores it even
        // when the assertion fails.
        Console.SetOut(log);
        try { Assert.Same(vanilla, game.Hire(Role.Driver, game.AddProperty("Barn", Vector3.zero)).EmployeeOutfit); }
        finally { Console.SetOut(console); }
        Assert.Contains("[Warning] Cartel Logistics could not create the Driver uniform. Clothing item 'cap' is unavailable.", log.ToString());
    }

    [Fact]
    public void ALogisticsHandlerGetsNoPackagingWorkWhileAVanillaOneDoes()
    {
        using var game = new Game();
        var property = game.AddProperty("Barn", Vector3.zero);
        var driver = (Packager)game.Hire(Role.Driver, property);
        var handler = (Packager)game.Employees.CreateEmployee(property, EEmployeeType.Handler);
        // The vanilla handler shares the Driver's Home, so the role is the only difference between
        // the two packagers.
        handler.Home = driver.Home;
        var station = new GameObject("Station").AddComponent<PackagingStation>();
        var press = new GameObject("Press").AddComponent<BrickPress>();
        // Both packagers get the same station, press and ready transit route, so each one has
        // packaging work available.
        foreach (var packager in new[] { driver, handler })
        {
            packager.StationsToAttend.Add(station);
            packager.StationsNeedingItems.Add(station);
            packager.BrickPressesToAttend.Add(press);
            packager.BrickPressesNeedingItems.Add(press);
            packager.ReadyTransitRoutes.Add((new AdvancedTransitRoute(), Game.Item("baggie", 1)));
        }
        // After one frame the vanilla handler is packaging, while the Driver has taken no task at
        // all.
        game.Frames(1);
        Assert.Equal("Packaging", handler.CurrentTask);
        Assert.Null(driver.CurrentTask);
    }

    [Fact]
    public void ASoldierOnDutyNeitherCleansNorWaitsOutside()
    {
        using var game = new Game();
        var property = game.AddProperty("Barn", Vector3.zero);
        var soldier = (Cleaner)game.Hire(Role.Soldier, property);
        var cleaner = (Cleaner)game.Employees.CreateEmployee(property, EEmployeeType.Cleaner);
        cleaner.Home = soldier.Home;
        // Both employees are given trash; after a frame only the vanilla cleaner is cleaning, and
        // the Soldier's can is still there.
        soldier.Trash.Add(new GameObject("Can"));
        cleaner.Trash.Add(new GameObject("Bottle"));
        game.Frames(1);
        Assert.Equal("Cleaning", cleaner.CurrentTask);
        Assert.Single(soldier.Trash);
        // The shared locker is gone: the cleaner waits outside, the patrolling soldier does not.
        UnityEngine.Object.DestroyImmediate(soldier.Home.gameObject);
        game.Frames(1);
        Assert.True(cleaner.WaitingOutside);
        Assert.False(soldier.WaitingOutside);
    }

    [Fact]
    public void DealerAndVanSlotsTakePlayerFiltersAndAVanWithOnlyAFilterSavesItsSlots()
    {
        using var game = new Game();
        var filter = new SlotFilter { ItemIDs = { "ogkush" } };
        var dealer = new GameObject("Dealer").AddComponent<Dealer>();
        // Before recruitment the dealer's slot refuses the filter even after TradeItems; once
        // recruited and traded again, it accepts the filter and the dealer is marked changed.
        dealer.TradeItems();
        Assert.False(dealer.Inventory.SetSlotFilter(0, filter));
        dealer.IsRecruited = true;
        dealer.TradeItems();
        Assert.True(dealer.Inventory.SetSlotFilter(0, filter));
        Assert.True(dealer.HasChanged);

        var van = game.AddVan(Vector3.zero);
        var glovebox = new GameObject("Glovebox").AddComponent<StorageEntity>();
        glovebox.transform.SetParent(van.transform);
        glovebox.SetSlotCount(1);
        glovebox.Open();
        van.Storage.Open();
        // A storage entity parented under the van, here a glovebox, takes no player filter, while
        // the van's own storage slots do.
        Assert.False(glovebox.ItemSlots[0].CanPlayerSetFilter);
        Assert.True(van.Storage.ItemSlots[1].CanPlayerSetFilter);
        // With no items and no filter the van saves no contents; once slot 1 has a filter, the
        // save keeps that filter under index 1.
        game.Saving.Save();
        Assert.Null(van.SavedContents);
        van.Storage.ItemSlots[1].PlayerFilter = filter;
        game.Saving.Save();
        Assert.Equal(["ogkush"], van.SavedContents.Filters[1].ItemIDs);
    }

    /// <summary>
    /// Creates a Fixer controller with the given property (null for none) and starts hiring, so
    /// CurrentChoices is ready for the caller.
    /// </summary>
    private static DialogueController_Fixer Fixer(Property property)
    {
        var fixer = new GameObject("Fixer").AddComponent<DialogueController_Fixer>();
        fixer.selectedProperty = property;
        fixer.StartHiring();
        return fixer;
    }

    /// <summary>The game's clothing in the registry, less the missing piece, and no uniform built yet.</summary>
    private static void Wardrobe(string missing = "")
    {
        // Every piece either uniform uses is seeded before the missing one is removed.
        foreach (var id in new[] { "tshirt", "collarjacket", "cargopants", "combatboots", "cap", "tacticalvest", "fingerlessgloves" })
            Registry.Items[id] = new ClothingDefinition { ID = id };
        // The cache is cleared through reflection because it is private and static, and it would
        // otherwise outlive the test.
        Registry.Items.Remove(missing);
        ((IDictionary)typeof(EmployeeUniforms).GetField("Uniforms", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
    }
}
