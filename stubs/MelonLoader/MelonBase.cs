// Stand-in for MelonLoader's MelonBase: a loaded mod's logger (named after the mod's MelonInfo) and the callbacks the host calls as the game runs.
using System.Reflection;

namespace MelonLoader
{
    public partial class MelonBase
    {
        private MelonLogger.Instance _logger;

        public MelonLogger.Instance LoggerInstance => _logger ??= new MelonLogger.Instance(
            GetType().Assembly.GetCustomAttribute<MelonInfoAttribute>()?.Name ?? GetType().Name);

        public virtual void OnInitializeMelon() { }

        public virtual void OnUpdate() { }

        public virtual void OnSceneWasUnloaded(int buildIndex, string sceneName) { }

        public virtual void OnDeinitializeMelon() { }
    }
}
