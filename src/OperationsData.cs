/*
 * Persists route and soldier state as indented JSON and migrates the older format. Load sends a
 * file whose Version is 1 through LegacyData and ConvertRoute, keeping the original text once as a
 * backup, and sends everything else through ReadCurrent. Both paths end in Validate, which rejects
 * the whole file rather than repairing it. Save writes through a pending file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CartelLogistics;

internal sealed class OperationsData
{
    /// <summary>
    /// Validate rejects any other Version, so raising this makes Version 2 files fail to load
    /// unless Load converts them.
    /// </summary>
    internal const int CurrentVersion = 2;

    public int Version { get; set; } = CurrentVersion;
    public int NextRaidMinute { get; set; }
    public List<Route> Routes { get; set; } = new();
    public List<SoldierAssignment> Soldiers { get; set; } = new();

    /// <summary>
    /// Combines the given folder with Modded/CartelLogistics/routes.json; the backup and pending
    /// files sit beside it.
    /// </summary>
    private static string SaveFile(string path) => Path.Combine(path, "Modded", "CartelLogistics", "routes.json");

    static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private sealed class LegacyData
    {
        public int NextRaidMinute { get; set; }
        public List<LegacyRoute> Routes { get; set; } = new();
    }

    private sealed class LegacyRoute
    {
        public string Name { get; set; } = "";
        public string DriverId { get; set; } = "";
        public string VanId { get; set; } = "";
        public string EscortId { get; set; }
        public Endpoint Pickup { get; set; }
        public Endpoint Destination { get; set; }
        public StopPosition PickupStop { get; set; }
        public StopPosition DropStop { get; set; }
        public bool Enabled { get; set; }
        public bool HasCargo { get; set; }
        public bool AmbushChecked { get; set; }
    }

    public static OperationsData Load(string path)
    {
        var file = SaveFile(path);
        if (!File.Exists(file)) return new OperationsData();
        var json = File.ReadAllText(file);
        using var document = JsonDocument.Parse(json);
        // A missing Version falls through to ReadCurrent, where the property initializer counts it
        // as current; a non-integer Version makes GetInt32 throw.
        if (document.RootElement.TryGetProperty("Version", out var version) && version.GetInt32() == 1)
        {
            var legacy = JsonSerializer.Deserialize<LegacyData>(json, JsonOptions);
            if (legacy?.Routes == null) throw new InvalidDataException("Cartel Logistics could not read the previous route format.");
            var data = new OperationsData { NextRaidMinute = legacy.NextRaidMinute, Routes = legacy.Routes.Select(ConvertRoute).ToList() };
            // Validation comes before the backup, so a failed migration writes none; the converted
            // data is not saved here, so routes.json stays in version 1 format until Save runs.
            Validate(data);
            var backup = Path.Combine(Path.GetDirectoryName(file), "routes-v1.json.bak");
            if (!File.Exists(backup)) File.WriteAllText(backup, json);
            return data;
        }
        return ReadCurrent(json);
    }

    internal string Serialize() => JsonSerializer.Serialize(this, JsonOptions);

    internal static OperationsData ReadCurrent(string json)
    {
        var data = JsonSerializer.Deserialize<OperationsData>(json, JsonOptions);
        Validate(data);
        return data;
    }

    private static void Validate(OperationsData data)
    {
        // Rejects null lists, blank or duplicate soldier ids, self-targeting soldiers, driverless
        // routes, blank stop codes, and a NextStop outside the stops, where Math.Max allows 0 for
        // an empty list; driver, van and escort ids must each be unique across routes, with blank
        // vans and null escorts exempt.
        if (data == null || data.Version != CurrentVersion || data.Routes == null || data.Soldiers == null
            || data.Soldiers.Any(order => order == null || string.IsNullOrWhiteSpace(order.SoldierId) || order.SoldierId == order.TargetId)
            || data.Soldiers.GroupBy(order => order.SoldierId).Any(group => group.Count() > 1)
            || data.Routes.Any(route => route?.Stops == null || string.IsNullOrWhiteSpace(route.DriverId) || route.NextStop < 0 || route.NextStop >= Math.Max(1, route.Stops.Count) || route.Stops.Any(stop => stop == null || string.IsNullOrWhiteSpace(stop.PropertyCode) || string.IsNullOrWhiteSpace(stop.ParkingId)))
            || data.Routes.GroupBy(route => route.DriverId).Any(group => group.Count() > 1)
            || data.Routes.Where(route => !string.IsNullOrWhiteSpace(route.VanId)).GroupBy(route => route.VanId).Any(group => group.Count() > 1)
            || data.Routes.Where(route => route.EscortId != null).GroupBy(route => route.EscortId).Any(group => group.Count() > 1))
            throw new InvalidDataException("Cartel Logistics save has invalid routes or an unsupported format.");
    }

    /// <summary>
    /// Builds the stop list as pickup then destination; endpoints that resolve to no stop are
    /// dropped by OfType, leaving at most two stops.
    /// </summary>
    private static Route ConvertRoute(LegacyRoute route)
    {
        var pickup = FindParking(route.Pickup, route.PickupStop);
        var destination = FindParking(route.Destination, route.DropStop);
        var stops = new[] { pickup, destination }.OfType<DriverStop>().Distinct().ToList();
        var migrated = new Route
        {
            DriverId = route.DriverId, Name = route.Name, VanId = route.VanId, EscortId = route.EscortId,
            Stops = stops, NextStop = route.HasCargo && stops.Count > 1 ? 1 : 0
        };
        migrated.AmbushChecked = route.HasCargo && route.AmbushChecked;
        // A route left with fewer than two stops stays disabled.
        migrated.Enabled = route.Enabled && stops.Count > 1;
        migrated.MigrationNote = "Review the migrated parking stops and label the pickup and dropoff shelves.";
        return migrated;
    }

    /// <summary>
    /// Dealers match a stop code of DealerPrefix plus the id; storage and laundry resolve a
    /// property and take its stop nearest the old saved position, or the first one when that
    /// position is missing or invalid.
    /// </summary>
    private static DriverStop FindParking(Endpoint endpoint, StopPosition position)
    {
        if (endpoint == null) return null;
        if (endpoint.Kind == DestinationKind.Dealer)
            return DriverRoutes.AvailableStops().FirstOrDefault(option => option.Stop.PropertyCode == DriverRoutes.DealerPrefix + endpoint.Id)?.Stop;
        var property = endpoint.Kind switch
        {
            DestinationKind.Storage => World.FindStash(endpoint.Id)?.Property,
            DestinationKind.Laundry => World.FindBusiness(endpoint.Id),
            _ => null
        };
        if (property == null) return null;
        var options = DriverRoutes.AvailableStops().Where(option => option.Stop.PropertyCode == property.PropertyCode);
        return options.OrderBy(option => position?.IsValid() == true ? UnityEngine.Vector3.Distance(option.Target, position.ToVector()) : 0f)
            .Select(option => option.Stop).FirstOrDefault();
    }

    /// <summary>
    /// The pending file is moved over the target with overwrite, so a failed write leaves the
    /// previous routes.json in place.
    /// </summary>
    public void Save(string path)
    {
        var file = SaveFile(path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        var temporaryFile = file + ".pending";
        File.WriteAllText(temporaryFile, Serialize());
        File.Move(temporaryFile, file, true);
    }
}
