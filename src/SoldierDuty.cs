/*
 * Runs cartel soldiers on the host each tick. For every working soldier it keeps a Post that holds
 * that soldier's combat, movement, restocking and vehicle state, and decides the soldier's action
 * for the tick. Threats are chosen in priority order: an attack recorded against the soldier, then
 * one against the employee it guards, then a relayed request, and last a scan of nearby NPCs. The
 * static MovingSoldiers set records soldiers whose movement is issued here, and ControlsMovement
 * exposes it. RecentAttacks is static, so RecordAttack can fill it without an instance. Stop
 * releases every post and clears all of this state.
 */
using Il2CppFishNet;
using Il2CppFishNet.Object;
using Il2CppScheduleOne.AvatarFramework.Equipping;
using Il2CppScheduleOne.Cartel;
using Il2CppScheduleOne.Combat;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.NPCs.Behaviour;
using Il2CppScheduleOne.Vehicles;
using MelonLoader;
using Il2CppInterop.Runtime;
using UnityEngine;

namespace CartelLogistics;

internal sealed class SoldierDuty
{
    /// <summary>
    /// One post per soldier ID. An entry outlives the soldier's shift only while Release reports
    /// that the soldier is still seated in a passenger vehicle.
    /// </summary>
    private readonly Dictionary<string, Post> _posts = new(StringComparer.Ordinal);
    /// <summary>
    /// Relayed requests keyed by soldier ID. A newer request replaces an older one, and each lasts
    /// 9 seconds.
    /// </summary>
    private readonly Dictionary<string, Threat> _requests = new(StringComparer.Ordinal);
    /// <summary>
    /// Keyed by the native object pointer. Engage, MoveToward and HoldPosition add to it; convoy
    /// travel, Release and Stop remove from it.
    /// </summary>
    private static readonly HashSet<IntPtr> MovingSoldiers = [];
    /// <summary>
    /// Keyed by the victim's pointer. Only the latest attack on each victim is kept, for 18
    /// seconds.
    /// </summary>
    private static readonly Dictionary<IntPtr, Threat> RecentAttacks = [];

    public static bool ControlsMovement(IntPtr npc)
    {
        return MovingSoldiers.Contains(npc);
    }

    /// <summary>
    /// For example, a request made at Time.time 100 is honoured while Time.time is below 109.
    /// ValidAttacker drops it at exactly 109 because of the &lt;= check.
    /// </summary>
    public void Respond(Employee soldier, NPC attacker)
    {
        if (World.CanWork(soldier) && attacker != null && attacker.IsConscious)
            _requests[soldier.ID] = new Threat(attacker.NetworkObject, Time.time + 9F);
    }

    public void Tick(OperationsData data)
    {
        // Only the host decides soldier actions, so on clients the posts are never created or
        // ticked.
        if (!InstanceFinder.IsHost) return;

        var serving = new HashSet<string>(StringComparer.Ordinal);
        foreach (var soldier in World.Staff(Role.Soldier).Where(World.CanWork))
        {
            serving.Add(soldier.ID);
            // A soldier whose ID maps to a post for a different Employee object gets a fresh post.
            // The old post is released first, so its moving flag, weapon and seat are undone.
            if (!_posts.TryGetValue(soldier.ID, out var post) || post.Soldier != soldier)
            {
                post?.Release();
                post = new Post(soldier);
                _posts[soldier.ID] = post;
            }
            // With no assignment there is no guarded employee and no rack, so the soldier falls
            // through to patrolling.
            var assignment = data.Soldiers.FirstOrDefault(entry => entry.SoldierId == soldier.ID);
            var target = ResolveTarget(soldier, assignment?.TargetId);
            var enemy = ChooseThreat(soldier, target);
            post.Tick(assignment, target, enemy);
        }
        // The keys are copied to an array because removing entries while enumerating the
        // dictionary would throw. A post whose Release returns false stays, and it is released
        // again on the next tick.
        foreach (var id in _posts.Keys.Where(id => !serving.Contains(id)).ToArray())
            if (_posts[id].Release()) _posts.Remove(id);

        // Drop expired attack records and relayed requests.
        foreach (var expired in RecentAttacks.Where(pair => pair.Value.Expires <= Time.time).Select(pair => pair.Key).ToArray())
            RecentAttacks.Remove(expired);
        foreach (var expired in _requests.Where(pair => pair.Value.Expires <= Time.time).Select(pair => pair.Key).ToArray())
            _requests.Remove(expired);
    }

