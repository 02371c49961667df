using System.Collections.Generic;
using UnityEngine;

namespace CartelLogistics;

sealed record StopPosition(float X, float Y, float Z)
{
    public Vector3 ToVector() => new(X, Y, Z);
    /// <summary>
    /// Rejects NaN and infinite coordinates.
    /// </summary>
    public bool IsValid() => float.IsFinite(X) && float.IsFinite(Y) && float.IsFinite(Z);
}

sealed record Endpoint(string Id, string Label, DestinationKind Kind);

sealed class Route
{
    public string Name { get; set; } = "";
    public string DriverId { get; set; } = "";
    public string VanId { get; set; } = "";
    public List<DriverStop> Stops { get; set; } = [];
    public string? EscortId { get; set; }
    /// <summary>
    /// Index into Stops of the stop the Driver heads to next.
    /// </summary>
    public int NextStop { get; set; }
    public bool AmbushChecked { get; set; }
    public string? MigrationNote { get; set; }
    public bool Enabled { get; set; } = true;
}

enum Role { Driver, Soldier }

/// <summary>A placed storage of a property; Id is the buildable item's GUID.</summary>
sealed record Stash(string Id, Il2CppScheduleOne.Property.Property Property, Il2CppScheduleOne.Storage.StorageEntity Storage);

/// <summary>Endpoint kinds of version 1 routes, read only to convert them.</summary>
enum DestinationKind { Dealer, Storage, Laundry }

enum IncidentKind { Raid, Ambush }
