// Stand-in for the UnityEngine.SceneManagement types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager { }
    public partial struct Scene { }
}