    public bool IsRestocking(Employee soldier)
    {
        return _posts.TryGetValue(soldier.ID, out var post) && post.Restocking;
    }

    /// <summary>
    /// Returns the weapon only if it is ranged, the target is targetable, the distance lies within
    /// [MinUseRange, MaxUseRange] inclusive, and there is line of sight. Any other case gives null,
    /// and HoldFiringPosition then does nothing.
    /// </summary>
    internal static AvatarRangedWeapon? ClearFiringLine(CombatBehaviour combat)
    {
        var target = combat.Target;
        var weapon = combat.currentWeapon?.TryCast<AvatarRangedWeapon>();
        if (target is null || weapon == null || !target.IsCurrentlyTargetable) return null;
        var distance = Vector3.Distance(combat.Npc.transform.position, target.CenterPoint);
        return distance >= weapon.MinUseRange && distance <= weapon.MaxUseRange && weapon.IsTargetInLoS(target) ? weapon : null;
    }

    /// <summary>
    /// Each candidate passes through ValidAttacker, so an expired, untargetable, unconscious or
    /// self-referencing threat falls through to the next source.
    /// </summary>
    private NetworkObject? ChooseThreat(Employee soldier, Employee? protectedEmployee)
    {
        // Immediate evidence always beats a strategic relayed request.
        var direct = ValidAttacker(soldier, RecentAttacks.GetValueOrDefault(soldier.Pointer));
        if (direct != null) return direct;
        if (protectedEmployee != null)
        {
            direct = ValidAttacker(soldier, RecentAttacks.GetValueOrDefault(protectedEmployee.Pointer));
            if (direct != null) return direct;
        }
        direct = ValidAttacker(soldier, _requests.GetValueOrDefault(soldier.ID));
        return direct != null ? direct : FindCombatThreat(soldier, protectedEmployee);
    }

    private static NetworkObject? FindCombatThreat(Employee soldier, Employee? protectedEmployee)
    {
        // Nearest NPC within 48 m that is fighting the protected employee or, without one, fighting
        // the property's staff, a player on the property, or a cartel goon standing on the property.
        NetworkObject? best = null;
        // The limit is squared (48 × 48 = 2304) so it can be compared with sqrMagnitude. It
        // shrinks to each accepted candidate's range, so the nearest qualifying NPC wins.
        var bestRange = 48F * 48F;
        var property = soldier.AssignedProperty;
        foreach (var candidate in NPCManager.NPCRegistry)
        {
            if (candidate == null || !candidate.IsSpawned || !candidate.IsConscious || candidate == soldier) continue;
            var range = (soldier.transform.position - candidate.transform.position).sqrMagnitude;
            if (range >= bestRange) continue;
            var target = candidate.Behaviour?.CombatBehaviour?.Target;
            // With a guarded employee, only NPCs targeting that employee count. Without one, any
            // of the three property-related cases qualifies.
            var wantsDefender = protectedEmployee == null
                ? target?.NetworkObject?.GetComponent<Employee>()?.AssignedProperty == property
                    || target is not null && target.IsPlayer && property.DoBoundsContainPoint(target.CenterPoint)
                    || candidate.TryCast<CartelGoon>() != null && property.DoBoundsContainPoint(candidate.transform.position)
                : target?.NetworkObject == protectedEmployee.NetworkObject;
            if (!wantsDefender) continue;
            bestRange = range;
            best = candidate.NetworkObject;
        }
        return best;
    }

    private static NetworkObject? ValidAttacker(Employee defender, Threat? threat)
    {
        // A null Attacker here also covers a destroyed Unity object, through Unity's overloaded
        // equality.
        if (threat is null || threat.Expires <= Time.time || threat.Attacker == null) return null;
        // Never issue a lethal order at itself or an already defeated enemy.
        if (threat.Attacker.GetComponent<ICombatTargetable>() is not { IsCurrentlyTargetable: true }
            || threat.Attacker == defender.NetworkObject) return null;
        // Attackers without an NPC component, such as players, skip the consciousness check.
        var npc = threat.Attacker.GetComponent<NPC>();
        if (npc != null && !npc.IsConscious) return null;
        return threat.Attacker;
    }

