using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Il2CppScheduleOne.Delivery;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
using Il2CppScheduleOne.EntityFramework;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.NPCs.Behaviour;
using Il2CppScheduleOne.ObjectScripts;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Storage;
using Il2CppScheduleOne.Vehicles;

namespace CartelLogistics {
	internal static class DriverRoutes {
		private const string BusinessLabelSeparator = " / ";
		internal const string DealerPrefix = "dealer:";
		private readonly record struct SceneKey(int Scene, string Save);
		// Scene searches are expensive, so stop decisions use this cached catalogue.
		// Roads are also tied to the active scene and save, so a scene or save change
		// rebuilds the map instead of keeping references from the old one.
		private sealed record RoadMap(SceneKey Key, float CapturedAt, ParkingLot[] Parking, RoadAnchor[] Roads);
		private sealed record RoadAnchor(Vector3 Marker, Vector3 Road);
		private sealed record StopCatalog(RoadMap Map, float CapturedAt, Dictionary<DriverStop, DriverStopOption> Stops);
		private static RoadMap _map;
		private static StopCatalog _catalog;
		private const float CatalogRefreshSeconds = 2f;
		private const float MapRefreshSeconds = 30f;
		public static IEnumerable<DriverStopOption> AvailableStops()
			=> Catalog().Stops.Values.Where(IsAvailable);

		public static bool IsParkingAt(Property property, ParkingLot lot)
			=> Catalog().Stops.Values.Any(option => option.Property == property && option.Parking == lot);
		internal static void ResetCache() {
			_catalog = null;
			_map = null;
		}

		private static StopCatalog Catalog() {
			var now = Time.unscaledTime;
			var loader = Singleton<LoadManager>.InstanceExists ? Singleton<LoadManager>.Instance : null;
			var key = new SceneKey(SceneManager.GetActiveScene().handle, loader?.LoadedGameFolderPath ?? "");
			var map = _map;
			// The map is rebuilt when the scene handle or save folder changes, or after 30
			// seconds. This stops lots and road points from a previous scene being reused.
			if (map == null || map.Key != key || now - map.CapturedAt >= MapRefreshSeconds) {
				map = new RoadMap(key, now, PublicParking().ToArray(), RoadAnchors().ToArray());
				_map = map;
			}
			// The catalog is reused only while it was built from this same map and is under 2
			// seconds old. Any map rebuild therefore also rebuilds the stops.
			if (_catalog is { } cached && cached.Map == map && now - cached.CapturedAt < CatalogRefreshSeconds) return cached;

			var stops = OwnedLocations().SelectMany(property => StopsAt(property, map.Parking))
				.Concat(World.Dealers().SelectMany(dealer => StopsAtDealer(dealer, map.Parking, map.Roads)))
				.OrderBy(option => option.Label, StringComparer.OrdinalIgnoreCase)
				.DistinctBy(option => option.Stop)
				.ToDictionary(option => option.Stop);
			return _catalog = new StopCatalog(map, now, stops);
		}

		// Resolve the exact carried GUID when possible, but allow a re-owned
		// property/dealer to resolve through the broader location set. The returned
		// object is always live, or null when that location is unavailable.
		public static DriverStopOption Resolve(DriverStop stop) {
			var catalog = Catalog();
			// An exact hit that is no longer available returns null rather than falling through to
			// the broader lookup below.
			if (catalog.Stops.TryGetValue(stop, out var exact)) return IsAvailable(exact) ? exact : null;
			if (stop.PropertyCode.StartsWith(DealerPrefix, StringComparison.Ordinal)) {
				// The carried parking id restricts the result to that anchor's lot or road point.
				// A dealer whose anchors have moved therefore resolves to null instead of to
				// another spot.
				var dealer = World.FindDealer(stop.PropertyCode[DealerPrefix.Length..]);
				return dealer == null ? null : StopsAtDealer(dealer, catalog.Map.Parking, catalog.Map.Roads, stop.ParkingId)
					.FirstOrDefault(IsAvailable);
			}
			var property = OwnedLocations().FirstOrDefault(candidate => candidate.PropertyCode == stop.PropertyCode);
			return property == null ? null : StopsAt(property, catalog.Map.Parking)
				.FirstOrDefault(option => option.Stop == stop && IsAvailable(option));
		}

		/// <summary>
		/// A stop needs a drive target, either a lot or a road point. It also needs its dealer
		/// recruited, or its property owned when there is no dealer.
		/// </summary>
		private static bool IsAvailable(DriverStopOption option)
			=> (option.Parking != null || option.RoadStop.HasValue)
				&& (option.Dealer != null ? option.Dealer.IsRecruited
					: option.Property != null && option.Property.IsOwned);

		// World.Properties is not the same collection as World.Businesses. Query
		// both, but never count one property twice when the host object is exposed
		// through both collections.
		private static IEnumerable<Property> OwnedLocations()
			=> World.Properties().Concat(World.Businesses()).DistinctBy(property => property.PropertyCode);

