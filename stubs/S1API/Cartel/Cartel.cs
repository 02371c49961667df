// Stand-in for S1API's Cartel: the cartel a run sets up, with its pool of goons.
namespace S1API.Cartel
{
    public partial class Cartel
    {
        public static Cartel Instance { get; set; }

        public GoonPool GoonPool = new();
    }
}
