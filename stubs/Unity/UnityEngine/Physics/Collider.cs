// Stand-in for UnityEngine.Collider (Unity engine): the base of the shapes that Physics tests, in world space.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        [SerializeField]
        private bool m_Enabled = true;

        // Counts re-enables, so Physics treats a collider switched off and on again as new to its contacts.
        internal int generation;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value && !m_Enabled)
                {
                    generation++;
                }
                m_Enabled = value;
            }
        }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>
        /// These bounds are always computed from the shape, even when the collider is disabled or
        /// its object is inactive; Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Shape s = GetShape();
                return new Bounds(s.centre, s.Extents() * 2f);
            }
        }

        internal bool IsActive { get { return m_Enabled && gameObject.activeInHierarchy; } }

        internal abstract Shape GetShape();

        // A world box (centre and three half-axis vectors) or a sphere (centre and radius).
        internal struct Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 centre;
            public Vector3[] axes;
            public float radius;

            public Vector3 Extents()
            {
                if (axes == null)
                {
                    return new Vector3(radius, radius, radius);
                }
                Vector3 e = Vector3.zero;
                foreach (Vector3 a in axes)
                {
                    e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                }
                return e;
            }

            public Vector3 ClosestPoint(Vector3 p)
            {
                Vector3 d = p - centre;
                if (axes == null)
                {
                    float mag = d.magnitude;
                    return mag <= radius ? p : centre + d / mag * radius;
                }
                Vector3 q = centre;
                foreach (Vector3 a in axes)
                {
                    float len2 = a.sqrMagnitude;
                    if (len2 > 0f)
                    {
                        q += a * Mathf.Clamp(Vector3.Dot(d, a) / len2, -1f, 1f);
                    }
                }
                return q;
            }

            public bool Overlaps(Shape o)
            {
                if (axes == null)
                {
                    return (o.ClosestPoint(centre) - centre).magnitude <= radius;
                }
                if (o.axes == null)
                {
                    return o.Overlaps(this);
                }
                // Separating axis test of two boxes: face normals of both and their cross products.
                Vector3 d = o.centre - centre;
                for (int i = 0; i < 15; i++)
                {
                    Vector3 l = i < 3 ? axes[i] : i < 6 ? o.axes[i - 3] : Vector3.Cross(axes[(i - 6) / 3], o.axes[(i - 6) % 3]);
                    if (l.sqrMagnitude < 1e-10f)
                    {
                        continue;
                    }
                    if (Math.Abs(Vector3.Dot(d, l)) > Projection(l) + o.Projection(l))
                    {
                        return false;
                    }
                }
                return true;
            }

            private float Projection(Vector3 l)
            {
                return Math.Abs(Vector3.Dot(axes[0], l)) + Math.Abs(Vector3.Dot(axes[1], l)) + Math.Abs(Vector3.Dot(axes[2], l));
            }

            // Distance along the ray at which a sphere of that radius (0 for a ray) first touches the shape;
            // a cast that starts inside finds nothing, as in Unity.
            public bool Cast(Ray ray, float castRadius, out float distance)
            {
                distance = 0f;
                Vector3 o = ray.origin - centre, dir = ray.direction;
                if (axes == null)
                {
                    float r = radius + castRadius, b = Vector3.Dot(o, dir), c = o.sqrMagnitude - r * r;
                    if (c < 0f || b > 0f || b * b < c)
                    {
                        return false;
                    }
                    distance = -b - (float)Math.Sqrt(b * b - c);
                    return true;
                }
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                foreach (Vector3 a in axes)
                {
                    float half = a.magnitude;
                    Vector3 n = half > 0f ? a / half : a;
                    half += castRadius;
                    float po = Vector3.Dot(o, n), pd = Vector3.Dot(dir, n);
                    if (Math.Abs(pd) < 1e-8f)
                    {
                        if (Math.Abs(po) > half)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (-half - po) / pd, t2 = (half - po) / pd;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter > exit || enter < 0f)
                {
                    return false;
                }
                // The box grown by the radius has sharp corners: step on until the sphere really touches.
                distance = enter;
                while (castRadius > 0f)
                {
                    Vector3 p = ray.GetPoint(distance);
                    float gap = (ClosestPoint(p) - p).magnitude - castRadius;
                    if (gap < 1e-4f)
                    {
                        break;
                    }
                    distance += gap;
                    if (distance > exit)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
