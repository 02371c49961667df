/*
 * Runs a timed cartel attack, either a raid on a property or an ambush on a convoy van, driven by
 * repeated Tick calls. After a warning delay, Start spawns goons from the cartel pool onto navmesh
 * points near an entrance, gathers the employees at risk and listens for their deaths. While the
 * attack is active, every five seconds attackers are steered toward loot, players, workers or the
 * entrance, guards are handed to the caller's defend callback, and at most one stack is stolen.
 * Tick returns a summary once every attacker is down or sixty seconds pass, and Finish is the
 * teardown that detaches the death listeners and releases or hands off the goons. A Harmony prefix
 * stops schedules from being re-enabled for NPC schedule managers whose pointers are registered.
 */
using HarmonyLib;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.NPCs;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Property;
using S1API.Utils;
using UnityEngine;
using UnityEngine.AI;
using CartelGoon = Il2CppScheduleOne.Cartel.CartelGoon;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace CartelLogistics;

internal sealed class Incident
{
    /// <summary>
    /// Distance within which a goon can steal from a van or stash. It also caps how far a loot
    /// approach point may sit from its stash: 9 units, compared squared as 81.
    /// </summary>
    private const float LootRange = 9f;
    private readonly Vector3 _position;
    private readonly int _requestedGoons;
    private readonly Settings _settings;
    private readonly System.Random _random;
    private readonly List<IncidentRaider> _raiders = new();
    private readonly List<Employee> _workers = new();
    private readonly List<Employee> _guards = new();
    /// <summary>
    /// Each worker's death handler is keyed by its health component, so Finish can remove exactly
    /// the delegate that was added.
    /// </summary>
    private readonly Dictionary<NPCHealth, Action> _deathListeners = new();
    /// <summary>
    /// Holds worker IDs in a set, so a worker reported dead twice is counted only once in
    /// Casualties.
    /// </summary>
    private readonly HashSet<string> _killedWorkers = new();
    /// <summary>
    /// Game time of the next steering pass. Tick keeps these passes five seconds apart.
    /// </summary>
    private float _nextAction;
    /// <summary>
    /// Set once in Start from the number of raiders actually spawned, not the number requested.
    /// </summary>
    private int _theftLimit;
    /// <summary>
    /// Walkable point that goons fall back to. SpawnPositions fills it in before any goon exists.
    /// </summary>
    private Vector3 _entrance;

    public IncidentKind Kind { get; }
    public Property Property { get; }
    public Convoy Convoy { get; }
    public string Label { get; }
    /// <summary>
    /// Tracks the van while an ambushed convoy still has one, so distance checks follow it. Raids
    /// use the fixed spawn point.
    /// </summary>
    public Vector3 Position => Convoy?.Van != null ? Convoy.Van.transform.position : _position;
    public float WarningEnds { get; }
    public bool Active { get; private set; }
    public int Stolen { get; private set; }
    public int Casualties => _killedWorkers.Count;
    /// <summary>
    /// Counts only active raiders, so the fight ends once all are down even though the list still
    /// holds them for Finish.
    /// </summary>
    public int Attackers => _raiders.Count(raider => raider.Active);
    public float EndsAt { get; private set; }

    public Incident(Property property, Settings settings, System.Random random)
        : this(IncidentKind.Raid, property.PropertyName, property.SpawnPoint.position, settings, random, 28f)
    {
        Property = property;
    }

    public Incident(Convoy convoy, Settings settings, System.Random random)
        : this(IncidentKind.Ambush, convoy.Route.Name, convoy.Van.transform.position, settings, random, 12f)
    {
        Convoy = convoy;
        // The convoy is held at creation rather than in Start, so the hold covers the whole 12
        // second warning.
        convoy.HoldForAmbush();
    }

    private Incident(
        IncidentKind kind,
        string label,
        Vector3 position,
        Settings settings,
        System.Random random,
        float warning)
    {
        Kind = kind;
        Label = label;
        _position = position;
        _settings = settings;
        _random = random;
        // This is only an upper bound; Start trims it to the pool's available goons.
        _requestedGoons = settings.Attackers;
        WarningEnds = Time.time + warning;
    }

