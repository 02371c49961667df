/*
 * Describes a destination resolved from live game objects and answers two questions for a van:
 * where to path to and which parking spot it may take. Target falls back from the road stop to the
 * lot entrance, then the first aligned spot, then the lot's own position.
 */
using Il2CppScheduleOne.Delivery;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.Vehicles;
using UnityEngine;

namespace CartelLogistics;

/// <summary>A driver destination found live in the game; never stored from serialized native objects.</summary>
internal sealed record DriverStopOption(DriverStop Stop, Property Property, ParkingLot Parking, string Label, LoadingDock Dock = null, Dealer Dealer = null, Vector3? DealerApproach = null, Vector3? RoadStop = null)
{
    public string DisplayName => Label;

    /// <summary>The vehicle's native pathfinding target: road stop, else parking entrance, else its first spot.</summary>
    public Vector3 Target
    {
        get
        {
            if (RoadStop.HasValue) return RoadStop.Value;
            if (Parking == null) throw new System.InvalidOperationException("The assigned parking area is unavailable.");
            if (Parking.EntryPoint != null) return Parking.EntryPoint.position;

            foreach (ParkingSpot spot in Parking.ParkingSpots)
            {
                if (spot != null && spot.AlignmentPoint != null)
                {
                    return spot.AlignmentPoint.position;
                }
            }

            return Parking.transform.position;
        }
    }

    /// <summary>Finds a native open spot without invoking its accessibility check.</summary>
    public bool TryGetSpot(LandVehicle van, out int index, out ParkingSpot available)
    {
        // Because && binds tighter than ||, this refuses when the lot is missing, or when a dock
        // exists and another vehicle holds it statically or dynamically.
        if (Parking == null || Dock != null && (ParkedByOther(Dock.StaticOccupant, van) || ParkedByOther(Dock.DynamicOccupant, van)))
        {
            index = -1;
            available = null;
            return false;
        }
        for (index = 0; index < Parking.ParkingSpots.Count; index++)
        {
            ParkingSpot spot = Parking.ParkingSpots[index];
            // The first aligned spot that is empty or already held by this van wins. If none
            // qualifies, index ends at the spot count.
            if (spot != null && spot.AlignmentPoint != null && (spot.OccupantVehicle == null || spot.OccupantVehicle == van))
            {
                available = spot;
                return true;
            }
        }

        available = null;
        return false;
    }

    private static bool ParkedByOther(LandVehicle vehicle, LandVehicle van) => vehicle != null && vehicle != van;
}