    private static Employee? ResolveTarget(Employee soldier, string? id)
    {
        // Only an available employee of the soldier's own property can be guarded. A blank ID, or
        // the soldier's own ID, yields null.
        if (string.IsNullOrWhiteSpace(id)) return null;
        foreach (var employee in soldier.AssignedProperty.Employees)
            if (World.Available(employee) && employee.ID == id && employee != soldier) return employee;
        return null;
    }

    private sealed record Threat(NetworkObject? Attacker, float Expires);

    public void Stop()
    {
        // Posts are released before the sets are cleared, so each Release can still remove its own
        // entry and restore its weapon.
        foreach (var post in _posts.Values) post.Release();
        _posts.Clear();
        _requests.Clear();
        RecentAttacks.Clear();
        MovingSoldiers.Clear();
    }

    internal static void RecordAttack(NPC victim, Impact? impact)
    {
        var attacker = impact?.ImpactSource;
        // Self-inflicted impacts are ignored. A later hit replaces the earlier record and starts a
        // fresh 18-second window.
        if (victim == null || attacker == null || attacker == victim.NetworkObject) return;
        RecentAttacks[victim.Pointer] = new Threat(attacker, Time.time + 18F);
    }

    private sealed class Post(Employee soldier)
    {
        private readonly IntPtr _pointer = soldier.Pointer;
        private readonly CombatBehaviour? _combat = soldier.Behaviour?.CombatBehaviour;
        /// <summary>
        /// Captured when the post is created and restored by EndDefense after every engagement.
        /// </summary>
        private readonly AvatarWeapon? _originalWeapon = soldier.Behaviour?.CombatBehaviour?._defaultWeapon;
        private NetworkObject? _hostile;
        private LandVehicle? _passengerVehicle;
        private Vector3? _destination;
        private string? _equippedPath;
        /// <summary>
        /// The next five fields hold Time.time thresholds: movement is throttled to once a second,
        /// patrols to once every 8 seconds, item moves to once a second, a failed restock waits 20
        /// seconds, and each walk to a rack gets 14 seconds.
        /// </summary>
        private float _nextMove;
        private float _nextPatrol;
        private float _nextSupply;
        private float _supplyRetryAt;
        private float _supplyDeadline;
        private string? _supplyRack;
        private int _patrolPoint;

        public Employee Soldier { get; } = soldier;

        public bool Restocking { get; private set; }

        /// <summary>
        /// The order sets the precedence: combat first (but not while seated in a vehicle), then
        /// convoy travel, then following the guarded employee's vehicle, then restocking, then
        /// guarding or patrolling. Any action except combat first ends the defence.
        /// </summary>
        public void Tick(SoldierAssignment? assignment, Employee? target, NetworkObject? enemy)
        {
            Restocking = false;
            var inConvoy = Convoy.CrewInTransit.Contains(_pointer);
            if (enemy != null && _combat != null && !Soldier.IsInVehicle)
            {
                Engage(enemy);
                return;
            }
            EndDefense();
            // Convoy ownership is the traversal contract; never overwrite its destinations.
            if (inConvoy)
            {
                MovingSoldiers.Remove(_pointer);
                _destination = null;
                return;
            }
            // Follow the protected employee into their vehicle.
            var vehicle = target?.CurrentVehicle;
            // The first test is a plain reference check. The second uses Unity's equality, which
            // also treats a destroyed vehicle as null.
            if (vehicle is not null && vehicle != null)
            {
                FollowVehicle(vehicle);
                return;
            }
            LeavePassengerSeat();
            // The soldier is left alone while in a building or still in a vehicle it could not
            // leave.
            if (Soldier.IsInVehicle || Soldier.CurrentBuilding != null) return;
            Restocking = TryRestock(assignment?.RackId);
            if (Restocking) return;
            if (target != null)
            {
                var position = target.transform.position;
                // Do not pathfind onto the protected employee's exact point.
                if (Vector3.Distance(position, Soldier.transform.position) > 4F)
                    MoveToward(position);
                else HoldPosition();
            }
            else Patrol();
        }