		private static IEnumerable<DriverStopOption> StopsAt(Property property, IReadOnlyList<ParkingLot> nearbyParking) {
			// One set spans docks and child lots, so a lot reached both ways is offered once.
			// Numbering counts the docks too: with two docks, the first extra lot is labelled
			// "Parking 3".
			var used = new HashSet<string>(StringComparer.Ordinal);
			if (property.LoadingDocks != null) foreach (var loadingDock in property.LoadingDocks)
				if (loadingDock != null && IsUsable(loadingDock.Parking)) {
					var parkingId = loadingDock.Parking.GUID.ToString();
					if (used.Add(parkingId)) yield return new DriverStopOption(
						new DriverStop(property.PropertyCode, parkingId), property,
						loadingDock.Parking, $"{property.PropertyName} · {loadingDock.Name}",
						loadingDock);
				}
			foreach (var lot in property.GetComponentsInChildren<ParkingLot>())
				if (IsUsable(lot)) {
					var parkingId = lot.GUID.ToString();
					if (used.Add(parkingId)) yield return new DriverStopOption(
						new DriverStop(property.PropertyCode, parkingId), property, lot,
						$"{property.PropertyName} · Parking {used.Count}");
				}
			// A business without a usable bay of its own falls back to the nearest
			// public lot to its spawn point.
			if (used.Count == 0 && property.TryCast<Business>() != null && property.SpawnPoint != null) {
				var spawn = property.SpawnPoint.position;
				// This fallback runs only when no dock or child lot was usable.
				var nearest = nearbyParking.Where(lot => lot != null)
					.OrderBy(lot => (lot.transform.position - spawn).sqrMagnitude).FirstOrDefault();
				if (nearest != null) yield return new DriverStopOption(
					new DriverStop(property.PropertyCode, nearest.GUID.ToString()), property,
					nearest, $"{property.PropertyName} · Nearby parking");
			}
		}
		private static IEnumerable<ParkingLot> PublicParking() {
			// Lots are compared by native pointer, so separate managed wrappers of the same lot
			// still match.
			var loadingLots = Object.FindObjectsOfType<LoadingDock>()
				.Where(dock => dock.Parking != null)
				.Select(dock => dock.Parking.Pointer)
				.ToHashSet();
			// Public lots are usable lots that belong to no loading dock and sit under no
			// Property.
			return Object.FindObjectsOfType<ParkingLot>().Where(lot =>
				IsUsable(lot) && !loadingLots.Contains(lot.Pointer) &&
				lot.GetComponentInParent<Property>() == null);
		}

		// Vehicle recovery points snapped onto the vehicle graph serve as roadside
		// anchors for dealer stops.
		private static IEnumerable<RoadAnchor> RoadAnchors() {
			foreach (var point in Object.FindObjectsOfType<VehicleRecoveryPoint>()) {
				if (point == null) continue;
				var marker = point.transform.position;
				// Recovery points more than 8 units from the vehicle graph are dropped.
				if (TrySnapToVehicleGraph(marker, 8f, out var road)) yield return new RoadAnchor(marker, road);
			}
		}

		// Snaps a position to the nearest walkable node of the vehicle graph, as long
		// as that node lies within maxDistance.
		internal static bool TrySnapToVehicleGraph(Vector3 position, float maxDistance, out Vector3 road) {
			road = default;
			var pathfinder = Il2Cpp.AstarPath.active;
			if (pathfinder == null) return false;
			var mask = Il2CppPathfinding.GraphMask.FromGraphName("General Vehicle Graph");
			// A zero mask selects no graph, so no node could be found.
			if (mask == 0) return false;
			var nearest = pathfinder.GetNearest(position, new Il2CppPathfinding.NNConstraint {
				graphMask = mask,
				walkable = true,
			});
			if (nearest == null || nearest.node == null || !nearest.node.Walkable
				|| Vector3.Distance(position, nearest.position) > maxDistance) return false;
			road = nearest.position;
			return true;
		}
		private static IEnumerable<DriverStopOption> StopsAtDealer(Dealer dealer, IReadOnlyList<ParkingLot> parking, IReadOnlyList<RoadAnchor> roads,
			string selectedParking = null) {
			// Each dealer anchor yields at most one stop.
			foreach (var (location, position) in DealerPositions(dealer)) {
				// Dealers do not own parking bays like businesses. Use the nearest
				// public lot around each dealer's home/idle anchor.
				var lot = parking.Where(lot => lot != null && (selectedParking == null
					|| selectedParking == $"{location}/{lot.GUID}"))
					.OrderBy(lot => (lot.transform.position - position).sqrMagnitude).FirstOrDefault();
				// The game-owned vehicle-recovery points are mapped roadside objects.
				var road = roads.Where(point => selectedParking == null
						|| selectedParking == RecoveryId(location, point.Marker))
					.OrderBy(point => (point.Road - position).sqrMagnitude).FirstOrDefault();
				var identity = DealerPrefix + dealer.ID;

				// A nearby lot is better than an unusually distant roadside point.
				// Choose that as the Drive target, otherwise fall back to the
				// graph-snapped marker.
				if (lot != null && (road == null || Vector3.Distance(lot.transform.position, position)
						<= Vector3.Distance(road.Road, position) + 35f)) {
					yield return new DriverStopOption(new DriverStop(identity, $"{location}/{lot.GUID}"), null, lot,
						$"{dealer.FullName} · {location}", null, dealer, position);
					continue;
				}
				// The road id is written with three decimals in the invariant culture. For
				// example, "Home" at (1.5, 2, -3.25) becomes "Home/road:1.500,2.000,-3.250".
				if (road != null)
					yield return new DriverStopOption(new DriverStop(identity, RecoveryId(location, road.Marker)), null, null,
						$"{dealer.FullName} · {location}", null, dealer, position, road.Road);
				else if (selectedParking == null || selectedParking == $"{location}/road:nearby") {
					// Without a recovery point, snap the dealer's own position to the
					// vehicle graph.
					if (TrySnapToVehicleGraph(position, 45f, out var snapped)) yield return new DriverStopOption(
						new DriverStop(identity, $"{location}/road:nearby"), null, null,
						$"{dealer.FullName} · {location}", null, dealer, position, snapped);
				}
			}
		}

