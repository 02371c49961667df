// Stand-in for UnityEngine.Pose: a position with a rotation.
namespace UnityEngine
{
    public partial struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position; this.rotation = rotation;
        }
    }
}
