// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere around center, its radius scaled by the largest scale axis.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 c = transform.TransformPoint(center);
            float scale = Math.Max((transform.TransformPoint(center + Vector3.right) - c).magnitude,
                Math.Max((transform.TransformPoint(center + Vector3.up) - c).magnitude, (transform.TransformPoint(center + Vector3.forward) - c).magnitude));
            return new Shape { collider = this, centre = c, radius = Math.Abs(radius) * scale };
        }
    }
}
