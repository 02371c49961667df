/*
 * Drives hired soldiers through their assignments in a simulated game: guarding a driver,
 * patrolling the property's idle points, restocking weapons from a rack, and defending with
 * carried ammunition. Each test sets the assignment through Operations.ConfigureSoldier, passing a
 * driver id to guard, a rack id to restock, or neither to patrol, then advances frames or
 * simulated time and checks position, vehicle, inventory and health. The helpers build weapon item
 * definitions whose avatar assets are registered under Avatar/Equippables paths so they can be
 * found by path, and integer item instances whose Value holds rounds.
 */
using Il2CppFishNet;
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.Equipping;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.NPCs.Behaviour;
using UnityEngine;
using Xunit;

namespace CartelLogistics.Tests;

public class SoldierTests
{
    [Fact]
    public void AGuardFollowsItsTargetAndRidesInItsVehicleUntilItStops()
    {
        using var game = new Game();
        var home = game.AddProperty("Barn", Vector3.zero);
        var soldier = game.Hire(Role.Soldier, home);
        var driver = game.Hire(Role.Driver, home);
        // With the driver as target the soldier becomes a bodyguard and must be within 4 units of
        // the driver after two frames.
        Assert.Equal("Bodyguard assignment saved.", game.Operations.ConfigureSoldier(soldier.ID, driver.ID, null));
        driver.transform.position = new Vector3(12f, 0f, 0f);
        game.Frames(2);
        Assert.True(Vector3.Distance(soldier.transform.position, driver.transform.position) <= 4f);

        var van = game.AddVan(new Vector3(-15f, 0f, 0f));
        // While the van moves at 20 km/h the guard stays out and boards only once it stops; after
        // the driver leaves, the guard stays aboard until the van is stopped again.
        driver.EnterVehicle(null!, van);
        van.Speed_Kmh = 20f;
        game.Frames(4);
        Assert.Null(soldier.CurrentVehicle);
        van.Speed_Kmh = 0f;
        game.Frames(2);
        Assert.Same(van, soldier.CurrentVehicle);
        van.Speed_Kmh = 20f;
        driver.ExitVehicle();
        game.Frames(2);
        Assert.Same(van, soldier.CurrentVehicle);
        van.Speed_Kmh = 0f;
        game.Frames(1);
        Assert.Null(soldier.CurrentVehicle);
    }

    [Fact]
    public void APatrolWalksTheIdlePointsInTurnUntilItsShiftEnds()
    {
        using var game = new Game();
        var home = game.AddProperty("Barn", Vector3.zero);
        var a = new Vector3(5f, 0f, 0f);
        var c = new Vector3(0f, 0f, 9f);
        // The null idle point is visited as Vector3.zero, the property's position here, so the
        // patrol goes A, zero, C and wraps back to A, one leg per 16 frames.
        home.EmployeeIdlePoints = [Game.Marker("A", a), null!, Game.Marker("C", c)];
        var soldier = game.Hire(Role.Soldier, home);
        var idle = soldier.Behaviour.GetBehaviour<IdleBehaviour>();
        idle.IdlePoint = Game.Marker("Bench", new Vector3(-7f, 0f, 0f));
        Assert.Equal("Soldier assigned to patrol.", game.Operations.ConfigureSoldier(soldier.ID, null, null));
        game.Frames(2);
        var seen = new List<Vector3>();
        for (var leg = 0; leg < 4; leg++)
        {
            seen.Add(soldier.transform.position);
            game.Frames(16);
        }
        Assert.Equal([a, Vector3.zero, c, a], seen);

        // Setting the clock to 500 ends the shift: the soldier returns to idle at its own bench
        // point instead of a patrol point.
        game.Clock.CurrentTime = 500;
        game.Frames(2);
        Assert.True(idle.Active);
        Assert.Equal(idle.IdlePoint.position, soldier.transform.position);
    }

    [Fact]
    public void ARestockRunBacksOffAnUnreachableRackThenArmsTheSoldierAndSleepKeepsIt()
    {
        using var game = new Game();
        var home = game.AddProperty("Barn", Vector3.zero);
        var rack = game.AddShelf(home, "Rack", new Vector3(10f, 0f, 0f), 6);
        var magazine = new ItemDefinition { ID = "mag", Name = "mag", StackLimit = 10 };
        // The rack holds two guns with a magazine size of 2 and two rounds each, a stack of five
        // magazines with two rounds each, and a knife.
        rack.ItemSlots[0].AddItem(Rounds(Gun(magazine, 2), 2));
        rack.ItemSlots[1].AddItem(Rounds(Gun(magazine, 2), 2));
        rack.ItemSlots[2].AddItem(Rounds(magazine, 2, 5));
        rack.ItemSlots[3].AddItem(new StorableItemInstance { Definition = Weapon<Equippable_MeleeWeapon, AvatarMeleeWeapon>("knife") });
        var soldier = game.Hire(Role.Soldier, home);
        var rackId = World.Stashes(home).Single().Id;
        // Blocked movement makes the rack unreachable; the soldier keeps heading for it for about
        // 14 seconds before switching to another destination.
        soldier.Movement.Blocked = true;
        game.Operations.ConfigureSoldier(soldier.ID, null, rackId);
        game.Frames(1);
        var start = Time.time;
        Assert.Equal(rack.transform.position, soldier.Movement.CurrentDestination);
        game.FramesUntil(() => soldier.Movement.CurrentDestination != rack.transform.position, 20f);
        Assert.InRange(Time.time - start, 13.5f, 14.5f);

        var gaveUp = Time.time;
        // Once movement is unblocked, the next run completes 23 to 24 seconds after giving up and
        // fills four inventory slots.
        soldier.Movement.Blocked = false;
        game.FramesUntil(() => soldier.Inventory.ItemSlots.Count(slot => slot.ItemInstance != null) == 4, 40f);
        Assert.InRange(Time.time - gaveUp, 23f, 24f);
        game.Frames(6);
        Assert.Equal(Vector3.zero, soldier.transform.position);
        // After sleeping, the soldier still carries one gun, the knife and two magazines, so the
        // rack keeps three of its five magazines and the second gun.
        game.Clock.Sleep();
        var carried = soldier.Inventory.ItemSlots.Select(slot => slot.ItemInstance).OfType<ItemInstance>().ToList();
        Assert.Equal(["gun", "knife", "mag", "mag"], carried.Select(item => item.ID).Order());
        Assert.Equal(3, rack.ItemSlots[2].Quantity);
        Assert.NotNull(rack.ItemSlots[1].ItemInstance);
    }

