/*
 * Plays out cartel incidents against a test Game: ambushes on vans driving a route, scheduled
 * raids on a property, and incidents the cartel backs out of. It also checks the pure rules behind
 * ambush rolls and raider weapons. Cartel builds the shared setup, and a registered NPC's text
 * list collects every report. Ambush, armed and shotgun chances are set to 0 or 100, so each roll
 * has a fixed outcome. Progress is read from route status, texts, the goons' spawn state and their
 * combat targets as Frames and FramesUntil advance time.
 */
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.Cartel;
using Il2CppScheduleOne.Levelling;
using Il2CppScheduleOne.NPCs;
using UnityEngine;
using Xunit;

namespace CartelLogistics.Tests;

public class IncidentTests
{
    // A game past the minimum rank, with the cartel's goons (each holding a knife), Manny to text
    // and the player far from every site.
    static Game Cartel(int count, out List<string> texts, out CartelGoon[] goons)
    {
        var game = new Game();
        game.Levels.Rank = ERank.Kingpin;
        // At x -500 the player is far from every site these tests place, which lie between x 100
        // and 410.
        game.Player.transform.position = new Vector3(-500f, 0f, 0f);
        // A fresh Cartel instance for each test keeps goons from earlier tests out of the pool.
        S1API.Cartel.Cartel.Instance = new();
        goons = new CartelGoon[count];
        for (var i = 0; i < count; i++)
        {
            goons[i] = new GameObject("Goon").AddComponent<CartelGoon>();
            goons[i].Behaviour.CombatBehaviour._defaultWeapon = new GameObject("Knife").AddComponent<AvatarMeleeWeapon>();
            S1API.Cartel.Cartel.Instance.GoonPool.Goons.Add(goons[i]);
        }
        var manny = new S1API.Entities.NPC("manny_oakfield");
        S1API.Entities.NPC.Registered[manny.ID] = manny;
        // texts aliases the NPC's message list, so later reads see every message sent after setup.
        texts = manny.Messaging.Texts;
        return game;
    }

    [Fact]
    public void ALoadedVanIsAmbushedLootedAndReportedThenDrivesOn()
    {
        using var game = Cartel(2, out var texts, out var goons);
        // With ambush chance 100 the ambush is certain, and with armed chance 0 the goons keep
        // their knives.
        CartelLogisticsMod.CurrentSettings.SetAmbushChance(100);
        CartelLogisticsMod.CurrentSettings.SetArmedChance(0);
        var a = game.AddProperty("A", new Vector3(200f, 0f, 0f));
        game.AddLot(a, new Vector3(210f, 0f, 0f));
        game.AddLot(game.AddProperty("B", new Vector3(400f, 0f, 0f)), new Vector3(410f, 0f, 0f));
        var driver = game.Hire(Role.Driver, a);
        var van = game.AddVan(new Vector3(210f, 0f, 0f), 5);
        van.Agent.Blocked = true;
        // Every slot holds 5 weed, so the van is loaded; after 4 stacks are stolen, exactly one of
        // its 5 slots stays full.
        foreach (var slot in van.Storage.ItemSlots) slot.AddItem(Game.Item("weed", 5));
        // Reversing the stop order puts B · Parking 1 first, so the van, which starts beside A's
        // lot, drives straight to B.
        var stops = DriverRoutes.AvailableStops().Select(option => option.Stop).Reverse().ToList();
        game.Operations.ConfigureRoute(driver.ID, van.GUID.ToString(), stops);
        var route = game.Operations.Data.Routes[0];

        game.FramesUntil(() => game.Operations.Status(route) == "Driving to B · Parking 1");
        var departed = Time.time;
        game.FramesUntil(() => texts.Count > 0);
        // The warning text arrives exactly 9 seconds of game time after the drive to B begins.
        Assert.Equal(9f, Time.time - departed);
        Assert.Equal($"Cartel's closing in on {route.Name}'s vehicle on the way to B · Parking 1. Get to the Driver to defend the load.", texts[0]);
        // While the ambush is under way the van's controls and handbrake are overridden.
        Assert.True(van.handbrakeOverride && van.overrideControls);

        // No goon is spawned through the next 23 frames, and both goons appear on the 24th.
        game.Frames(23);
        Assert.DoesNotContain(goons, goon => goon.IsGoonSpawned);
        game.Frames(1);
        // One goon breaks off to the van to loot; the other, still where it spawned (13 behind the
        // van, 2.4 out on the ring), goes for the Driver, who got out.
        Assert.Equal(van.transform.position, goons[0].transform.position);
        // Adding 13 behind and 2.4 out gives the 15.4 along the van's backward axis.
        Assert.Equal(van.transform.position - van.transform.forward * 15.4f, goons[1].transform.position);
        Assert.Same(driver, goons[1].Behaviour.CombatBehaviour.Target);
        Assert.IsType<AvatarMeleeWeapon>(goons[1].Behaviour.CombatBehaviour._defaultWeapon);
        Assert.False(driver.IsInVehicle);

        goons[1].Health.TakeDamage(500f);
        game.Frames(10);
        // Alone, the looter turns to fight, and steals from beside the van.
        Assert.Same(driver, goons[0].Behaviour.CombatBehaviour.Target);
        game.FramesUntil(() => texts.Count > 1);
        // Four of the five stacks are gone and the Driver survived, so the report counts 4 stolen
        // and 0 killed.
        Assert.Equal($"Attackers withdrew at {route.Name}. 4 stacks stolen and 0 employees killed.", texts[1]);
        Assert.Single(van.Storage.ItemSlots, slot => slot.ItemInstance != null);
        // The standing goon goes back to the pool at once, the downed one stays.
        Assert.False(goons[0].IsGoonSpawned);
        Assert.True(goons[1].IsGoonSpawned);
        // The handbrake override is lifted when the ambush ends; after 7 frames the status returns
        // to driving, and no new text arrives in the next 30 frames.
        Assert.False(van.handbrakeOverride);
        Assert.Equal("Ambush ended.", game.Operations.Status(route));
        game.Frames(7);
        Assert.Equal("Driving to B · Parking 1", game.Operations.Status(route));
        game.Frames(30);
        Assert.Equal(2, texts.Count);

        // Ending the session releases the body.
        game.Load.IsGameLoaded = false;
        game.Frames(1);
        Assert.False(goons[1].IsGoonSpawned);
    }

