/*
 * Picks where a driver should go at a storage shelf: the access point nearest the given position.
 * If the item has no access points, or all of them are null, it uses the storage's own position.
 */
namespace CartelLogistics;

using Il2CppScheduleOne.EntityFramework;
using Il2CppScheduleOne.ObjectScripts;
using UnityEngine;

/// <summary>Pairs a native shelf with the access point closest to an arriving vehicle.</summary>
internal sealed record DriverShelf(Stash Stash, BuildableItem Item)
{
    public Vector3 Approach(Vector3 from)
    {
        var accessPoints = Item.TryCast<PlaceableStorageEntity>()?.AccessPoints;
        Vector3 target = Stash.Storage.transform.position;
        if (accessPoints == null)
        {
            return target;
        }

        float closest = float.PositiveInfinity;
        foreach (Transform accessPoint in accessPoints)
        {
            if (accessPoint == null)
            {
                continue;
            }

            // Squared distance keeps the same ordering without a square root, and on a tie the
            // earlier access point wins.
            float distance = (accessPoint.position - from).sqrMagnitude;
            if (distance < closest)
            {
                closest = distance;
                target = accessPoint.position;
            }
        }
        return target;
    }
}
