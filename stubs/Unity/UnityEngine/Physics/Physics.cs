// Stand-in for UnityEngine.Physics (Unity engine): queries against the active colliders, and the simulation step that moves
// Rigidbodies, keeps them out of solid colliders and sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool queriesHitTriggers = true;

        private static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        // The project settings' layer collision matrix: bit b of ignoredLayers[a] set means layers a and b never meet.
        private static readonly int[] ignoredLayers = new int[32];
        private static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Collider.Shape sphere = new Collider.Shape { centre = position, radius = radius };
            List<Collider> found = new List<Collider>();
            foreach (Collider.Shape s in Shapes(layerMask, queryTriggerInteraction, false))
            {
                if (s.Overlaps(sphere))
                {
                    found.Add(s.collider);
                }
            }
            return found.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
            {
                throw new ArgumentNullException(collider1 == null ? "collider1" : "collider2");
            }
            if (ignore)
            {
                ignored.Add(new Pair(collider1, collider2));
            }
            else
            {
                ignored.Remove(new Pair(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return ignored.Contains(new Pair(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers[layer1] |= 1 << layer2;
                ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1 << layer2);
                ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        // Moves every non-kinematic body by its velocity, held back by the solids in its way (Move), then compares the
        // overlapping and touching pairs with the last step's: OnTriggerEnter/Stay/Exit when a trigger and a Rigidbody are
        // involved, OnCollisionEnter/Exit between solid colliders when one side is a non-kinematic body. A collider that
        // is switched off or destroyed leaves its pairs without an Exit message, as in Unity.
        public static void Simulate(float step)
        {
            List<Collider.Shape> shapes = Shapes(~0, QueryTriggerInteraction.Collide, true);
            Dictionary<Pair, Contact> now = new Dictionary<Pair, Contact>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                Move(body, body.Integrate(step), shapes, now);
            }
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Collider.Shape a = shapes[i], b = shapes[j];
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (ReferenceEquals(a.body, b.body) || !trigger && !Dynamic(a.body) && !Dynamic(b.body)
                        || (ignoredLayers[a.collider.gameObject.layer] & (1 << b.collider.gameObject.layer)) != 0)
                    {
                        continue;
                    }
                    Pair pair = new Pair(a.collider, b.collider);
                    if (!ignored.Contains(pair) && a.Overlaps(b))
                    {
                        now[pair] = new Contact { trigger = trigger, generation = a.collider.generation + b.collider.generation };
                    }
                }
            }
            Dictionary<Pair, Contact> last = contacts;
            contacts = now;
            foreach (KeyValuePair<Pair, Contact> c in now)
            {
                Contact before;
                bool stays = last.TryGetValue(c.Key, out before) && before.generation == c.Value.generation && before.trigger == c.Value.trigger;
                if (c.Value.trigger || !stays)
                {
                    Send(c.Key, c.Value.trigger ? (stays ? "OnTriggerStay" : "OnTriggerEnter") : "OnCollisionEnter", c.Value.trigger);
                }
            }
            foreach (KeyValuePair<Pair, Contact> c in last)
            {
                if (!now.ContainsKey(c.Key) && Alive(c.Key.a) && Alive(c.Key.b) && !ignored.Contains(c.Key))
                {
                    Send(c.Key, c.Value.trigger ? "OnTriggerExit" : "OnCollisionExit", c.Value.trigger);
                }
            }
        }

        // Moves a body axis by axis. A part of the move that would take one of its colliders into a solid that blocks it,
        // and that it was not in already, is held back and the body's velocity along that axis stops: the two touch, a
        // contact. So a body put inside something is not stuck there. The moved body's shapes are updated in the list.
        private static void Move(Rigidbody body, Vector3 move, List<Collider.Shape> shapes, Dictionary<Pair, Contact> touching)
        {
            if (move.sqrMagnitude == 0f)
            {
                return;
            }
            List<int> own = new List<int>();
            HashSet<Pair> inside = new HashSet<Pair>();
            for (int i = 0; i < shapes.Count; i++)
            {
                if (!ReferenceEquals(shapes[i].body, body))
                {
                    continue;
                }
                own.Add(i);
                foreach (Collider.Shape o in shapes)
                {
                    if (Blocks(shapes[i], o) && shapes[i].Overlaps(o))
                    {
                        inside.Add(new Pair(shapes[i].collider, o.collider));
                    }
                }
            }
            Vector3 velocity = body.velocity;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 part = Axis(move, axis);
                if (part.sqrMagnitude == 0f)
                {
                    continue;
                }
                body.transform.position += part;
                bool held = false;
                foreach (int i in own)
                {
                    Collider.Shape s = shapes[i].collider.GetShape();
                    s.body = body;
                    foreach (Collider.Shape o in shapes)
                    {
                        Pair pair = new Pair(s.collider, o.collider);
                        if (Blocks(s, o) && !inside.Contains(pair) && s.Overlaps(o))
                        {
                            touching[pair] = new Contact { generation = s.collider.generation + o.collider.generation };
                            held = true;
                        }
                    }
                }
                if (held)
                {
                    body.transform.position -= part;
                    velocity -= Axis(velocity, axis);
                }
            }
            body.velocity = velocity;
            foreach (int i in own)
            {
                Collider.Shape s = shapes[i].collider.GetShape();
                s.body = body;
                shapes[i] = s;
            }
        }

        // Whether a moving body's collider is kept out of another: both solid, not of one body, on layers that meet, not
        // an ignored pair, and the other not beneath it (one whose top is below the collider's centre is ground to walk on).
        private static bool Blocks(Collider.Shape s, Collider.Shape o)
        {
            return !s.collider.isTrigger && !o.collider.isTrigger && !ReferenceEquals(s.body, o.body)
                && (ignoredLayers[s.collider.gameObject.layer] & (1 << o.collider.gameObject.layer)) == 0
                && o.centre.y + o.Extents().y > s.centre.y && !ignored.Contains(new Pair(s.collider, o.collider));
        }

        // The part of v along axis 0 (x), 1 (y) or 2 (z).
        private static Vector3 Axis(Vector3 v, int axis)
        {
            return new Vector3(axis == 0 ? v.x : 0f, axis == 1 ? v.y : 0f, axis == 2 ? v.z : 0f);
        }

        private static bool Alive(Collider c)
        {
            return c != null && c.IsActive;
        }

        private static bool Dynamic(Rigidbody body)
        {
            return (object)body != null && !body.isKinematic;
        }

        private static void Send(Pair pair, string message, bool trigger)
        {
            Deliver(pair.a, pair.b, message, trigger);
            Deliver(pair.b, pair.a, message, trigger);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        private static void Deliver(Collider self, Collider other, string message, bool trigger)
        {
            if (self == null || other == null || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            object arg = trigger ? (object)other : new Collision(other);
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider.Shape s in Shapes(layerMask, query, false))
            {
                float distance;
                if (s.Cast(ray, radius, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    Vector3 at = ray.GetPoint(distance);
                    hitInfo = new RaycastHit { collider = s.collider, distance = distance, point = radius > 0f ? s.ClosestPoint(at) : at };
                    found = true;
                }
            }
            return found;
        }

        // The world shapes of the enabled colliders on active objects in the mask (with their bodies for the simulation).
        private static List<Collider.Shape> Shapes(int layerMask, QueryTriggerInteraction query, bool bodies)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            List<Collider.Shape> shapes = new List<Collider.Shape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsActive && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
                {
                    Collider.Shape s = c.GetShape();
                    s.body = bodies ? c.attachedRigidbody : null;
                    shapes.Add(s);
                }
            }
            return shapes;
        }

        private struct Contact
        {
            public bool trigger;
            public int generation;
        }

        // Two colliders in either order.
        private struct Pair : IEquatable<Pair>
        {
            public readonly Collider a;
            public readonly Collider b;

            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }

            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }
    }
}
