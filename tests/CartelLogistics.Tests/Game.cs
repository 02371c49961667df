/*
 * Builds a fresh game world for each test and tears it down afterwards. The constructor resets
 * static registries left by the previous test and points preferences into a new or reused save
 * folder. It loads the mod through MelonHost before creating the managers, road graph, employee
 * prefabs and player, then runs one frame so the mod sees the loaded save. Tests then add
 * properties, lots, shelves and vans, hire staff through the mod, and advance time with Frames or
 * FramesUntil. Parallel runs are disabled because all of this lives in shared static state.
 */
using System.Reflection;
using Il2Cpp;
using Il2CppFishNet;
using Il2CppFishNet.Managing;
using Il2CppPathfinding;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.EntityFramework;
using Il2CppScheduleOne.GameTime;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.ObjectScripts;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.Management;
using Il2CppScheduleOne.Variables;
using Il2CppScheduleOne.Vehicles;
using MelonLoader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CartelLogistics.Tests;

/// <summary>
/// A game on the stand-in world with the mod loaded through the host's part: a fresh scene, a
/// save folder, the game's managers, and a local player. Hosting starts the save loaded.
/// </summary>
internal sealed class Game : IDisposable
{
    public readonly MelonHost Host;
    public readonly string SaveFolder;
    public readonly LoadManager Load;
    public readonly SaveManager Saving;
    public readonly EmployeeManager Employees;
    public readonly MoneyManager Money;
    public readonly TimeManager Clock;
    public readonly LevelManager Levels;
    public readonly VehicleManager Vehicles;
    public readonly NotificationsManager Notifications;
    public readonly ManagementInterface Management;
    public readonly AstarPath Roads;
    public readonly Player Player;

    public Game(bool host = true, string? saveFolder = null)
    {
        // These statics outlive a Game, so they are cleared before the mod loads; otherwise
        // properties, dealers or commands from an earlier test would leak in.
        Time.time = Time.unscaledTime = 0f;
        InstanceFinder.IsHost = host;
        SaveManager.SaveError = false;
        Il2CppScheduleOne.GameInput.IsTyping = false;
        Player.Local = null;
        Player.PlayerList.Clear();
        Property.OwnedProperties.Clear();
        Business.OwnedBusinesses.Clear();
        Dealer.AllPlayerDealers.Clear();
        Il2CppScheduleOne.NPCs.NPCManager.NPCRegistry.Clear();
        S1API.Console.ConsoleCommands.Registered.Clear();
        S1API.Entities.NPC.Registered.Clear();
        S1API.Cartel.Cartel.Instance = null;
        // A null folder gives a new temp directory; Restart passes the old one so saved data
        // carries over.
        SaveFolder = saveFolder ?? Directory.CreateTempSubdirectory("CartelLogisticsSave_").FullName;
        // Preferences are set to the save folder's file before the mod loads, so the mod's entries
        // live beside the save and Restart reads them back.
        MelonPreferences.FilePath = Path.Combine(SaveFolder, "MelonPreferences.cfg");
        MelonPreferences.Reset();
        Host = MelonHost.Load(typeof(CartelLogisticsMod).Assembly);

        var managers = new GameObject("Managers");
        Load = managers.AddComponent<LoadManager>();
        Saving = managers.AddComponent<SaveManager>();
        Employees = managers.AddComponent<EmployeeManager>();
        Money = managers.AddComponent<MoneyManager>();
        Clock = managers.AddComponent<TimeManager>();
        Levels = managers.AddComponent<LevelManager>();
        Vehicles = managers.AddComponent<VehicleManager>();
        Notifications = managers.AddComponent<NotificationsManager>();
        Management = managers.AddComponent<ManagementInterface>();
        managers.AddComponent<VariableDatabase>();
        managers.AddComponent<ServerManager>();
        Roads = new GameObject("Roads").AddComponent<AstarPath>();
        // AddRoad puts its nodes at graph index 0, this graph.
        Roads.GraphNames.Add("General Vehicle Graph");
        Employees.EmployeePrefabs[EEmployeeType.Handler] = new Packager { SigningFee = 500f, DailyWage = 100f };
        Employees.EmployeePrefabs[EEmployeeType.Cleaner] = new Cleaner { SigningFee = 400f, DailyWage = 80f };
        Money.cashBalance = 10000f;
        // 1200 is read as 12:00; CashTests' StartMin adds 720 minutes for it.
        Clock.CurrentTime = 1200;
        Player = new GameObject("Player").AddComponent<Player>();
        Load.LoadedGameFolderPath = SaveFolder;
        Load.IsGameLoaded = host;
        // One frame lets the mod react to the managers and the loaded save made above.
        Frames(1);
    }

    public CartelLogisticsMod Mod => (CartelLogisticsMod)Host.Mod;

    /// <summary>
    /// The ! only silences the compiler; before the mod creates operations this is null.
    /// </summary>
    public Operations Operations => CartelLogisticsMod.CurrentOperations!;

    public void Frames(int count, float seconds = 0.5f)
    {
        // Each frame advances the host by the given seconds, half a second by default.
        for (var frame = 0; frame < count; frame++) Host.Frame(seconds);
    }