        private void Engage(NetworkObject enemy)
        {
            // Tick calls Engage only when _combat is non-null.
            var combat = _combat!;
            MovingSoldiers.Add(_pointer);
            Soldier.SetIdle(false);
            _destination = null;
            // Infinity is passed when the enemy has no targetable centre, so SelectWeapon chooses
            // without a known distance.
            var range = enemy.GetComponent<ICombatTargetable>()?.CenterPoint is { } center
                ? Vector3.Distance(Soldier.transform.position, center)
                : float.PositiveInfinity;
            var loadout = SoldierArsenal.SelectWeapon(Soldier.Inventory.ItemSlots, range);
            var weaponPath = loadout?.Asset.AssetPath;
            // The weapon is re-equipped when the chosen weapon changes, when a new engagement
            // starts, or when a weapon should be held but combat has none.
            if (weaponPath != _equippedPath || _hostile == null || weaponPath is not null && combat.currentWeapon == null)
            {
                combat.SetDefaultWeapon(loadout?.Asset);
                // The live weapon is swapped only when combat is already running against a target.
                // Otherwise only the default weapon is set.
                if (combat.Active && combat.Target is not null)
                {
                    if (weaponPath is null) combat.ClearWeapon();
                    else combat.SetWeapon(weaponPath);
                }
                _equippedPath = weaponPath;
            }
            // The server-side target is reissued only when the enemy changes or combat has drifted
            // to another target, not on every tick.
            if (_hostile != enemy || combat.Target?.NetworkObject != enemy)
                combat.SetTargetAndEnable_Server(enemy);
            _hostile = enemy;
            HoldFiringPosition(combat);
        }

        private void HoldFiringPosition(CombatBehaviour combat)
        {
            var weapon = SoldierDuty.ClearFiringLine(combat);
            if (weapon == null) return;
            // Stops pathing so the soldier fires from where it stands instead of walking while
            // shooting.
            Soldier.Movement.Stop();
            if (!combat.IsTargetImmediatelyVisible) combat.MarkPlayerVisible();
            if (!weapon.IsRaised) combat.SetWeaponRaised(true);
            if (weapon.CanShoot()) combat.Shoot();
        }

        private void EndDefense()
        {
            // Nothing to undo if this post never engaged since the last reset.
            if (_hostile == null && _equippedPath is null) return;
            if (_combat != null)
            {
                // Combat is disabled only while it still targets this post's hostile, so a target
                // chosen elsewhere is left alone.
                if (_combat.Target is not null && _combat.Target.NetworkObject == _hostile) _combat.Disable();
                _combat.SetDefaultWeapon(_originalWeapon);
            }
            _hostile = null;
            _equippedPath = null;
        }

        private bool TryRestock(string? rackId)
        {
            // Example: the rack is chosen at t=50, giving a deadline of 64. If the soldier is not
            // within 2.75 m by 64, it gives up until t=84.
            if (rackId is null || Time.time < _supplyRetryAt) return false;
            var stash = World.Stashes(Soldier.AssignedProperty).FirstOrDefault(stash => stash.Id == rackId);
            var inventory = Soldier.Inventory?.ItemSlots;
            // Without the rack or an inventory there is nothing to restock.
            if (stash is null || inventory is null) return false;
            var restockSlot = SoldierArsenal.FindRestockSlot(stash.Storage.ItemSlots, inventory);
            // A null slot means the rack holds nothing this soldier needs, so the walk state is
            // cleared.
            if (restockSlot is null)
            {
                _supplyRack = null;
                return false;
            }
            if (_supplyRack != rackId)
            {
                _supplyRack = rackId;
                _supplyDeadline = Time.time + 14F;
            }
            var rackPosition = stash.Storage.transform.position;
            if (Vector3.Distance(Soldier.transform.position, rackPosition) > 2.75F)
            {
                if (Time.time >= _supplyDeadline)
                {
                    _supplyRack = null;
                    _supplyRetryAt = Time.time + 20F;
                    return false;
                }
                MoveToward(rackPosition);
            }
            else if (Time.time >= _nextSupply)
            {
                HoldPosition();
                // Move one item, then return to duty. A failed move waits out a grace period so
                // the rack cannot pull a soldier away from his post every few seconds.
                if (!SoldierArsenal.TryMoveOne(restockSlot, inventory))
                {
                    _supplyRack = null;
                    _supplyRetryAt = Time.time + 20F;
                    return false;
                }
                // The rack is reset after every item, so the next item starts its own 14-second
                // walk window.
                _supplyRack = null;
                _nextSupply = Time.time + 1F;
            }
            // True while walking to the rack or waiting out the one-second gap between items,
            // which makes Tick skip guarding and patrolling.
            return true;
        }