    /// <summary>
    /// Returns null while the incident continues and a one-line summary once it is over. A failed
    /// Start also returns a message, so any non-null result means the incident has ended.
    /// </summary>
    public string? Tick(Action<Employee, CartelGoon> defend)
    {
        if (!Active)
        {
            if (Time.time < WarningEnds) return null;
            if (!Start()) return "The cartel backed off before engaging.";
        }
        // Health is refreshed before Attackers is read, so a raider downed since the last tick
        // ends the fight on this tick.
        foreach (var raider in _raiders) raider.CheckHealth();
        if (Attackers == 0) return Report("Defended");
        if (Time.time >= EndsAt) return Report("Attackers withdrew");
        // The end checks above run on every tick, but steering and looting run only every five
        // seconds. The first pass happens at once because Start sets _nextAction to the current
        // time.
        if (Time.time < _nextAction) return null;
        _nextAction = Time.time + 5f;
        DirectAttackers();
        DirectGuards(defend);
        TryLoot();
        return null;
    }

    private bool Start()
    {
        var pool = S1API.Cartel.Cartel.Instance?.GoonPool;
        if (pool == null
            || pool.AvailableGoonCount == 0
            || Kind == IncidentKind.Ambush && Convoy?.Van == null) return false;
        // For example, 6 requested with 4 available spawns 4.
        int count = Math.Min(_requestedGoons, pool.AvailableGoonCount);
        var targets = SpawnPositions(count);
        if (targets.Length == 0) return false;

        var spawned = pool.SpawnGoonsAtPositions(targets).ToArray();
        // Spawned goons are matched to targets by index. Goons that fail the check are skipped, so
        // _raiders can end up shorter than targets.
        for (int index = 0; index < spawned.Length; index++)
        {
            var goon = spawned[index].GameObject.GetComponent<CartelGoon>();
            if (goon == null || !goon.IsGoonSpawned) continue;
            var raider = new IncidentRaider(goon);
            _raiders.Add(raider);
            // Two independent rolls from 0 to 99 are tested against the armed and shotgun chances.
            raider.Start(targets[index], RaiderLoadout.Choose(
                _settings.ArmedChance, _settings.ShotgunChance, _random.Next(100), _random.Next(100)));
        }
        if (_raiders.Count == 0) return false;
        if (Property != null)
        {
            foreach (var employee in Property.Employees)
            {
                // Every available employee becomes a worker whose death counts. Only soldiers that
                // can work, are on foot and stand within 55 units of the incident also become
                // guards.
                if (!World.Available(employee)) continue;
                _workers.Add(employee);
                if (World.IsRole(employee.ID, Role.Soldier) && World.CanWork(employee)
                    && !employee.IsInVehicle
                    && Vector3.Distance(employee.transform.position, Position) <= 55f)
                    _guards.Add(employee);
            }
        }
        if (Convoy is not null)
        {
            // The driver only counts as a casualty risk, while a working escort also fights as a
            // guard.
            Convoy.Disembark();
            if (World.Available(Convoy.Driver)) _workers.Add(Convoy.Driver);
            if (Convoy.Escort != null && World.CanWork(Convoy.Escort))
            {
                _workers.Add(Convoy.Escort);
                _guards.Add(Convoy.Escort);
            }
        }
        foreach (var worker in _workers)
        {
            // The ID is copied to a local so each lambda captures its own worker's ID.
            string workerId = worker.ID;
            Action onDie = () => _killedWorkers.Add(workerId);
            _deathListeners.Add(worker.Health, onDie);
            EventHelper.AddListener(onDie, worker.Health.onDie);
        }
        Active = true;
        EndsAt = Time.time + 60f;
        _nextAction = Time.time;
        _theftLimit = IncidentRules.TheftLimit(_raiders.Count);
        return true;
    }
    /// <summary>
    /// Returns count points in a ring around a staging point that the navmesh connects to the
    /// entrance. It returns an empty array when no entrance is walkable, and that makes Start fail.
    /// </summary>
    private Vector3[] SpawnPositions(int count)
    {
        var center = Position;
        var reachableEntrance = Property?.NPCSpawnPoint != null ? Property.NPCSpawnPoint.position : center;
        if (!TryWalkable(center, 5f, out _entrance)
            && !TryWalkable(reachableEntrance, 5f, out _entrance)) return Array.Empty<Vector3>();
        // For an ambush, staging is 13 units behind the van along its facing. For a raid it is the
        // NPC spawn point, or the center if the property has none.
        var arrival = Convoy?.Van == null ? reachableEntrance : center - Convoy.Van.transform.forward * 13f;
        // Raids prefer the nearest vehicle-graph point within 18 units, if it lies within 1.5
        // units of the entrance's height.
        if (Property != null
            && DriverRoutes.TrySnapToVehicleGraph(reachableEntrance, 18f, out var roadSide)
            && Mathf.Abs(roadSide.y - reachableEntrance.y) < 1.5f) arrival = roadSide;
        var halo = _entrance;
        // The first candidate that is on the navmesh within 4 units and has a complete path to the
        // entrance becomes the staging point. Otherwise goons gather at the entrance itself.
        foreach (var candidate in new[] { arrival, reachableEntrance })
        {
            if (TryWalkable(candidate, 4f, out var point) && CanWalk(point, _entrance)) { halo = point; break; }
        }
        var positions = new Vector3[count];
        for (int index = 0; index < count; index++)
        {
            // With count 3, points sit at 0, 120 and 240 degrees, 2.4 units out.
            var offset = Quaternion.Euler(0f, 360f * index / count, 0f) * (Vector3.forward * 2.4f);
            // Points that fail either test fall back to the staging point, so several goons can
            // share it.
            positions[index] = TryWalkable(halo + offset, 2f, out var point)
                && CanWalk(point, _entrance) ? point : halo;
        }
        return positions;
    }
    private static bool TryWalkable(Vector3 point, float radius, out Vector3 ground)
    {
        ground = default;
        // The height check rejects hits on a floor above or below, so a hit 2 units under the
        // point fails.
        if (!NavMesh.SamplePosition(point, out var hit, radius, NavMesh.AllAreas)
            || Mathf.Abs(hit.position.y - point.y) > 1.6f) return false;
        ground = hit.position;
        return true;
    }
    private static bool CanWalk(Vector3 from, Vector3 to)
    {
        var path = new NavMeshPath();
        // A partial path counts as unreachable.
        return NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path)
            && path.status == NavMeshPathStatus.PathComplete;
    }

    private IEnumerable<CartelGoon> LivingGoons() => _raiders.Where(raider => raider.Active).Select(raider => raider.Goon);

    private void DirectAttackers()
    {
        var goons = LivingGoons().ToArray();
        var players = World.ActivePlayers().ToArray();
        var lootPosition = LootApproach();
        // A goon breaks off for loot only when there are at least two goons, so a lone goon always
        // fights or holds the entrance.
        var closestToLoot = lootPosition is not null && goons.Length > 1
            ? goons.OrderBy(goon => Vector3.Distance(goon.transform.position, lootPosition.Value)).FirstOrDefault()
            : null;
        foreach (var goon in goons)
        {
            var combat = goon.Behaviour?.CombatBehaviour;
            if (goon == closestToLoot && lootPosition is { } theft)
            {
                if (combat?.Active == true) combat.Disable();
                MoveToward(goon, theft);
                continue;
            }
            // Priority after the thief: the nearest player within 23 units, then the nearest
            // worker within 48, otherwise disengage and return to the entrance.
            var player = NearestPlayer(goon.transform.position, players);
            if (player != null && Target(goon, player.gameObject)) continue;
            var worker = NearestWorker(goon.transform.position, 48f);
            if (worker != null && Target(goon, worker.gameObject)) continue;
            if (combat?.Active == true) combat.Disable();
            MoveToward(goon, _entrance);
        }
    }

    private static Player? NearestPlayer(Vector3 position, IReadOnlyList<Player> players)
    {
        Player? best = null;
        // Compares squared distances. The range tightens to the best so far, so the result is the
        // nearest player within 23 units.
        float range = 23f * 23f;
        foreach (var player in players)
        {
            float distance = (player.transform.position - position).sqrMagnitude;
            if (distance > range) continue;
            best = player;
            range = distance;
        }
        return best;
    }

    /// <summary>
    /// Gives a walkable point from which stealing is possible. It gives null when the theft limit
    /// is reached or there is nothing to take.
    /// </summary>
    private Vector3? LootApproach()
    {
        if (Stolen >= _theftLimit) return null;
        if (Convoy?.Van != null && Cargo.HasTransferable(Convoy.Van.Storage.ItemSlots, false))
            return Position;
        if (Property == null) return null;
        foreach (var stash in World.Stashes(Property)
            .Where(stash => Cargo.HasTransferable(stash.Storage.ItemSlots, false))
            .OrderBy(stash => (stash.Storage.transform.position - _entrance).sqrMagnitude))
        {
            var cargo = stash.Storage.transform.position;
            if (TryWalkable(cargo, 3f, out var direct) && CanWalk(_entrance, direct)) return direct;
            // Tries eight points 45 degrees apart, 5 units from the stash. A point is accepted
            // only if it lies within 9 units of the stash and can be reached from the entrance.
            for (int cell = 0; cell < 8; cell++)
            {
                var candidate = cargo + Quaternion.Euler(0f, cell * 45f, 0f) * (Vector3.forward * 5f);
                if (TryWalkable(candidate, 3f, out var point)
                    && (cargo - point).sqrMagnitude < LootRange * LootRange
                    && CanWalk(_entrance, point)) return point;
            }
        }
        return null;
    }

    private Employee? NearestWorker(Vector3 position, float range) =>
        _workers.Where(worker => World.Available(worker) && !worker.IsInVehicle
            && Vector3.Distance(worker.transform.position, position) < range)
            .OrderBy(worker => Vector3.Distance(worker.transform.position, position))
            .FirstOrDefault();

    private void MoveToward(CartelGoon goon, Vector3 target)
    {
        var position = goon.transform.position;
        // If the target is off the navmesh, the goon is off it, or no full path exists, the goon
        // heads back to the entrance instead.
        if (!TryWalkable(target, 3f, out var destination)
            || !TryWalkable(position, 2f, out var from)
            || !CanWalk(from, destination)) destination = _entrance;
        // Within 1.5 units the goon stops rather than being given a new path.
        if (Vector3.Distance(position, destination) > 1.5f) goon.Movement.SetDestination(destination);
        else goon.Movement.Stop();
    }

    /// <summary>
    /// Sends the goon at the target through the game's attack, unless its combat already holds
    /// that target. False when the target cannot be fought now, so the next candidate is tried.
    /// </summary>
    private static bool Target(CartelGoon goon, GameObject target)
    {
        var targetable = target.GetComponent<Il2CppScheduleOne.Combat.ICombatTargetable>();
        var combat = goon.Behaviour?.CombatBehaviour;
        if (targetable is not { IsCurrentlyTargetable: true } || combat == null) return false;
        // The attack is reissued only when combat is idle or aimed elsewhere, so the five-second
        // passes don't restart an ongoing attack.
        if (!combat.Active || combat.Target != targetable) goon.AttackEntity(targetable);
        return combat.Active && combat.Target == targetable;
    }

    private void DirectGuards(Action<Employee, CartelGoon> defend)
    {
        // Each guard is paired with the goon nearest to it, so several guards may be sent at the
        // same goon.
        foreach (var guard in _guards.Where(World.CanWork))
        {
            var goon = LivingGoons().OrderBy(goon =>
                Vector3.Distance(goon.transform.position, guard.transform.position)).FirstOrDefault();
            if (goon != null) defend(guard, goon);
        }
    }

    private void TryLoot()
    {
        // No theft happens until 8 seconds after the warning ends, and each pass takes at most one
        // stack.
        if (Time.time < WarningEnds + 8f || Stolen >= _theftLimit) return;
        var goons = LivingGoons().ToList();
        if (Convoy?.Van != null)
        {
            // Stolen rises only when StealOne reports success. During an ambush, property stashes
            // are never checked.
            if (goons.Any(goon => Vector3.Distance(goon.transform.position, Position) <= LootRange)
                && Cargo.StealOne(Convoy.Van.Storage.ItemSlots)) Stolen++;
            return;
        }
        if (Property == null) return;
        // Takes from the first stash that has a goon nearby and yields a stack, then stops.
        foreach (var stash in World.Stashes(Property))
        {
            if (goons.Any(goon => Vector3.Distance(goon.transform.position,
                stash.Storage.transform.position) <= LootRange)
                && Cargo.StealOne(stash.Storage.ItemSlots))
            { Stolen++; break; }
        }
    }

    /// <summary>
    /// For example: "Defended at Dock. 2 stacks stolen and 1 employees killed."
    /// </summary>
    private string Report(string result) =>
        $"{result} at {Label}. {Stolen} stacks stolen and {Casualties} employees killed.";

    /// <summary>
    /// When a bodies list is given, downed raiders are kept for 45 more seconds and passed on. All
    /// other raiders are released, and so is every raider when bodies is null. A second call does
    /// nothing, because both collections are cleared.
    /// </summary>
    public void Finish(List<IncidentRaider>? bodies = null)
    {
        foreach (var (health, onDie) in _deathListeners)
        {
            if (health != null) EventHelper.RemoveListener(onDie, health.onDie);
        }
        _deathListeners.Clear();
        foreach (var raider in _raiders)
        {
            if (bodies != null && raider.Downed) { raider.RemoveAt = Time.time + 45f; bodies.Add(raider); }
            else raider.Release();
        }
        _raiders.Clear();

    }
}

[HarmonyPatch(typeof(NPCScheduleManager), nameof(NPCScheduleManager.EnableSchedule))]
internal static class IncidentGoonSchedule
{
    internal static readonly HashSet<nint> Managed = new();
    /// <summary>
    /// Returning false makes Harmony skip the original EnableSchedule, so any manager whose native
    /// pointer is in Managed keeps its schedule off.
    /// </summary>
    private static bool Prefix(NPCScheduleManager __instance) =>
        !Managed.Contains(__instance.Pointer);
}
