// Stand-in for the MelonLoader host, with S1API's start-up part: loads a mod assembly by its
// MelonInfo, applies its Harmony patches, initializes it, builds its phone apps into the phone,
// registers its console commands, then runs frames and scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using S1API.Console;
using S1API.PhoneApp;
using UnityEngine;

namespace MelonLoader
{
    public sealed class MelonHost
    {
        // A process patches each mod assembly once, as one game run loads the mod once.
        private static readonly HashSet<Assembly> Patched = new();

        public MelonMod Mod { get; }

        public List<PhoneApp> Apps { get; } = new();

        private MelonHost(MelonMod mod) { Mod = mod; }

        public static MelonHost Load(Assembly assembly)
        {
            var info = assembly.GetCustomAttribute<MelonInfoAttribute>()
                ?? throw new InvalidOperationException($"{assembly.GetName().Name} has no MelonInfo attribute.");
            var host = new MelonHost((MelonMod)Activator.CreateInstance(info.SystemType));
            lock (Patched)
                if (Patched.Add(assembly)) new Harmony(info.Name).PatchAll(assembly);
            host.Mod.OnInitializeMelon();
            var types = assembly.GetTypes().Where(type => type.IsClass && !type.IsAbstract).ToArray();
            foreach (var type in types.Where(typeof(BaseConsoleCommand).IsAssignableFrom))
                ConsoleCommands.Register((BaseConsoleCommand)Activator.CreateInstance(type));
            var phone = new GameObject("Phone", typeof(RectTransform));
            ((RectTransform)phone.transform).sizeDelta = new Vector2(1200f, 800f);
            foreach (var type in types.Where(typeof(PhoneApp).IsAssignableFrom))
            {
                var app = (PhoneApp)Activator.CreateInstance(type);
                app.Build(phone.transform);
                host.Apps.Add(app);
            }
            return host;
        }

        // One frame of the given length: the game's own per-frame work, then the mod's update.
        public void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            Time.time += seconds;
            Time.unscaledTime += seconds;
            Il2CppScheduleOne.NPCs.NPCManager.Tick();
            foreach (var vehicle in UnityEngine.Object.FindObjectsOfType<Il2CppScheduleOne.Vehicles.LandVehicle>()) vehicle.UpdatePhysics();
            Mod.OnUpdate();
            UnityEngine.Object.DestroyPending();
        }

        // Unloading a scene destroys every object in it, then tells the mod.
        public void UnloadScene(string sceneName)
        {
            foreach (var gameObject in GameObject.Live.Where(gameObject => gameObject.transform.parent == null).ToArray())
                UnityEngine.Object.DestroyImmediate(gameObject);
            Mod.OnSceneWasUnloaded(-1, sceneName);
        }

        public void Quit() => Mod.OnDeinitializeMelon();
    }
}