    [Fact]
    public void AScheduledRaidWhoseGoonsAreAllDownedIsDefendedAndTheBodiesLaterReleased()
    {
        using var game = Cartel(2, out var texts, out var goons);
        // Shotgun chance 100 gives every raider the weapon registered at this path, and the knife
        // is kept so the test can check that it is restored later.
        CartelLogisticsMod.CurrentSettings.SetShotgunChance(100);
        var shotgun = new GameObject("Shotgun").AddComponent<AvatarRangedWeapon>();
        Resources.Register("Avatar/Equippables/PumpShotgun", shotgun.gameObject);
        var knife = goons[0].Behaviour.CombatBehaviour._defaultWeapon;
        var home = game.AddProperty("Home", new Vector3(100f, 0f, 0f));
        // The Soldier patrols 50 units out: beyond his own sight of the goons, within the call.
        home.EmployeeIdlePoints = [Game.Marker("Post", new Vector3(150f, 0f, 0f))];
        var soldier = game.Hire(Role.Soldier, home);
        // Another Soldier guards a Driver 57 units out, beyond the call.
        var driver = game.Hire(Role.Driver, home);
        driver.transform.position = new Vector3(157f, 0f, 0f);
        var guard = game.Hire(Role.Soldier, home);
        // guard is assigned to the Driver, who stands 57 units from Home.
        game.Operations.ConfigureSoldier(guard.ID, driver.ID, null);
        // The player stands at Home, 20 units off its centre, and becomes every goon's first
        // target.
        game.Player.transform.position = new Vector3(100f, 0f, 20f);
        game.Frames(2);
        // After two frames the next raid minute is drawn between 720 + 2880 = 3600 and 720 + 5760
        // = 6480.
        Assert.InRange(game.Operations.Data.NextRaidMinute, 720 + 48 * 60, 720 + 48 * 120);
        // Jumping to day 5 passes that minute, so the raid starts within 6 seconds, and the next
        // one is drawn from 7920 + 2880 = 10800 to 7920 + 5760 = 13680.
        game.Clock.ElapsedDays = 5;
        game.FramesUntil(() => texts.Count > 0, 6f);
        Assert.Equal("Cartel's headed to Home. Get there and protect your crew and stock.", texts[0]);
        Assert.InRange(game.Operations.Data.NextRaidMinute, 7920 + 48 * 60, 7920 + 48 * 120);
        // The goons stay despawned for 55 frames after the warning and spawn on the 56th.
        game.Frames(55);
        Assert.DoesNotContain(goons, goon => goon.IsGoonSpawned);
        game.Frames(1);
        Assert.All(goons, goon => Assert.True(goon.IsGoonSpawned));
        Assert.All(goons, goon => Assert.Same(shotgun, goon.Behaviour.CombatBehaviour._defaultWeapon));
        Assert.All(goons, goon => Assert.Same(game.Player, goon.Behaviour.CombatBehaviour.Target));
        game.FramesUntil(() => soldier.Behaviour.CombatBehaviour.Target is CartelGoon, 6f);
        // The guard 57 units out never takes a target, while the patrolling Soldier does.
        Assert.Null(guard.Behaviour.CombatBehaviour.Target);

        // Managed goons keep their schedule off and can be neither despawned nor hidden.
        foreach (var goon in goons)
        {
            goon.GetComponent<NPCScheduleManager>().EnableSchedule();
            goon.Despawn();
            goon.Health.TakeDamage(500f);
            goon.AttackEntity(game.Player);
            goon.SetVisible(false);
        }
        // The 500 damage downs every goon, and every attempt to despawn, hide or reschedule them,
        // or to start their combat, is undone.
        Assert.All(goons, goon => Assert.True(goon.IsGoonSpawned && goon.isVisible && !goon.GetComponent<NPCScheduleManager>().ScheduleEnabled));
        Assert.All(goons, goon => Assert.False(goon.Behaviour.CombatBehaviour.Active));
        driver.Health.TakeDamage(500f);
        game.Frames(1);
        // With every goon down the raid counts as defended, and the Driver killed just before the
        // report is counted as the 1 employee lost.
        Assert.Equal("Defended at Home. 0 stacks stolen and 1 employees killed.", texts[1]);
        // The downed bodies stay for 89 frames and are released on the 90th, when the knife and
        // the schedule are handed back.
        game.Frames(89);
        Assert.All(goons, goon => Assert.True(goon.IsGoonSpawned));
        game.Frames(1);
        Assert.All(goons, goon => Assert.False(goon.IsGoonSpawned));
        Assert.Same(knife, goons[0].Behaviour.CombatBehaviour._defaultWeapon);
        Assert.True(goons[0].GetComponent<NPCScheduleManager>().ScheduleEnabled);
        // The shotgun asset is removed so later tests cannot draw it.
        Resources.Assets.Remove("Avatar/Equippables/PumpShotgun");
    }

