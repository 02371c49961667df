// Stand-in for a player: a combat target; every player joins PlayerList when it is added, and the
// first one becomes Local unless a run sets Local itself.
using Il2CppSystem.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.PlayerScripts
{
    public partial class Player
    {
        public static Player Local;

        public static List<Player> PlayerList = new();

        // False while the player cannot be attacked (e.g. knocked out).
        public bool Targetable = true;

        public bool IsCurrentlyTargetable => Targetable && gameObject.activeInHierarchy;

        public Vector3 CenterPoint => transform.position + Vector3.up;

        public bool IsPlayer => true;

        protected internal override void Awake()
        {
            base.Awake();
            PlayerList.Add(this);
            if (Local == null) Local = this;
        }
    }
}
