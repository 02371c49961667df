// Stand-in for UnityEngine.Rigidbody: the body's linear and angular velocity.
namespace UnityEngine
{
    public partial class Rigidbody
    {
        public Vector3 velocity;

        public Vector3 angularVelocity;
    }
}
