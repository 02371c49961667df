// Stand-in for the S1API.Entities types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace S1API.Entities
{
    public partial class NPC { }
    public partial class NPCMessaging { }
}
