// Stand-in for the game's IdleBehaviour: an idle NPC wanders to its idle point.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Il2CppScheduleOne.NPCs.Behaviour
{
    public partial class IdleBehaviour
    {
        public Transform IdlePoint;

        protected internal override void Awake() => Active = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnActiveTick()
        {
            var npc = Npc;
            if (npc == null || IdlePoint == null || npc.transform.position == IdlePoint.position) return;
            npc.Movement?.SetDestination(IdlePoint.position);
        }
    }
}
