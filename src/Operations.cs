/*
 * Runs the crew's delivery routes, bodyguard assignments and cartel incidents frame by frame. Each
 * Tick first advances any incident, then the soldiers, then every route. An idle, enabled route
 * gets a Convoy once its retry time in _waiting has passed. A live convoy is moved through
 * boarding, driving, parking and servicing. Any failure goes through Wait, which drops the convoy
 * and sets a retry delay with a status message. Raids and one ambush roll per leg create at most
 * one Incident at a time. When an incident ends, its leftover raiders are kept until they time
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.DevUtilities;
using UnityEngine;
using Employee = Il2CppScheduleOne.Employees.Employee;
using Property = Il2CppScheduleOne.Property.Property;
using SaveManager = Il2CppScheduleOne.Persistence.SaveManager;

namespace CartelLogistics;

sealed class Operations
{
    /// <summary>
    /// The active trip of each route; a route without an entry is idle, and Tick tries to start it.
    /// </summary>
    readonly Dictionary<Route, Convoy> _convoys = [];
    /// <summary>
    /// The retry time and status text of a route; Tick skips the route until Time.time reaches At.
    /// Status shows the text while no convoy runs.
    /// </summary>
    readonly Dictionary<Route, (float At, string Status)> _waiting = [];
    /// <summary>
    /// Time.time at which the Driver found the stop's parking taken; after IdleSeconds the convoy
    /// moves on to the next stop.
    /// </summary>
    readonly Dictionary<Route, float> _parkingWaits = [];
    readonly System.Random _random = new();
    readonly AutoLaundering _laundering;
    readonly SoldierDuty _soldiers = new();
    /// <summary>
    /// Raiders kept after an incident ends; TickIncident releases each one once its RemoveAt time
    /// passes.
    /// </summary>
    readonly List<IncidentRaider> _raidBodies = [];
    /// <summary>
    /// Limits raid scheduling to one check every 6 seconds.
    /// </summary>
    float _nextRaidCheck;
    Settings _settings;
    Action<string> _notify, _incidentText;

    public Operations(OperationsData data, Settings settings, Action<string> notify, Action<string> incidentText, Action<string> log)
    {
        _settings = settings;
        _notify = notify;
        _incidentText = incidentText;
        Data = data;
        _laundering = new AutoLaundering(log);
    }

    public OperationsData Data { get; }
    public Incident? Incident { get; private set; }


    public Route? FindDriverRoute(string employeeId) =>
        Data.Routes.FirstOrDefault(route => route.DriverId == employeeId);

    public SoldierAssignment? FindSoldierAssignment(string employeeId) =>
        Data.Soldiers.FirstOrDefault(order => order.SoldierId == employeeId);

    public string ConfigureSoldier(string soldierId, string? targetId, string? rackId)
    {
        if (Singleton<SaveManager>.Instance.IsSaving)
            return "Wait for the game to finish saving.";
        var soldier = World.FindStaff(soldierId, Role.Soldier);
        if (soldier == null)
            return "This Soldier is unavailable.";
        var property = soldier.AssignedProperty;
        if (targetId != null)
        {
            var found = false;
            // The target must be an available employee of the Soldier's own property, and not the
            // Soldier itself.
            foreach (var employee in property.Employees)
                found |= World.Available(employee) && employee.ID == targetId && employee.ID != soldierId;
            if (!found)
                return "Choose another employee assigned to the same property.";
            // Follows the chain of bodyguard targets, starting with the Soldier itself as visited.
            // Example: A guards B and B guards C; making C guard A visits A, then B, then reaches
            // C again and is refused.
            var visited = new HashSet<string> { soldierId };
            for (var id = targetId; id != null; id = FindSoldierAssignment(id)?.TargetId)
                if (!visited.Add(id))
                    return "That assignment would create a circle of bodyguards.";
        }
        if (rackId != null && !World.Stashes(property).Any(stash => stash.Id == rackId))
            return "Choose a supplies rack at the Soldier's property.";
        // A Soldier given a bodyguard target stops escorting its route, and the route's running
        // convoy is dropped. A patrol order with a null target keeps the escort.
        var escorted = Data.Routes.FirstOrDefault(other => other.EscortId == soldierId);
        if (escorted != null && targetId != null)
        {
            if (ReferenceEquals(Incident?.Convoy?.Route, escorted))
                return "Wait for the current ambush to finish.";
            Release(escorted);
            escorted.EscortId = null;
        }
        var assignment = FindSoldierAssignment(soldierId);
        if (assignment == null)
        {
            assignment = new SoldierAssignment { SoldierId = soldierId };
            Data.Soldiers.Add(assignment);
        }
        assignment.TargetId = targetId;
        assignment.RackId = rackId;
        if (targetId != null)
            return "Bodyguard assignment saved.";
        return "Soldier assigned to patrol.";
    }

    /// <summary>
    /// Checked in order: live convoy phases, then a migration note, then paused, then a pending
    /// wait message.
    /// </summary>
    public string Status(Route route)
    {
        if (_convoys.TryGetValue(route, out var convoy))
        {
            if (convoy.Interrupted) return "Under attack";
            var destination = convoy.Destination.Label;
            if (_parkingWaits.ContainsKey(route) && !convoy.Servicing)
                return $"Waiting for parking at {destination}";
            if (convoy.Recovering && convoy.Driving)
                return $"Clearing a blockage on the way to {destination}";
            if (!convoy.Servicing)
                return convoy.Driving
                    ? $"Driving to {destination}"
                    : $"Boarding for {destination}";
            return $"Working at {destination}";
        }
        if (route.MigrationNote != null)
            return route.MigrationNote;
        if (!route.Enabled) return "Paused";
        return _waiting.TryGetValue(route, out var pending) ? pending.Status : "Ready";
    }

    public string ConfigureRoute(string employeeId, string vehicleId, IReadOnlyList<DriverStop> stops)
    {
        if (Singleton<SaveManager>.Instance.IsSaving)
            return "Wait for the game to finish saving.";
        var employee = World.FindStaff(employeeId, Role.Driver);
        if (employee == null)
            return "This Driver is unavailable.";
        var route = FindDriverRoute(employeeId);
        if (route != null && ReferenceEquals(Incident?.Convoy?.Route, route))
            return "Wait for the ambush to end.";
        if (!string.IsNullOrEmpty(vehicleId))
        {
            if (World.FindVan(vehicleId) == null ||
                Data.Routes.Any(other => !ReferenceEquals(other, route) && other.VanId == vehicleId))
                return "That vehicle is unavailable or assigned to another Driver.";
        }
        var known = DriverRoutes.AvailableStops().Select(option => option.Stop).ToHashSet();
        if (stops.Any(stop => !known.Contains(stop)))
            return "A parking stop is no longer available.";
        if (route == null)
        {
            route = new Route { DriverId = employeeId, Name = employee.FullName };
            Data.Routes.Add(route);
        }
        // The current stop is read before the list is replaced, so the trip continues there if the
        // stop is kept. If it was removed, IndexOf gives -1 and Math.Max resets the trip to stop
        // 0.
        var current = route.Stops.Count == 0 ? null : route.Stops[route.NextStop];
        // Drops any running convoy and pending wait, so the next Tick starts the new route at
        // once.
        Release(route);
        _waiting.Remove(route);
        route.VanId = vehicleId ?? "";
        route.Stops = [.. stops];
        route.NextStop = current == null ? 0 : Math.Max(0, route.Stops.IndexOf(current));
        route.Enabled = true;
        route.MigrationNote = null;
        route.AmbushChecked = false;
        // Stops [A, A] are saved but count as one distinct stop. StartConvoy will keep the route
        // waiting until a second stop is added.
        if (route.VanId.Length != 0 && route.Stops.Distinct().Count() >= 2)
            return "Driver assignment saved.";
        return "Assignment saved. The Driver needs a vehicle and two distinct stops.";
    }

    public void Tick()
    {
        TickIncident();
        _soldiers.Tick(Data);
        foreach (var route in Data.Routes.ToArray())
        {
            if (_convoys.TryGetValue(route, out var convoy))
            {
                // A convoy under ambush is driven by the Incident, not by TickConvoy.
                if (Incident?.Convoy != convoy) TickConvoy(convoy);
                continue;
            }
            // Skipped when paused, or when a wait is set and its time has not come.
            if (!route.Enabled || _waiting.TryGetValue(route, out var pending) && Time.time < pending.At) continue;
            StartConvoy(route);
        }
        _laundering.Tick(_settings, _notify);
        ScheduleRaid();
    }

    void StartConvoy(Route route)
    {
        if (string.IsNullOrEmpty(route.VanId) || route.Stops.Distinct().Count() < 2)
        {
            Wait(route, "Assign a vehicle and two distinct parking stops.");
            return;
        }
        var driver = World.FindStaff(route.DriverId, Role.Driver);
        var van = World.FindVan(route.VanId);
        if (driver == null || van == null)
        {
            Wait(route, "Driver or vehicle unavailable.");
            return;
        }
        if (!World.CanWork(driver))
        {
            Wait(route, "The Driver needs a locker, wages, and an active shift.");
            return;
        }
        if (World.PlayerControls(van) || van.Agent.AutoDriving || van.overrideControls || driver.IsInVehicle)
        {
            Wait(route, "Waiting for the vehicle and Driver.");
            return;
        }
        // An unresolvable stop is skipped with Advance rather than retried, so one bad stop does
        // not stall the route.
        DriverStopOption? entry = DriverRoutes.Resolve(route.Stops[route.NextStop]);
        if (entry == null)
        {
            Advance(route, "Parking stop unavailable.");
            return;
        }
        // A van that is not in a parking lot must be visible and either within 14 units of the
        // target or within 6 of the road graph; otherwise the route waits.
        if (van.CurrentParkingLot == null && (!van.IsVisible ||
            Vector3.Distance(van.transform.position, entry.Target) > 14f &&
            van.Agent.GetDistanceFromVehicleGraph() > 6f))
        {
            Wait(route, "Move the vehicle onto a road or into a marked parking spot.");
            return;
        }
        // The route's own escort is used if it can ride. If not, the first Soldier assigned to
        // guard this Driver and able to ride is used.
        Employee? escort = route.EscortId == null ? null : World.FindStaff(route.EscortId, Role.Soldier);
        if (!SoldierCanRide(escort)) escort = null;
        escort ??= Data.Soldiers.Where(order => order.TargetId == driver.ID)
            .Select(order => World.FindStaff(order.SoldierId, Role.Soldier))
            .FirstOrDefault(soldier => SoldierCanRide(soldier));
        // A short 1-second wait lets an escort finish restocking when the van is parked at that
        // Soldier's property.
        if (escort != null && _soldiers.IsRestocking(escort) && van.CurrentParkingLot is { } lot && lot != null &&
            DriverRoutes.IsParkingAt(escort.AssignedProperty, lot))
        {
            Wait(route, "The escort is collecting supplies.", 1f);
            return;
        }
        _convoys[route] = new Convoy(route, van, driver, escort, entry);
    }

    bool SoldierCanRide(Employee? soldier)
    {
        // Soldiers of a property under raid stay behind.
        return soldier != null && World.CanWork(soldier) && !soldier.IsInVehicle &&
               (Incident?.Property == null || soldier.AssignedProperty != Incident.Property);
    }

    void TickConvoy(Convoy convoy)
    {
        var route = convoy.Route;
        // Cargo stays in the van; after the 12-second wait a fresh convoy picks up the same stop.
        if (convoy.Van == null || !World.Available(convoy.Driver) || World.PlayerControls(convoy.Van))
        {
            Wait(route, "Trip interrupted. Cargo is in the vehicle.");
            return;
        }
        if (convoy.Servicing)
        {
            if (convoy.Service(_settings.DropoffLabel, _settings.PickupLabel, _settings.IdleSeconds))
                Advance(route, "Stop complete.");
            return;
        }
        // Once the Driver is at the van, a failed BeginService records the first attempt. The
        // convoy gives up on the stop after IdleSeconds.
        if (convoy.Arrived || _parkingWaits.ContainsKey(route))
        {
            if (convoy.DriverAtVan)
            {
                if (convoy.BeginService())
                    return;
                if (!_parkingWaits.TryGetValue(route, out var waiting))
                {
                    _parkingWaits[route] = Time.time;
                    return;
                }
                if (Time.time - waiting >= _settings.IdleSeconds)
                    Advance(route, "Parking occupied. Moving to the next stop.");
                return;
            }
        }
        // Navigation failure or more than 360 seconds of driving retries the same stop after 25
        // seconds, since NextStop is not advanced.
        if (convoy.NavigationFailed || convoy.Driving && Time.time - convoy.Departed > 360f)
        {
            Wait(route, $"Road blocked. Retrying {convoy.Destination.Label}.", 25f);
            return;
        }
        // The crew gets 65 seconds to board before the trip is abandoned for 12 seconds.
        if (!convoy.Driving && Time.time - convoy.Started > 65f)
        {
            Wait(route, "The crew could not board. Check access to the vehicle.");
            return;
        }
        if (!convoy.Driving)
        {
            if (!convoy.Arrived) convoy.BoardAndDrive();
            return;
        }
        convoy.CheckProgress();
        // The ambush roll happens once per leg, 9 seconds after departure and only with cargo
        // aboard. AmbushChecked is cleared again by Advance and ConfigureRoute.
        if (!route.AmbushChecked && Time.time - convoy.Departed >= 9f && Cargo.Any(convoy.Van.Storage.ItemSlots))
        {
            route.AmbushChecked = true;
            if (Incident == null && HasGoons() && IncidentRules.CanAmbush(World.Rank, _settings.MinimumRank, _settings.Ambushes, _settings.AmbushChance, _random.Next(100)))
            {
                Incident = new Incident(convoy, _settings, _random);
                _incidentText($"Cartel's closing in on {route.Name}'s vehicle on the way to {convoy.Destination.Label}. Get to the Driver to defend the load.");
            }
        }
    }

    void Advance(Route route, string status)
    {
        // Wraps around the list: with 3 stops, stop 2 is followed by stop 0.
        route.NextStop = (route.NextStop + 1) % route.Stops.Count;
        route.AmbushChecked = false;
        Wait(route, status, 2f);
    }

    void ScheduleRaid()
    {
        if (!_settings.Raids || World.Rank < _settings.MinimumRank || Incident != null || Time.time < _nextRaidCheck) return;
        _nextRaidCheck = Time.time + 6f;
        var minute = World.Minute;
        // A zero or negative value means no raid is scheduled yet, so one is scheduled from the
        // current game minute.
        if (Data.NextRaidMinute <= 0) Data.NextRaidMinute = minute + IncidentRules.RaidDelay(_settings.RaidHours, _random);
        if (minute < Data.NextRaidMinute || !HasGoons()) return;
        var targets = World.Properties().Where(property => property.SpawnPoint != null &&
            (property.Employees.Count > 0 || World.Stashes(property).Any(stash => Cargo.Any(stash.Storage.ItemSlots)))).ToList();
        // If no property qualifies or no goons are free, NextRaidMinute stays due, so the check
        // repeats every 6 seconds.
        if (targets.Count == 0) return;
        StartRaid(targets[_random.Next(targets.Count)]);
        Data.NextRaidMinute = minute + IncidentRules.RaidDelay(_settings.RaidHours, _random);
    }

    public bool StartRaid(Property property)
    {
        // Refused while another incident runs, when the property has no spawn point, or when the
        // cartel has no free goons.
        if (Incident != null || property.SpawnPoint == null || !HasGoons()) return false;
        Incident = new Incident(property, _settings, _random);
        _incidentText($"Cartel's headed to {property.PropertyName}. Get there and protect your crew and stock.");
        return true;
    }

    static bool HasGoons() =>
        S1API.Cartel.Cartel.Instance?.GoonPool is { AvailableGoonCount: > 0 };

    internal void TickIncident()
    {
        // Iterates backwards so RemoveAt does not skip the next raider.
        for (var i = _raidBodies.Count - 1; i >= 0; i--)
        {
            var raider = _raidBodies[i];
            if (Time.time < raider.RemoveAt)
                raider.CheckHealth();
            else
            {
                _raidBodies.RemoveAt(i);
                raider.Release();
            }
        }

        // Incident.Tick returns a message only when the incident ends. The incident is then
        // cleared, its raiders are handed to _raidBodies, and an ambushed route waits 3 seconds
        // before starting again.
        if (Incident?.Tick(_soldiers.Respond) is not { } message) return;
        var ended = Incident!;
        Incident = null;
        ended.Finish(_raidBodies);
        _incidentText(message);
        if (ended.Convoy != null) Wait(ended.Convoy.Route, "Ambush ended.", 3f);
    }

    /// <summary>
    /// Always drops the convoy first, so a route is never both driving and waiting.
    /// </summary>
    void Wait(Route route, string status, float seconds = 12f)
    {
        Release(route);
        _waiting[route] = (Time.time + seconds, status);
    }

    void Release(Route route)
    {
        _parkingWaits.Remove(route);
        if (_convoys.Remove(route, out var convoy)) convoy.Release();
    }

    public void Stop()
    {
        // On shutdown no raiders are handed over; the kept ones and every convoy are released
        // directly.
        Incident?.Finish(null);
        Incident = null;
        foreach (var raider in _raidBodies) raider.Release();
        _raidBodies.Clear();
        foreach (var route in _convoys.Keys.ToArray()) Release(route);
        _soldiers.Stop();
    }
}
