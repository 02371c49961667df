// Stand-in for S1API's NPC wrapper: NPCs that a run registers by id, each with its text messaging.
using System.Collections.Generic;

namespace S1API.Entities
{
    public partial class NPC
    {
        // NPCs by id, as Get finds them. A run fills this.
        public static readonly Dictionary<string, NPC> Registered = new();

        public NPC(string id)
        {
            ID = id;
            Messaging = new NPCMessaging(this);
        }

        public string ID { get; }

        public NPCMessaging Messaging { get; }

        public static NPC Get(string id) => id != null && Registered.TryGetValue(id, out var npc) ? npc : null;
    }
}
