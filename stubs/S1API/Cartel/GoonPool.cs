// Stand-in for S1API's goon pool: the cartel's goons (a list a run fills), spawned at positions while free.
using System.Collections.Generic;
using System.Linq;
using Il2CppScheduleOne.Cartel;
using UnityEngine;

namespace S1API.Cartel
{
    public partial class GoonPool
    {
        public List<CartelGoon> Goons = new();

        public int AvailableGoonCount => Goons.Count(goon => goon != null && !goon.IsGoonSpawned);

        // One goon per position while free goons last, each warped there, revived and shown.
        public List<SpawnedGoon> SpawnGoonsAtPositions(Vector3[] positions)
        {
            var spawned = new List<SpawnedGoon>();
            foreach (var position in positions)
            {
                var goon = Goons.FirstOrDefault(candidate => candidate != null && !candidate.IsGoonSpawned);
                if (goon == null) break;
                goon.Health?.Revive();
                goon.Movement?.Warp(position);
                goon.IsGoonSpawned = true;
                goon.NetworkObject.IsSpawned = true;
                goon.SetVisible(true);
                spawned.Add(new SpawnedGoon { GameObject = goon.gameObject });
            }
            return spawned;
        }
    }
}