    [Fact]
    public void ADefenderSpendsEachCarriedRoundOnceAndAGuestNeverShoots()
    {
        using var game = new Game();
        var home = game.AddProperty("Barn", Vector3.zero);
        var soldier = game.Hire(Role.Soldier, home);
        var combat = soldier.Behaviour.CombatBehaviour;
        // The baton is the combat default; once the ammunition runs out the current weapon must be
        // melee, and as a guest the default must stay the baton.
        var baton = combat._defaultWeapon = new GameObject("Baton").AddComponent<AvatarMeleeWeapon>();
        var magazine = new ItemDefinition { ID = "mag", Name = "mag", StackLimit = 10 };
        var gun = Gun(magazine, 2);
        var slots = soldier.Inventory.ItemSlots;
        // Carried ammo totals five rounds, one in the gun plus two magazines of two, so five hits
        // of 10 damage take the thug from 100 to 50 and leave every round value at zero.
        slots[0].AddItem(Rounds(gun, 1));
        slots[1].AddItem(Rounds(magazine, 2, 2));
        slots[2].AddItem(new StorableItemInstance { Definition = Weapon<Equippable_MeleeWeapon, AvatarMeleeWeapon>("knife") });
        var thug = new GameObject("Thug").AddComponent<NPC>();
        thug.transform.position = new Vector3(10f, 0f, 0f);
        game.Frames(1);
        // Being hit by the thug starts the soldier's defence against it.
        soldier.ReceiveImpact(new Impact { ImpactSource = thug.NetworkObject, ImpactDamage = 5f });
        game.Frames(20);
        Assert.Equal(100f - 5 * 10f, thug.Health.Health);
        Assert.Equal(0, slots.Sum(slot => slot.Quantity * ((slot.ItemInstance as IntegerItemInstance)?.Value ?? 0)));
        Assert.IsType<AvatarMeleeWeapon>(combat.currentWeapon, exactMatch: false);

        // As a guest, combat is disabled and idle resumes; even with the gun refilled to 3 rounds
        // and combat enabled directly, the thug's health stays at 50.
        InstanceFinder.IsHost = false;
        game.Frames(1);
        Assert.False(combat.Active);
        Assert.Same(baton, combat._defaultWeapon);
        Assert.True(soldier.Behaviour.GetBehaviour<IdleBehaviour>().Active);
        ((IntegerItemInstance)slots[0].ItemInstance).Value = 3;
        combat.SetDefaultWeapon((AvatarWeapon)((Equippable_Viewmodel)gun.Equippable).AvatarEquippable);
        combat.SetTargetAndEnable_Server(thug.NetworkObject);
        game.Frames(4);
        Assert.Equal(50f, thug.Health.Health);
    }

    /// <summary>
    /// Gun builds a ranged weapon that loads the given magazine item and holds size rounds.
    /// </summary>
    static ItemDefinition Gun(ItemDefinition magazine, int size) =>
        Weapon<Equippable_RangedWeapon, AvatarRangedWeapon>("gun", equip => { equip.Magazine = magazine; equip.MagazineSize = size; });

    /// <summary>
    /// Weapon creates an avatar asset with range 30 and damage 10, registers it under its asset
    /// path, and wraps it in a TEquip equippable inside a single-stack item definition; setup can
    /// adjust the equippable before the definition is returned.
    /// </summary>
    static ItemDefinition Weapon<TEquip, TAvatar>(string id, Action<TEquip>? setup = null)
        where TEquip : Equippable_Viewmodel where TAvatar : AvatarWeapon
    {
        var asset = new GameObject(id).AddComponent<TAvatar>();
        asset.AssetPath = "Avatar/Equippables/" + id;
        asset.MaxUseRange = 30f;
        asset.Damage = 10f;
        Resources.Register(asset.AssetPath, asset.gameObject);
        var equip = new GameObject(id).AddComponent<TEquip>();
        equip.AvatarEquippable = asset;
        setup?.Invoke(equip);
        return new ItemDefinition { ID = id, Name = id, StackLimit = 1, Equippable = equip };
    }

    /// <summary>
    /// Value holds the rounds in each item and Quantity the stack count, so a stack holds Value
    /// times Quantity rounds.
    /// </summary>
    static IntegerItemInstance Rounds(ItemDefinition item, int rounds, int quantity = 1) =>
        new() { Definition = item, Value = rounds, Quantity = quantity };
}
