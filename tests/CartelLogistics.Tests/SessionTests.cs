/*
 * Exercises the mod's per-save session lifecycle in a simulated game: loading a host save starts
 * an operations session, a game save writes the routes to routes.json under the save's Modded
 * folder, and losing the host, the loaded game or the local player ends the session. Each test
 * builds a Game, drives it with Frames and flips static flags such as InstanceFinder.IsHost or
 * SaveManager.SaveError, which the test must restore itself. It also covers converting a Version 1
 * routes file with a one-time backup, stopping on an invalid file, and checking that every Harmony
 * patch class is applied.
 */
using Il2CppFishNet;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using UnityEngine;
using Xunit;

namespace CartelLogistics.Tests;

public class SessionTests
{
    /// <summary>
    /// Builds the path Modded/CartelLogistics/routes.json under a save folder and creates its
    /// directory, writing json only when one is given; the path is returned either way so callers
    /// can derive the backup path or delete the file.
    /// </summary>
    static string Routes(string folder, string? json = null)
    {
        var file = Path.Combine(folder, "Modded", "CartelLogistics", "routes.json");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        if (json != null) File.WriteAllText(file, json);
        return file;
    }

    [Fact]
    public void ALoadedHostSaveBeginsASessionAndAGameSaveWritesTheRoutes()
    {
        using var game = new Game();
        var home = game.AddProperty("home", Vector3.zero);
        game.AddLot(home, new Vector3(0, 0, 10));
        var driver = game.Hire(Role.Driver, home);
        var stops = DriverRoutes.AvailableStops().Select(option => option.Stop).ToList();
        // The second argument is left empty and every available stop is passed, so the reloaded
        // route must hold exactly these stops in this order.
        game.Operations.ConfigureRoute(driver.ID, "", stops);
        game.Saving.Save();
        Game next = null!;
        // Restart runs inside Game.Log so the load message written while the next session starts
        // is captured; the new Game is disposed separately by the using below.
        var log = Game.Log(() => next = game.Restart());
        using var _ = next;
        Assert.Contains($"Loaded logistics for {Path.GetFileName(game.SaveFolder)} with 1 routes.", log);
        var route = Assert.Single(next.Operations.Data.Routes);
        Assert.Equal(driver.ID, route.DriverId);
        Assert.Equal(stops, route.Stops);
    }

    [Fact]
    public void AFailedGameSaveWritesNoRoutesAndAFailedWriteIsLoggedAndNotified()
    {
        using var game = new Game();
        // While the game's own save fails, no Modded folder may appear, so routes are written only
        // after a successful game save.
        SaveManager.SaveError = true;
        game.Saving.Save();
        Assert.False(Directory.Exists(Path.Combine(game.SaveFolder, "Modded")));
        SaveManager.SaveError = false;
        // A plain file named Modded blocks creating the folder, so the routes write itself fails;
        // that failure must both log an error and send exactly one notification.
        File.WriteAllText(Path.Combine(game.SaveFolder, "Modded"), "a file where the folder goes");
        Assert.Contains("[Error] Could not save the logistics routes.", Game.Log(game.Saving.Save));
        Assert.Equal("Could not save logistics routes. Check the MelonLoader log.", Assert.Single(game.Notifications.Sent).Subtitle);
    }

    [Fact]
    public void RoutesTickOnlyWhileTheGameIsNotSavingAndAPlayerIsActive()
    {
        using var game = new Game();
        var driver = game.Hire(Role.Driver, game.AddProperty("home", Vector3.zero));
        game.Operations.ConfigureRoute(driver.ID, "", []);
        var route = game.Operations.Data.Routes[0];
        // Two frames while saving and two with the player deactivated must leave the status at
        // Ready; only the one frame after reactivation updates it.
        game.Saving.IsSaving = true;
        game.Frames(2);
        game.Saving.IsSaving = false;
        game.Player.gameObject.SetActive(false);
        game.Frames(2);
        Assert.Equal("Ready", game.Operations.Status(route));
        game.Player.gameObject.SetActive(true);
        game.Frames(1);
        Assert.Equal("Assign a vehicle and two distinct parking stops.", game.Operations.Status(route));
    }

    [Fact]
    public void LosingTheHostTheSaveOrThePlayerEndsTheSessionAndAGuestRefreshesPay()
    {
        using var game = new Game();
        var soldier = game.Hire(Role.Soldier, game.AddProperty("home", Vector3.zero));
        // An ended session has no current operations and no listener left on onSaveComplete, so
        // resuming cannot subscribe twice.
        void Ended()
        {
            Assert.Null(CartelLogisticsMod.CurrentOperations);
            Assert.Equal(0, game.Saving.onSaveComplete.ListenerCount);
        }
        // Each pair ends the session one way and then restores it; the wage set to 1 just before
        // the host flag drops must read 160 by the end of the loop, showing pay is refreshed.
        foreach (var (end, resume) in new (Action, Action)[]
        {
            (() => { soldier.DailyWage = 1f; InstanceFinder.IsHost = false; }, () => InstanceFinder.IsHost = true),
            (() => game.Load.IsGameLoaded = false, () => game.Load.IsGameLoaded = true),
            (() => Player.Local = null, () => Player.Local = game.Player),
        })
        {
            end();
            game.Frames(1);
            Ended();
            resume();
            game.Frames(1);
            Assert.NotNull(CartelLogisticsMod.CurrentOperations);
        }
        Assert.Equal(160f, soldier.DailyWage);
        // Quit ends the session at once, before any frame runs; unloading the Main scene
        // afterwards keeps it ended.
        game.Host.Quit();
        Ended();
        game.Frames(1);
        game.Host.UnloadScene("Main");
        Assert.Null(CartelLogisticsMod.CurrentOperations);
    }

