// Stand-in for UnityEngine.Rigidbody (Unity engine): a body whose velocity Physics.Simulate moves, held back by solid colliders;
// no gravity.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;

        private Vector3 m_Velocity;
        private Vector3 pendingVelocityChange;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Forces gather until the next simulation step, as in Unity.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float step = Time.fixedDeltaTime;
            pendingVelocityChange += mode == ForceMode.VelocityChange ? force
                : mode == ForceMode.Acceleration ? force * step
                : mode == ForceMode.Impulse ? force / mass
                : force * step / mass;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        // The move this step wants; kinematic bodies are moved only by the code that owns them.
        internal Vector3 Integrate(float step)
        {
            Vector3 move = Vector3.zero;
            if (!isKinematic)
            {
                m_Velocity += pendingVelocityChange;
                move = m_Velocity * step;
            }
            pendingVelocityChange = Vector3.zero;
            return move;
        }
    }
}