		private static IEnumerable<(string Location, Vector3 Position)> DealerPositions(Dealer dealer) {
			Vector3? home = null;
			if (dealer.Home != null) {
				// The door's access point is preferred, then the door, and then the home's own
				// position.
				var door = dealer.Home.Doors?.Length > 0 ? dealer.Home.GetClosestDoor(dealer.Home.transform.position, true) : null;
				home = door == null ? dealer.Home.transform.position :
					door.AccessPoint == null ? door.transform.position : door.AccessPoint.position;
				yield return ("Home", home.Value);
			}
			// The authored idle point adds a second anchor when it is away from home.
			var idle = dealer.Behaviour?.GetBehaviour<IdleBehaviour>()?.IdlePoint;
			// An idle point within 5 units of home is skipped so nearly the same place is not
			// listed twice. Without a home, any idle point is used.
			if (idle != null && (!home.HasValue || Vector3.Distance(home.Value, idle.position) > 5f))
				yield return ("Idle spot", idle.position);
		}

		// Stable road stop identity. Do not use ToString() here: Unity vectors
		// use a culture sensitive "(x, y, z)" format, while reconstructed dealer
		// stops must exactly match a carried wire identity after restart.
		private static string RecoveryId(string location, Vector3 point)
			=> string.Create(CultureInfo.InvariantCulture,
				$"{location}/road:{point.x:F3},{point.y:F3},{point.z:F3}");
		private static bool IsUsable(ParkingLot lot) {
			// A lot without a valid GUID or without any aligned spot is treated as
			// unusable so property fallbacks and dealer snapping can supply a real stop.
			if (lot == null || !Guid.TryParse(lot.GUID.ToString(), out var guid)
				|| guid == Guid.Empty) return false;
			foreach (var spot in lot.ParkingSpots)
				if (spot != null && spot.AlignmentPoint != null) return true;
			return false;
		}

		/// <summary>Storage of the property's buildable items whose management name matches
		/// the label. When <paramref name="allowBusinessSuffix"/> is false, only an exact
		/// label matches; otherwise the label followed by the business separator matches
		/// as well.</summary>
		public static IEnumerable<Stash> LabeledStashes(Property property, string label, bool allowBusinessSuffix = false)
			=> Shelves(property, label, allowBusinessSuffix).Select(shelf => shelf.Stash);

		internal static bool MatchesLabel(string name, string label, bool allowBusinessSuffix = false) {
			if (string.IsNullOrWhiteSpace(label) || string.IsNullOrWhiteSpace(name)) return false;
			var wanted = label.Trim();
			var managed = name.Trim();
			return string.Equals(managed, wanted, StringComparison.OrdinalIgnoreCase)
				|| (allowBusinessSuffix && managed.Length > wanted.Length + BusinessLabelSeparator.Length
					&& managed.StartsWith(wanted + BusinessLabelSeparator, StringComparison.OrdinalIgnoreCase));
		}
		public static IEnumerable<DriverShelf> Shelves(Property property, string label, bool allowBusinessSuffix = false) {
			if (property == null || string.IsNullOrWhiteSpace(label)) yield break;
			foreach (var item in property.BuildableItems) {
				if (item == null || !MatchesLabel(item.GetManagementName(), label, allowBusinessSuffix)) continue;
				StorageEntity storage = item.TryCast<PlaceableStorageEntity>()?.StorageEntity
					?? item.TryCast<SurfaceStorageEntity>()?.StorageEntity;
				// Placeable storage is tried before surface storage. Storage with no slots is
				// skipped.
				if (storage != null && storage.ItemSlots.Count > 0)
					yield return new DriverShelf(new Stash(
						item.GUID.ToString(), property, storage), item);
			}
		}
	}
}
