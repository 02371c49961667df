// Stand-in for S1API's handle on a spawned goon: its game object.
namespace S1API.Cartel
{
    public partial class SpawnedGoon
    {
        public UnityEngine.GameObject GameObject;
    }
}
