// Stand-in for S1API's NPC messaging: the texts an NPC sends to the player, kept in order.
using System.Collections.Generic;

namespace S1API.Entities
{
    public partial class NPCMessaging
    {
        // The texts sent so far, oldest first.
        public readonly List<string> Texts = new();

        internal NPCMessaging(NPC npc) { Npc = npc; }

        public NPC Npc { get; }

        public void SendTextMessage(string text, string[] responses = null, float responseDelay = 1f, bool network = true) =>
            Texts.Add(text);
    }
}
