// Stand-in for S1API's EquippablePath: named equippables whose text is the asset path that Resources.Load takes.
namespace S1API.Entities.Equippables
{
    public partial class EquippablePath
    {
        public static readonly EquippablePath PumpShotgun = new("Avatar/Equippables/PumpShotgun");
        public static readonly EquippablePath M1911 = new("Avatar/Equippables/M1911");
        public static readonly EquippablePath Revolver = new("Avatar/Equippables/Revolver");

        private EquippablePath(string path) { Path = path; }

        public string Path { get; }

        public override string ToString() => Path;
    }
}
