// Stand-in for UnityEngine.SceneManagement.Scene: a handle, valid for objects in the loaded scene.
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public Scene(int handle) { this.handle = handle; }

        public int handle { get; }

        public bool IsValid() => handle != 0;
    }
}
