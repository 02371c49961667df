/*
 * Tests the Driver and Soldier editors that the mod places in the management clipboard. Select
 * picks employees in the management interface and returns the active editor. Click presses the one
 * visible button whose caption starts with a given text, and Texts reads the visible texts in
 * hierarchy order, so each assertion shows the editor's screen after a step. Routes and soldier
 * duties end up in Operations. Vanilla staff, several selected employees and non-host players must
 * keep the game's own panel or get only a message.
 */
using Il2CppScheduleOne.Delivery;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Management;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.NPCs.Behaviour;
using Il2CppScheduleOne.UI.Management;
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CartelLogistics.Tests;

public class ClipboardTests
{
    [Fact]
    public void ADriverRouteBuiltByClicksIsHeldByOperations()
    {
        using var game = new Game();
        var depot = game.AddProperty("Depot", Vector3.zero);
        var dock = new GameObject("Dock").AddComponent<LoadingDock>();
        dock.Name = "Dock A";
        // This lot belongs to the dock, so the picker names it "Depot · Dock A"; the next lot,
        // which has no dock, becomes "Depot · Parking 2".
        dock.Parking = game.AddLot(depot, new(5f, 0f, 0f));
        depot.LoadingDocks = [dock];
        game.AddLot(depot, new(-5f, 0f, 0f));
        game.AddProperty("Shop", new(200f, 0f, 0f), business: true);
        // Unparented, this lot belongs to no property; the picker names it after the Shop 10 m
        // away.
        game.AddLot(depot, new(190f, 0f, 0f)).transform.SetParent(null);
        var dealer = new GameObject("Dealer").AddComponent<Dealer>();
        dealer.ID = "benji"; dealer.FullName = "Benji Coleman"; dealer.IsRecruited = true;
        // The dealer's home and idle point add the two stops listed under the dealer's name.
        dealer.Home = Game.Marker("Home", new(180f, 0f, 0f)).gameObject.AddComponent<NPCEnterableBuilding>();
        dealer.Behaviour.GetBehaviour<IdleBehaviour>().IdlePoint = Game.Marker("Bench", new(170f, 0f, 0f));
        Dealer.AllPlayerDealers.Add(dealer);
        // sqrt(30² + 40²) = 50, the distance from the origin where the depot stands, which the
        // picker shows as "(50 m)".
        var van = game.AddVan(new(30f, 0f, 40f));
        var driver = game.Hire(Role.Driver, depot);

        var editor = Select(game, driver);
        Assert.Equal($"{driver.FullName} (Driver)", game.Management.SelectionInfo.Title.text);
        Click(editor, "Choose vehicle");
        // The vehicle button shows only the first six characters of the GUID, while the route
        // keeps the full string (checked at 389).
        var id = van.GUID.ToString()[..6];
        Assert.Equal(["Choose vehicle", "Back", "Unassign vehicle", $"Veeper [{id}] (50 m)"], Texts(editor));
        Click(editor, "Veeper");
        // With a vehicle but no stops, the assignment is saved with a note on what is still
        // missing.
        Assert.Contains("Assignment saved. The Driver needs a vehicle and two distinct stops.", Texts(editor));
        Click(editor, "Add stop");
        // Five stops fill two pages of four, so the Shop lot is reached only through Next.
        Assert.Equal(["Choose a parking stop", "Back", "Benji Coleman · Home", "Benji Coleman · Idle spot", "Depot · Dock A", "Depot · Parking 2", "Previous", "1 / 2", "Next"], Texts(editor));
        Click(editor, "Next");
        Assert.Equal(["Choose a parking stop", "Back", "Shop · Nearby parking", "Previous", "2 / 2", "Next"], Texts(editor));
        Click(editor, "Shop");
        Click(editor, "Add stop");
        Click(editor, "Depot · Dock A");
        // With two distinct stops the route is complete and the shorter message replaces the note.
        Assert.Contains("Driver assignment saved.", Texts(editor));
        Click(editor, "2. Depot · Dock A");
        Click(editor, "Move up");
        // Moving the second stop up swaps the two stops, and the route in Operations follows.
        Assert.Equal(["Vehicle", "Veeper", "Route stops", "Add stop", "1. Depot · Dock A", "2. Shop · Nearby parking", "Driver assignment saved."], Texts(editor));
        var route = game.Operations.FindDriverRoute(driver.ID)!;
        Assert.Equal(van.GUID.ToString(), route.VanId);
        Assert.Equal(["Depot", "Shop"], route.Stops.Select(stop => stop.PropertyCode));
        Click(editor, "2. Shop");
        Click(editor, "Remove stop");
        // Removing one stop leaves a one-stop route, still held under the driver's ID.
        Assert.Equal(["Depot"], route.Stops.Select(stop => stop.PropertyCode));
    }

