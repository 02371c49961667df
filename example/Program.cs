// The host's part: loads the mod by its MelonInfo as MelonLoader would, makes a temporary save
// folder the loaded game on the host with a local player, runs frames, saves and unloads.
using System.Reflection;
using Il2CppFishNet;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using UnityEngine;

var save = Directory.CreateTempSubdirectory("SaveGame_").FullName;
MelonPreferences.FilePath = Path.Combine(save, "MelonPreferences.cfg");
var host = MelonHost.Load(Assembly.Load("CartelLogistics"));

InstanceFinder.IsHost = true;
var game = new GameObject("Managers");
var load = game.AddComponent<LoadManager>();
var saving = game.AddComponent<SaveManager>();
new GameObject("Player").AddComponent<Player>();
load.LoadedGameFolderPath = save;
load.IsGameLoaded = true;

for (var frame = 0; frame < 6; frame++) host.Frame(0.5f);
saving.Save();
host.UnloadScene("Main");

var routes = Path.Combine(save, "Modded", "CartelLogistics", "routes.json");
Console.WriteLine(File.Exists(routes) ? $"Routes written to {routes}" : "No routes were written.");
