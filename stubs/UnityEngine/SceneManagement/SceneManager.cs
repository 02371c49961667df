// Stand-in for UnityEngine.SceneManagement.SceneManager: the active scene, whose handle a run sets (a new handle stands for a newly loaded scene).
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static int ActiveSceneHandle = 1;

        public static Scene GetActiveScene() => new(ActiveSceneHandle);
    }
}