    [Fact]
    public void AVersion1FileIsConvertedWithOneBackupAndRoutesWithoutTwoStopsDisabled()
    {
        using var game = new Game();
        var home = game.AddProperty("home", Vector3.zero);
        game.AddLot(home, new Vector3(0, 0, 10));
        game.AddShelf(home, "Shelf", Vector3.one);
        game.AddLot(game.AddProperty("shop", new Vector3(100, 0, 0), business: true), new Vector3(100, 0, 10));
        // Version 1 routes have one Pickup and one Destination instead of a stop list; route a
        // points at the home's real stash and route b at an id that no longer exists.
        string Route(string driver, string pickup) =>
            $$$"""{"DriverId":"{{{driver}}}","Enabled":true,"Pickup":{"Id":"{{{pickup}}}","Label":"","Kind":1},"Destination":{"Id":"shop","Label":"","Kind":2}}""";
        var v1 = $$"""{"Version":1,"Routes":[{{Route("a", World.Stashes(home).Single().Id)}},{{Route("b", "gone")}}]}""";
        var folder = Path.Combine(game.SaveFolder, "Old save");
        var backup = Path.Combine(Path.GetDirectoryName(Routes(folder, v1))!, "routes-v1.json.bak");
        game.Load.LoadedGameFolderPath = folder;
        game.Frames(1);
        var routes = game.Operations.Data.Routes;
        // Route a converts to two stops and stays enabled, while route b resolves only one stop
        // and is disabled; both get the review status.
        Assert.Equal((2, true), (routes[0].Stops.Count, routes[0].Enabled));
        Assert.Equal((1, false), (routes[1].Stops.Count, routes[1].Enabled));
        Assert.All(routes, route => Assert.Equal("Review the migrated parking stops and label the pickup and dropoff shelves.", game.Operations.Status(route)));
        Assert.Equal(v1, File.ReadAllText(backup));
        // Overwriting the backup and then loading the old save again shows the backup is written
        // once and never replaced, and switching saves leaves exactly one onSaveComplete listener.
        File.WriteAllText(backup, "first backup");
        game.Load.LoadedGameFolderPath = game.SaveFolder;
        game.Frames(1);
        game.Load.LoadedGameFolderPath = folder;
        game.Frames(1);
        Assert.Equal("first backup", File.ReadAllText(backup));
        Assert.Equal(1, game.Saving.onSaveComplete.ListenerCount);
    }

    [Fact]
    public void AnInvalidRoutesFileStopsTheSessionUntilTheSaveIsLoadedAgain()
    {
        var folder = Directory.CreateTempSubdirectory("CartelLogisticsSave_").FullName;
        // A blank DriverId makes this Version 2 file invalid, which stops the mod for the whole
        // session.
        var file = Routes(folder, """{"Version":2,"Routes":[{"DriverId":" "}]}""");
        Game game = null!;
        var log = Game.Log(() => game = new Game(saveFolder: folder));
        using var _ = game;
        Assert.Contains("[Error] Cartel Logistics stopped for this session.", log);
        // Deleting the bad file and running frames does not revive the session; only unloading and
        // reloading the game starts a fresh one.
        File.Delete(file);
        game.Frames(2);
        Assert.Null(CartelLogisticsMod.CurrentOperations);
        game.Load.IsGameLoaded = false;
        game.Frames(1);
        game.Load.IsGameLoaded = true;
        game.Frames(1);
        Assert.NotNull(CartelLogisticsMod.CurrentOperations);
    }
}

public class PatchTests
{
    [Fact]
    public void EveryPatchClassOfTheModIsApplied()
    {
        using var game = new Game();
        // Collects the declaring types of every prefix and postfix registered with Harmony once
        // the game is up, then requires each type carrying a HarmonyPatch attribute to be among
        // them.
        var applied = HarmonyLib.Harmony.GetAllPatchedMethods()
            .Select(HarmonyLib.Harmony.GetPatchInfo)
            .SelectMany(info => info.Prefixes.Concat(info.Postfixes))
            .Select(patch => patch.PatchMethod.DeclaringType)
            .ToHashSet();
        var patchClasses = typeof(CartelLogisticsMod).Assembly.GetTypes()
            .Where(type => type.GetCustomAttributes(typeof(HarmonyLib.HarmonyPatch), false).Length > 0);
        Assert.All(patchClasses, type => Assert.Contains(type, applied));
    }
}
