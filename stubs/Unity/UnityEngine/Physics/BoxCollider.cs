// Stand-in for UnityEngine.BoxCollider (Unity engine): a box of size around center, turned and scaled by the transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Vector3 c = transform.TransformPoint(center);
            return new Shape
            {
                collider = this,
                centre = c,
                axes = new[]
                {
                    transform.TransformPoint(center + new Vector3(size.x * 0.5f, 0f, 0f)) - c,
                    transform.TransformPoint(center + new Vector3(0f, size.y * 0.5f, 0f)) - c,
                    transform.TransformPoint(center + new Vector3(0f, 0f, size.z * 0.5f)) - c
                }
            };
        }
    }
}