    [Fact]
    public void ASoldierGuardsAnotherAndACircleOfBodyguardsIsRefused()
    {
        using var game = new Game();
        var house = game.AddProperty("House", Vector3.zero);
        // The shelf becomes the house's first buildable item, the only rack offered.
        game.AddShelf(house, "Rack", Vector3.one);
        var guard = game.Hire(Role.Soldier, house);
        var boss = game.Hire(Role.Soldier, house);

        var editor = Select(game, guard);
        Assert.Equal($"{guard.FullName} (Soldier)", game.Management.SelectionInfo.Title.text);
        Click(editor, "Choose storage");
        var id = house.BuildableItems[0].GUID.ToString();
        Assert.Equal(["Choose an equipment rack", "Back", "Unassign rack", $"Storage [{id[..6]}]"], Texts(editor));
        Click(editor, "Storage");
        Click(editor, "Patrol property");
        // The duty list offers patrol and a Guard entry for each other soldier, here only the
        // boss.
        Assert.Equal(["Choose a duty", "Back", "Patrol property", "Guard " + boss.FullName], Texts(editor));
        Click(editor, "Guard");
        Assert.Equal(["Duty", "Guard " + boss.FullName, "Equipment rack", $"Storage [{id[..6]}]", "Bodyguard assignment saved."], Texts(editor));
        Click(editor, "Storage");
        Click(editor, "Unassign rack");
        // Unassigning the rack keeps the guard duty and brings back the Choose storage button.
        Assert.Equal(["Duty", "Guard " + boss.FullName, "Equipment rack", "Choose storage", "Bodyguard assignment saved."], Texts(editor));

        editor = Select(game, boss);
        Click(editor, "Patrol property");
        // Guard makes the boss guard the guard, who already guards the boss, closing a two-person
        // circle.
        Click(editor, "Guard");
        Assert.Contains("That assignment would create a circle of bodyguards.", Texts(editor));
        Assert.Null(game.Operations.FindSoldierAssignment(boss.ID));
        var duty = game.Operations.FindSoldierAssignment(guard.ID)!;
        // The refused change leaves the boss unassigned and the guard's duty as it was; its rack
        // is null after the unassign above.
        Assert.Equal((boss.ID, null), (duty.TargetId, duty.RackId));
    }

    [Fact]
    public void VanillaStaffSeveralSelectedAndGuestsKeepTheNativeClipboard()
    {
        using var game = new Game();
        var house = game.AddProperty("House", Vector3.zero);
        var driver = game.Hire(Role.Driver, house);
        var handler = game.Employees.CreateEmployee(house, EEmployeeType.Handler);
        var canvas = new GameObject("Canvas").AddComponent<ManagementWorldspaceCanvas>();
        canvas.HoveredConfigurable = (IConfigurable)driver;
        // The prompt is refreshed only by Update, so each hover change needs a call.
        canvas.Update();
        Assert.Equal("Manage Driver", canvas._currentPromptMessage);
        canvas.HoveredConfigurable = (IConfigurable)handler;
        canvas.Update();
        Assert.Equal("Manage Handler", canvas._currentPromptMessage);

        Select(game, driver);
        // A Driver is shown with the Handler panel, but its native station and route buttons must
        // not respond, while the real Handler's do.
        var panel = (PackagerConfigPanel)game.Management.CurrentPanel;
        Assert.False(panel.StationsUI.Button.Click() || panel.RoutesUI.Button.Click());
        // A vanilla Handler gets no editor, so Select returns null.
        Assert.Null(Select(game, handler));
        Assert.Equal("Handler", game.Management.SelectionInfo.Title.text);
        panel = (PackagerConfigPanel)game.Management.CurrentPanel;
        Assert.True(panel.StationsUI.Button.Click() && panel.RoutesUI.Button.Click());
        Assert.Equal(["Select one employee to edit their assignments."], Texts(Select(game, driver, handler)));
        Assert.Equal("Handler (x2)", game.Management.SelectionInfo.Title.text);

        // Once the player is no longer host, a frame passes so the mod notices before the next
        // selection.
        Il2CppFishNet.InstanceFinder.IsHost = false;
        game.Frames(1);
        Assert.Equal(["The host manages this employee’s assignments."], Texts(Select(game, driver)));
    }

    [Fact]
    public void TheClipboardCheckOpensBothEditorsPickers()
    {
        using var game = new Game();
        // Without a Driver or Soldier there is nothing to open, so the check reports that it was
        // skipped.
        Assert.Equal("Clipboard check skipped. Hire a Driver or Soldier first.", Diagnostics.CheckClipboard());
        var house = game.AddProperty("House", Vector3.zero);
        game.Hire(Role.Driver, house);
        game.Hire(Role.Soldier, house);
        Assert.Equal("Clipboard check passed. Native Driver vehicle and parking pickers and Soldier duty and equipment rack pickers responded.", Diagnostics.CheckClipboard());
        game.Frames(1);
        // After a frame the check must leave no panels behind in the container.
        Assert.Equal(0, game.Management.PanelContainer.childCount);
    }

    /// <summary>
    /// Selection goes through an Il2Cpp list, as ManagementInterface.Select takes one.
    /// SingleOrDefault gives null when no editor is active and throws if two are.
    /// </summary>
    static Transform Select(Game game, params Employee[] selection)
    {
        var list = new Il2CppSystem.Collections.Generic.List<IConfigurable>();
        foreach (var configurable in selection) list.Add((IConfigurable)configurable);
        game.Management.Select(list);
        // An editor replaced in this frame stays, inactive, until the frame ends.
        return Enumerable.Cast<Transform>(game.Management.CurrentPanel.transform)
            .SingleOrDefault(child => child.gameObject.activeSelf && child.gameObject.name == DriverClipboard.ContentName);
    }

    /// <summary>
    /// Fetches inactive components too, then keeps those active in the hierarchy, so hidden pages
    /// and pickers drop out while order follows the hierarchy.
    /// </summary>
    static string[] Texts(Transform editor) =>
        editor.GetComponentsInChildren<TextMeshProUGUI>(true).Where(text => text.gameObject.activeInHierarchy).Select(text => text.text).ToArray();

    /// <summary>
    /// Single throws on zero or several matches, so each caption must be a prefix of exactly one
    /// visible button, e.g. "Storage" for "Storage [id]". The assertion fails when Click reports
    /// that the button did not respond.
    /// </summary>
    static void Click(Transform editor, string caption) =>
        Assert.True(editor.GetComponentsInChildren<Button>(true)
            .Single(button => button.gameObject.activeInHierarchy && button.GetComponentInChildren<TextMeshProUGUI>(true).text.StartsWith(caption)).Click());
}