    [Fact]
    public void TheCartelBacksOffWithoutWalkableGroundOrAFreeGoon()
    {
        using var game = Cartel(1, out var texts, out var goons);
        const string backedOff = "The cartel backed off before engaging.";
        // Roof is raised 10 units with no ground beneath it; StartRaid accepts the raid, but the
        // cartel backs off 56 frames later and the goon stays despawned.
        Assert.True(game.Operations.StartRaid(game.AddProperty("Roof", new Vector3(100f, 10f, 0f))));
        game.Frames(56);
        // Each back-off report follows that raid's warning, so it lands at index 1 for the first
        // raid and index 3 for the second.
        Assert.Equal(backedOff, texts[1]);
        Assert.False(goons[0].IsGoonSpawned);

        Assert.True(game.Operations.StartRaid(game.AddProperty("Yard", new Vector3(300f, 0f, 0f))));
        // Spawning the only goon elsewhere leaves no free goon for the Yard raid.
        S1API.Cartel.Cartel.Instance.GoonPool.SpawnGoonsAtPositions([Vector3.zero]);
        game.Frames(56);
        Assert.Equal(backedOff, texts[3]);
        // After backing off, no incident is left active.
        Assert.Null(game.Operations.Incident);
    }

    [Fact]
    public void AmbushRollsAndRaiderLoadoutsFollowTheirRules()
    {
        // For CanAmbush the roll must be below the chance (19 passes at 20, 20 fails), a first
        // argument below the second (5 against 6) refuses, and a false flag refuses even at chance
        // 100.
        Assert.True(IncidentRules.CanAmbush(6, 6, true, 20, 19));
        Assert.False(IncidentRules.CanAmbush(6, 6, true, 20, 20));
        Assert.False(IncidentRules.CanAmbush(5, 6, true, 100, 0));
        Assert.False(IncidentRules.CanAmbush(6, 6, false, 100, 0));
        // Choose gives no weapon when the third value reaches the first (60 against 60); below
        // that, a fourth value under the second (19 against 20) picks the shotgun, and 24 and 25
        // fall on either side of the split between M1911 and revolver.
        Assert.Null(RaiderLoadout.Choose(60, 20, 60, 0));
        Assert.Equal("Avatar/Equippables/PumpShotgun", RaiderLoadout.Choose(60, 20, 59, 19));
        Assert.Equal("Avatar/Equippables/Revolver", RaiderLoadout.Choose(60, 20, 0, 25));
        Assert.Equal("Avatar/Equippables/M1911", RaiderLoadout.Choose(60, 20, 0, 24));
    }
}
