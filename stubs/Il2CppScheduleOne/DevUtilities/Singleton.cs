// Stand-in for the game's singletons: the component registers itself when it is added to its game
// object, and InstanceExists follows Unity's null rule.
namespace Il2CppScheduleOne.DevUtilities
{
    public partial class Singleton<T>
    {
        private static T _instance;

        public static T Instance => _instance;

        public static bool InstanceExists => _instance != null;

        protected internal override void Awake() => _instance = (T)this;
    }

    public partial class NetworkSingleton<T>
    {
        private static T _instance;

        public static T Instance => _instance;

        public static bool InstanceExists => _instance != null;

        protected internal override void Awake() => _instance = (T)this;
    }
}
