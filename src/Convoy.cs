/*
 * Moves a van with an employee driver and an optional escort from boarding to a destination stop,
 * services that stop, and then hands everything back. The constructor sends the crew walking to
 * the van and marks them in transit. BoardAndDrive seats the crew and starts navigation.
 * CheckProgress is polled while driving; on a stall it escalates from reversing, to ignoring
 * traffic lights, to relocating along the last path, and finally sets NavigationFailed.
 * BeginService and then Service are polled at the stop to move cargo, and Release undoes the
 * shared state. Two static pointer sets let the Harmony patches below suppress idle behaviour for
 * the crew and keep active vans simulated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace CartelLogistics;

internal sealed class Convoy
{
    /// <summary>
    /// A van whose target speed is at most 3 counts as stalled after this many seconds without 3
    /// units of movement. Faster targets use 9 seconds instead.
    /// </summary>
    private const float StalledSeconds = 14f;
    /// <summary>
    /// While a path calculation is younger than this, CheckProgress waits. Once it is older, the
    /// van is treated as stuck.
    /// </summary>
    private const float CalculationTimeout = 18f;
    /// <summary>
    /// After this many teleport relocations, the next unrecovered stall sets NavigationFailed.
    /// </summary>
    private const int MaxRelocations = 3;
    /// <summary>
    /// Bumped by every new navigation and every stop, so a Navigate callback from an earlier
    /// request cannot set _pathInterrupted for the current one.
    /// </summary>
    private int _navigationVersion;

    public Route Route { get; }
    public LandVehicle Van { get; }
    public Employee Driver { get; }
    public Employee Escort { get; }
    public DriverStopOption Destination { get; }
    public Vector3 Stop { get; }
    private readonly StorageEntity.EAccessSettings _trunkAccess;
    /// <summary>
    /// Native pointers captured at construction. They key the static ActiveVans and CrewInTransit
    /// sets.
    /// </summary>
    private readonly nint _vanPointer;
    private readonly nint _driverPointer;
    private readonly nint _escortPointer;
    /// <summary>
    /// Agent flags as found at construction, restored by StopDriving, StartNavigation and Release.
    /// </summary>
    private readonly bool _originalRoadPreference;
    private readonly bool _originalTrafficPreference;
    private Vector3 _lastProgressPosition;
    private float _lastProgressAt;
    /// <summary>
    /// Where the current recovery began. Moving 15 units away from it ends the recovery.
    /// </summary>
    private Vector3 _recoveryPosition;
    private Vector3 _roadTarget;
    /// <summary>
    /// Nonzero only while a reverse manoeuvre from recovery step 1 is running.
    /// </summary>
    private float _reverseStartedAt;
    private float _navigationStartedAt;
    private bool _pathInterrupted;
    /// <summary>
    /// 0 means normal driving, 1 means after a reverse or an off-road renavigation or a relocation,
    /// and 2 means traffic lights are ignored.
    /// </summary>
    private int _recoveryStep;
    private int _relocations;
    /// <summary>
    /// Snapshot of the agent's path, taken only when it has at least two points. ConvoyRoadRecovery
    /// relocates along it.
    /// </summary>
    private Vector3[] _lastPath = [];
    private float _lastServiceAction;
    private float _nextShelfScan;
    private DriverShelf? _shelf;
    private Vector3 _shelfApproach;
    /// <summary>
    /// Best distance so far to the current walk target, shared by the shelf and dealer approaches.
    /// Only a gain of more than 0.2 counts as progress.
    /// </summary>
    private float _closestToShelf;
    /// <summary>
    /// Starts in dropoff mode. Once no dropoff shelf is found it switches to pickup and never
    /// switches back.
    /// </summary>
    private bool _pickupPhase;
    /// <summary>
    /// Set once the handbrake is applied at a road stop, so Release knows to clear the overrides.
    /// </summary>
    private bool _holdingRoadStop;
    private bool _approachingDealer;
    public float Started { get; } = Time.time;
    public float Departed { get; private set; }
    public bool Driving { get; private set; }
    public bool Interrupted { get; private set; }
    public bool Servicing { get; private set; }

    /// <summary>
    /// The van has arrived if it sits in the destination lot, or if it is within 14 units of Stop
    /// while moving under 12 km/h.
    /// </summary>
    public bool Arrived => (Destination.Parking != null && Van.CurrentParkingLot == Destination.Parking)
        || (Vector3.Distance(Van.transform.position, Stop) <= 14f && Mathf.Abs(Van.Speed_Kmh) < 12f);
    /// <summary>
    /// Uses the same 5.5 unit radius that Board requires.
    /// </summary>
    public bool DriverAtVan => Driver.CurrentVehicle == Van || Vector3.Distance(Driver.transform.position, Van.transform.position) <= 5.5f;
    public bool NavigationFailed { get; private set; }
    public bool Recovering => _recoveryStep > 0 && !NavigationFailed;
    /// <summary>
    /// Native pointers of employees travelling with any convoy. ConvoyMovement skips their idle
    /// tick while they are listed.
    /// </summary>
    internal static readonly HashSet<nint> CrewInTransit = new();

    public Convoy(Route route, LandVehicle van, Employee driver, Employee? escort, DriverStopOption destination)
    {
        Route = route;
        Van = van;
        Driver = driver;
        Escort = escort;
        Destination = destination;
        Stop = destination.Target;
        _trunkAccess = van.Storage.AccessSettings;
        _vanPointer = van.Pointer;
        _driverPointer = driver.Pointer;
        _escortPointer = escort?.Pointer ?? IntPtr.Zero;
        _originalRoadPreference = van.Agent.Flags.UseRoads;
        _originalTrafficPreference = van.Agent.Flags.IgnoreTrafficLights;
        // Walking starts at once. BoardAndDrive keeps failing until the crew are within 5.5 units
        // of the van.
        WalkToVan(driver);
        if (escort != null) WalkToVan(escort);
        CrewInTransit.Add(_driverPointer);
        if (_escortPointer != 0) CrewInTransit.Add(_escortPointer);
    }

    private void WalkToVan(Employee employee)
    {
        employee.SetIdle(false);
        // The driver heads for the driver's door and the escort for the nearest exit point.
        // Without a door, the target is 2 units to the van's left.
        var door = employee == Driver ? Van.driverEntryPoint : Van.GetClosestExitPoint(employee.transform.position);
        var target = door == null ? Van.transform.position - Van.transform.right * 2f : door.position;
        employee.SetDestination(target, false);
    }

    public bool BoardAndDrive()
    {
        // Fails while a player controls the van or the driver cannot board yet. An escort that
        // World.CanWork rejects is left behind rather than blocking departure.
        if (World.PlayerControls(Van) || !Board(Driver)) return false;
        if (Escort != null && World.CanWork(Escort) && !Board(Escort)) return false;
        var exitingParking = Van.CurrentParkingLot != null;
        if (exitingParking) Van.ExitPark_Networked(null, true);
        // The trunk is closed for the trip. The captured setting comes back in BeginService or
        // Release.
        Van.Storage.AccessSettings = StorageEntity.EAccessSettings.Closed;
        Driving = true;
        // Registering here makes ConvoyPhysics keep the van simulated while it drives.
        ConvoyPhysics.ActiveVans.Add(_vanPointer);
        Departed = Time.time;
        // Parking destinations aim at the vehicle-graph point within 12 units of the stop. If none
        // is found, or for other stops, the van drives straight to Stop.
        _roadTarget = Destination.Parking != null && DriverRoutes.TrySnapToVehicleGraph(Stop, 12f, out var road) ? road : Stop;
        StartNavigation(true, exitingParking);
        return true;
    }

    private void StartNavigation(bool useRoads, bool checkProximity = false)
    {
        // The captured version lets the callback ignore results from any navigation that has since
        // been superseded.
        var version = ++_navigationVersion;
        var agent = Van.Agent;
        agent.StopNavigating();
        agent.Flags.UseRoads = useRoads;
        // Restoring the original traffic-light flag undoes recovery step 2 whenever a new path
        // starts.
        agent.Flags.IgnoreTrafficLights = _originalTrafficPreference;
        _pathInterrupted = false;
        _navigationStartedAt = _lastProgressAt = Time.time;
        _lastProgressPosition = Van.transform.position;
        // Graph proximity is only enforced when requested and the van is within 14 units of the
        // graph. Teleport is disabled so that failures fall to CheckProgress.
        var settings = new Il2CppScheduleOne.Vehicles.AI.NavigationSettings
        {
            ensureProximityToGraph = checkProximity && DriverRoutes.TrySnapToVehicleGraph(Van.transform.position, 14f, out _),
            teleportToGraphIfCalculationFails = false
        };
        agent.Navigate(_roadTarget, settings, new Action<Il2CppScheduleOne.Vehicles.AI.VehicleAgent.ENavigationResult>(result =>
        {
            // A finished navigation counts as interrupted unless the result is Complete and the
            // van has Arrived.
            if (version == _navigationVersion) _pathInterrupted = result != Il2CppScheduleOne.Vehicles.AI.VehicleAgent.ENavigationResult.Complete
                || Van == null
                || !Arrived;
        }));
    }

    public void CheckProgress()
    {
        var agent = Van.Agent;
        var now = Time.time;
        var position = Van.transform.position;
        // A reverse runs for at least 1.5 seconds, and up to 8 seconds while the agent still
        // reports reversing. After that the van renavigates without roads.
        if (_reverseStartedAt > 0f)
        {
            var reversing = now - _reverseStartedAt;
            if (reversing < 1.5f || (agent.IsReversing && reversing < 8f)) return;
            _reverseStartedAt = 0f;
            StartNavigation(false);
            return;
        }
        // For example, a calculation started at time 10 still blocks at time 25, but from time 28
        // the check falls through.
        if (agent.NavigationCalculationInProgress && now - _navigationStartedAt < CalculationTimeout) return;

        if (agent.AutoDriving && !_pathInterrupted && !agent.NavigationCalculationInProgress)
        {
            // Moving 3 units (9 squared) from the last progress point counts as progress and
            // restarts the stall clock.
            if ((position - _lastProgressPosition).sqrMagnitude >= 9f)
            {
                _lastProgressAt = now;
                _lastProgressPosition = position;
                // Moving 15 units (225 squared) from where recovery began resets the escalation
                // and restores the traffic-light flag.
                if (_recoveryStep > 0 && (position - _recoveryPosition).sqrMagnitude >= 225f)
                {
                    _recoveryStep = 0;
                    agent.Flags.IgnoreTrafficLights = _originalTrafficPreference;
                }
            }
            // For example, with a target speed of 5 and last progress at 100, the van is stalled
            // at time 109. With a target speed of 2, it is stalled at 114.
            if (now - _lastProgressAt < (agent.targetSpeed > 3f ? 9f : StalledSeconds)) return;
        }
        else if (!_pathInterrupted && now - _navigationStartedAt < 2f)
        {
            // A fresh, uninterrupted navigation that is not driving yet gets a 2 second grace
            // period.
            return;
        }

        if (!agent.NavigationCalculationInProgress)
        {
            // The path is only copied when no calculation is running. If the new path has fewer
            // than two points, the previous snapshot is kept.
            var path = agent.path?.vectorPath;
            if (path != null && path.Count >= 2) _lastPath = path.ToArray();
        }
        if (_recoveryStep == 0)
        {
            _recoveryPosition = position;
            _recoveryStep = 1;
            if (agent.AutoDriving && !_pathInterrupted && !agent.IsReversing)
            {
                _reverseStartedAt = now;
                agent.StartReverse();
            }
            else StartNavigation(false);
            return;
        }
        if (_recoveryStep == 1 && agent.AutoDriving && !_pathInterrupted && !_originalTrafficPreference && agent.targetSpeed < 1f)
        {
            _recoveryStep = 2;
            _lastProgressAt = now;
            agent.Flags.IgnoreTrafficLights = true;
            return;
        }
        if (_relocations < MaxRelocations && ConvoyRoadRecovery.TryFindClearPose(Van, _lastPath, out var pose))
        {
            var useRoads = agent.Flags.UseRoads;
            _navigationVersion++;
            agent.StopNavigating();
            Van.Rb.velocity = Vector3.zero;
            Van.Rb.angularVelocity = Vector3.zero;
            Van.SetTransform(pose.position, pose.rotation);
            _relocations++;
            _recoveryPosition = pose.position;
            _recoveryStep = 1;
            _lastPath = [];
            StartNavigation(useRoads);
            return;
        }
        // Sticky: Recovering turns false from now on, and nothing here clears it.
        NavigationFailed = true;
    }

    private bool Board(Employee employee)
    {
        // Boarding fails if the employee is in another vehicle, is farther than 5.5 units away, or
        // all seats hold non-null occupants. Success is judged by CurrentVehicle after the call.
        if (employee.CurrentVehicle == Van) return true;
        if (employee.IsInVehicle
            || Vector3.Distance(employee.transform.position, Van.transform.position) > 5.5f
            || Van.OccupantNPCs.Count(occupant => occupant != null) >= Van.Capacity)
            return false;
        employee.EnterVehicle(null, Van);
        return employee.CurrentVehicle == Van;
    }

    public void StopDriving()
    {
        // The version is bumped unconditionally so pending callbacks are dropped even when the van
        // was not driving.
        _navigationVersion++;
        if (Van != null && Driving)
        {
            Van.Agent.StopNavigating();
            Van.Agent.Flags.IgnoreTrafficLights = _originalTrafficPreference;
        }
        _reverseStartedAt = 0f;
        Driving = false;
    }

    public bool BeginService()
    {
        if (Servicing) return true;
        StopDriving();
        var parking = Destination.Parking;
        if (parking == null)
        {
            if (Destination.RoadStop == null) return false;
            // The brakes are applied on every call before the speed check, so the van keeps
            // braking across retries.
            Van.overrideControls = true;
            Van.handbrakeOverride = true;
            _holdingRoadStop = true;
            if (Mathf.Abs(Van.Speed_Kmh) > 2f) return false;
        }
        else if (Van.CurrentParkingLot != parking || Van.CurrentParkingSpot == null)
        {
            if (!Destination.TryGetSpot(Van, out var index, out var spot) || spot == null) return false;
            Van.Park(null, new ParkData(parking.GUID, index, spot.Alignment), true);
            if (Van.CurrentParkingLot != parking || Van.CurrentParkingSpot != spot) return false;
        }
        ConvoyPhysics.ActiveVans.Remove(_vanPointer);
        Disembark();
        // An escort delivered to its own assigned property leaves the transit set now. The driver
        // stays in it until Release.
        if (Escort != null && Destination.Property == Escort.AssignedProperty) CrewInTransit.Remove(_escortPointer);
        Van.Storage.AccessSettings = _trunkAccess;
        // Starts the idle clock that Service and ServiceDealer time out on.
        _lastServiceAction = Time.time;
        Servicing = true;
        return true;
    }

    public bool Service(string dropoff, string pickup, float idleSeconds)
    {
        if (!Servicing) return false;
        if (Destination.Dealer != null) return ServiceDealer(idleSeconds);
        var now = Time.time;
        if (_shelf != null)
        {
            var distance = Vector3.Distance(Driver.transform.position, _shelfApproach);
            if (distance < _closestToShelf - 0.2f)
            {
                _closestToShelf = distance;
                _lastServiceAction = now;
            }
        }
        // For example, with idleSeconds 20 and the last action at 50, the stop ends at time 70.
        if (now - _lastServiceAction >= idleSeconds) return true;
        if (now < _nextShelfScan) return false;
        // Shelf scans and transfers are throttled to one every 0.5 seconds.
        _nextShelfScan = now + 0.5f;
        // The current shelf is dropped if its item is gone, no transfer fits, or its label no
        // longer matches the current phase.
        if (_shelf != null && (_shelf.Item == null || !CanTransfer(_shelf) || !DriverRoutes.MatchesLabel(_shelf.Item.GetManagementName(), _pickupPhase ? pickup : dropoff, !_pickupPhase))) _shelf = null;
        if (_shelf == null)
        {
            _shelf = FindShelf(_pickupPhase ? pickup : dropoff);
            if (_shelf == null && !_pickupPhase)
            {
                _pickupPhase = true;
                _shelf = FindShelf(pickup);
            }
            if (_shelf == null) return true;
            _shelfApproach = _shelf.Approach(Driver.transform.position);
            _closestToShelf = Vector3.Distance(Driver.transform.position, _shelfApproach);
            if (_closestToShelf > 2.5f) Driver.SetDestination(_shelfApproach, false);
        }
        if (Vector3.Distance(Driver.transform.position, _shelfApproach) > 2.5f) return false;
        var shelfSlots = _shelf.Stash!.Storage.ItemSlots;
        var vanSlots = Van.Storage.ItemSlots;
        // Direction depends on the phase, and only a nonzero transfer resets the idle clock. The
        // shelf is cleared either way, so the next scan chooses again.
        if ((_pickupPhase ? Cargo.Transfer(shelfSlots, vanSlots) : Cargo.Transfer(vanSlots, shelfSlots)) > 0) _lastServiceAction = now;
        _shelf = null;
        return false;
    }

    private DriverShelf? FindShelf(string label)
    {
        var property = Destination.Property;
        return property == null ? null : DriverRoutes.Shelves(property, label, !_pickupPhase)
            .Where(CanTransfer)
            .OrderBy(shelf => (shelf.Approach(Driver.transform.position) - Driver.transform.position).sqrMagnitude)
            .FirstOrDefault();
    }

    private bool ServiceDealer(float idleSeconds)
    {
        var dealer = Destination.Dealer;
        if (dealer == null || !dealer.IsRecruited || !dealer.IsConscious || dealer.Inventory == null
            || Destination.DealerApproach is not { } approach) return true;
        var slots = Van.Storage.ItemSlots;
        if (!Cargo.CanSupplyDealer(slots, dealer) && !Cargo.CanCollectDealerCash(slots, dealer)) return true;
        var distance = Vector3.Distance(Driver.transform.position, approach);
        if (distance <= 3f)
        {
            Cargo.SupplyDealer(slots, dealer);
            Cargo.CollectDealerCash(slots, dealer);
            return true;
        }
        if (!_approachingDealer)
        {
            _approachingDealer = true;
            _closestToShelf = distance;
            Driver.SetDestination(approach, false);
        }
        if (distance < _closestToShelf - 0.2f)
        {
            _closestToShelf = distance;
            _lastServiceAction = Time.time;
        }
        return Time.time - _lastServiceAction >= idleSeconds;
    }

    private bool CanTransfer(DriverShelf shelf)
    {
        var storage = shelf.Stash!.Storage;
        if (storage == null) return false;
        var vanSlots = Van.Storage.ItemSlots;
        return _pickupPhase ? Cargo.CanTransfer(storage.ItemSlots, vanSlots) : Cargo.CanTransfer(vanSlots, storage.ItemSlots);
    }

    public void HoldForAmbush()
    {
        StopDriving();
        Van.overrideControls = true;
        Van.handbrakeOverride = true;
        // Marks the van so Release clears the control and handbrake overrides.
        Interrupted = true;
    }

    public void Disembark()
    {
        Leave(Driver);
        Leave(Escort);
    }

    private void Leave(Employee? employee)
    {
        if (employee != null && employee.IsInVehicle && employee.CurrentVehicle == Van) employee.ExitVehicle();
    }

    public void Release()
    {
        ConvoyPhysics.ActiveVans.Remove(_vanPointer);
        CrewInTransit.Remove(_driverPointer);
        if (_escortPointer != 0) CrewInTransit.Remove(_escortPointer);
        try
        {
            StopDriving();
            Disembark();
        }
        finally
        {
            if (Van != null && Van.Storage != null)
            {
                if (Interrupted || _holdingRoadStop)
                {
                    Van.handbrakeOverride = false;
                    Van.overrideControls = false;
                }
                if (Van.Agent != null) Van.Agent.Flags.UseRoads = _originalRoadPreference;
                Van.Storage.AccessSettings = _trunkAccess;
            }
        }
    }
}

[HarmonyLib.HarmonyPatch(typeof(Il2CppScheduleOne.NPCs.Behaviour.IdleBehaviour), nameof(Il2CppScheduleOne.NPCs.Behaviour.IdleBehaviour.OnActiveTick))]
internal static class ConvoyMovement
{
    /// <summary>
    /// Returning false skips the idle tick for any NPC in CrewInTransit, so idle logic does not run
    /// while they walk to or ride in a van.
    /// </summary>
    private static bool Prefix(Il2CppScheduleOne.NPCs.Behaviour.IdleBehaviour __instance) =>
        __instance.Npc == null || !Convoy.CrewInTransit.Contains(__instance.Npc.Pointer);
}

[HarmonyLib.HarmonyPatch(typeof(LandVehicle), nameof(LandVehicle.ShouldBePhysicallySimulated))]
internal static class ConvoyPhysics
{
    public static readonly HashSet<nint> ActiveVans = new();

    private static void Postfix(LandVehicle __instance, ref bool __result)
    {
        // Only turns a false result into true, and only for a registered, visible van that no
        // player controls.
        if (!__result && ActiveVans.Contains(__instance.Pointer) && __instance.IsVisible && !World.PlayerControls(__instance)) __result = true;
    }
}