    /// <summary>Runs frames until the condition holds, failing after the given game seconds.</summary>
    public void FramesUntil(Func<bool> condition, float seconds = 120f)
    {
        // The condition is checked before any frame, so one already true costs none; the default
        // 120 seconds allows 240 frames.
        for (var waited = 0f; !condition(); waited += 0.5f)
        {
            Assert.True(waited < seconds, "The world did not reach the expected state in time.");
            Frames(1);
        }
    }

    public Property AddProperty(string code, Vector3 at, bool business = false)
    {
        // A business goes only to OwnedBusinesses and a plain property only to OwnedProperties,
        // never both.
        var property = business ? new GameObject(code).AddComponent<Business>() : new GameObject(code).AddComponent<Property>();
        property.PropertyCode = code;
        property.PropertyName = code;
        property.IsOwned = true;
        property.transform.position = at;
        property.SpawnPoint = Marker("Spawn", at);
        property.NPCSpawnPoint = Marker("Entrance", at);
        property.BoundsCenter = at;
        property.BoundsSize = new Vector3(40f, 20f, 40f);
        if (property is Business shop) Business.OwnedBusinesses.Add(shop);
        else Property.OwnedProperties.Add(property);
        return property;
    }

    /// <summary>A parking lot under the property with one spot and a road node beside it.</summary>
    public ParkingLot AddLot(Property property, Vector3 at)
    {
        var lot = new GameObject("Lot").AddComponent<ParkingLot>();
        lot.transform.SetParent(property.transform);
        lot.transform.position = at;
        var spot = new GameObject("Spot").AddComponent<ParkingSpot>();
        spot.transform.SetParent(lot.transform);
        spot.AlignmentPoint = Marker("Alignment", at);
        lot.ParkingSpots.Add(spot);
        // Each lot gets a road node at its own position, so every lot can be reached by road.
        AddRoad(at);
        return lot;
    }

    public void AddRoad(Vector3 at) => Roads.Nodes.Add(new GraphNode { position = at, Walkable = true, GraphIndex = 0 });

    /// <summary>A shelf (placeable storage) of the property named with the given management name.</summary>
    public StorageEntity AddShelf(Property property, string name, Vector3 at, int slots = 4)
    {
        var item = new GameObject(name).AddComponent<PlaceableStorageEntity>();
        // The management name is also the GameObject name, and it is what labels such as Dropoff
        // match.
        item.ManagementName = name;
        item.transform.position = at;
        item.transform.SetParent(property.transform);
        var storage = item.gameObject.AddComponent<StorageEntity>();
        // Four slots by default, the limit CashShelf relies on.
        storage.SetSlotCount(slots);
        item.StorageEntity = storage;
        property.BuildableItems.Add(item);
        return storage;
    }

    public LandVehicle AddVan(Vector3 at, int trunkSlots = 4)
    {
        var van = new GameObject("Van").AddComponent<LandVehicle>();
        van.VehicleName = "Veeper";
        van.IsPlayerOwned = true;
        van.transform.position = at;
        van.Storage = van.gameObject.AddComponent<StorageEntity>();
        van.Storage.SetSlotCount(trunkSlots);
        // Registering the van makes it a player-owned vehicle, which the driver's vehicle picker
        // lists.
        Vehicles.PlayerOwnedVehicles.Add(van);
        return van;
    }

    /// <summary>Hires through the mod's own hiring and makes the employee ready to work.</summary>
    public Employee Hire(Role role, Property property)
    {
        // On failure the mod's message becomes the assertion text; on success the new employee is
        // the property's last.
        Assert.True(World.TryHire(property, role, 0f, out var message), message);
        var employee = property.Employees[property.Employees.Count - 1];
        // A home and today's pay are set so the employee is ready to work at once.
        employee.Home = new GameObject("Locker").AddComponent<EmployeeHome>();
        employee.PaidForToday = true;
        return employee;
    }

    public static ItemInstance Item(string id, int quantity, int stackLimit = 20) =>
        new StorableItemInstance { Definition = new ItemDefinition { ID = id, Name = id, StackLimit = stackLimit }, Quantity = quantity };

    public static Transform Marker(string name, Vector3 at)
    {
        var marker = new GameObject(name).transform;
        marker.position = at;
        return marker;
    }

    public void Dispose()
    {
        Host.UnloadScene("Main");
        Host.Quit();
        // An IOException from a file still in use is ignored, so the test passes and the folder
        // may stay behind.
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
    }

    /// <summary>Quits this game and starts the next on the same save folder and preferences file.</summary>
    public Game Restart()
    {
        Host.UnloadScene("Main");
        Host.Quit();
        // The folder is not deleted here, and the new game hosts, as the default does.
        return new Game(saveFolder: SaveFolder);
    }

    /// <summary>What the action writes to the console, where the MelonLoader log goes.</summary>
    public static string Log(Action action)
    {
        // Both streams go to one writer and are restored in finally, so an exception from the
        // action still restores the console and then propagates.
        var (output, error) = (Console.Out, Console.Error);
        var log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try { action(); }
        finally { Console.SetOut(output); Console.SetError(error); }
        return log.ToString();
    }
}