        private void FollowVehicle(LandVehicle vehicle)
        {
            if (Soldier.CurrentVehicle == vehicle) return;
            LeavePassengerSeat();
            if (Soldier.IsInVehicle) return;
            var boardingPoint = vehicle.GetClosestExitPoint(Soldier.transform.position);
            var position = boardingPoint != null ? boardingPoint.position : vehicle.transform.position;
            // Boarding requires being within 5.5 m of the exit point, the vehicle slower than 6
            // km/h, an Agent present, and a free seat counting both players and NPCs.
            if (Vector3.Distance(Soldier.transform.position, position) <= 5.5F && Mathf.Abs(vehicle.Speed_Kmh) < 6F
                && vehicle.Agent != null
                // Count occupied NPC seats as well as players.
                && vehicle.CurrentPlayerOccupancy + vehicle.OccupantNPCs.Count(occupant => occupant != null) < vehicle.Capacity)
            {
                HoldPosition();
                Soldier.EnterVehicle(null, vehicle);
                // The vehicle is remembered only if entry actually succeeded, so
                // LeavePassengerSeat never exits a vehicle the soldier did not board here.
                if (Soldier.CurrentVehicle == vehicle) _passengerVehicle = vehicle;
                return;
            }
            MoveToward(position);
        }

        private void LeavePassengerSeat()
        {
            if (_passengerVehicle == null) return;
            if (Soldier != null && Soldier.CurrentVehicle == _passengerVehicle)
            {
                // The soldier does not step out above 6 km/h. _passengerVehicle is kept, so the
                // exit is retried on a later call.
                if (Mathf.Abs(_passengerVehicle.Speed_Kmh) >= 6F) return;
                Soldier.ExitVehicle();
            }
            _passengerVehicle = null;
        }

        private void Patrol()
        {
            if (Time.time < _nextPatrol) return;
            var points = Soldier.AssignedProperty.EmployeeIdlePoints;
            var target = Soldier.AssignedProperty.NPCSpawnPoint;
            // Cycles through idle points in turn. A null point falls back to the NPC spawn point.
            if (points != null && points.Length > 0) target = points[_patrolPoint++ % points.Length] ?? target;
            if (target != null) MoveToward(target.position);
            _nextPatrol = Time.time + 8F;
        }

        private void MoveToward(Vector3 position)
        {
            // Skips the order within a second of the last one. It also skips when the soldier is
            // already moving to a point within 1.25 m of the new one.
            if (Time.time < _nextMove
                || _destination is { } destination && Vector3.Distance(destination, position) < 1.25F && Soldier.Movement.IsMoving)
                return;
            MovingSoldiers.Add(_pointer);
            Soldier.SetIdle(false);
            Soldier.SetDestination(position, false);
            _destination = position;
            _nextMove = Time.time + 1F;
        }

        private void HoldPosition()
        {
            // Adding the soldier to the set claims its movement. A soldier already claimed and
            // without a destination is already stopped, so nothing is repeated.
            var added = MovingSoldiers.Add(_pointer);
            if (!added && _destination is null) return;
            if (added) Soldier.SetIdle(false);
            Soldier.Movement.Stop();
            _destination = null;
        }

        /// <summary>
        /// Returns false only when the soldier is still seated in a passenger vehicle moving at 6
        /// km/h or more. The caller then keeps the post and retries.
        /// </summary>
        public bool Release()
        {
            MovingSoldiers.Remove(_pointer);
            EndDefense();
            LeavePassengerSeat();
            // Idle is restored only when the soldier is available, not travelling with a convoy
            // and not in a vehicle.
            if (World.Available(Soldier) && !Convoy.CrewInTransit.Contains(_pointer) && !Soldier.IsInVehicle)
                Soldier.SetIdle(true);
            return _passengerVehicle == null || Soldier == null;
        }
    }
}
