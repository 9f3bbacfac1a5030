// Stand-in for UnityEngine.Collision (Unity engine): the other side of a contact, passed to OnCollisionEnter/Exit.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
            Rigidbody body = other.attachedRigidbody;
            transform = body != null ? body.transform : other.transform;
        }

        public Collider collider { get; private set; }
        public Transform transform { get; private set; }
    }
}
