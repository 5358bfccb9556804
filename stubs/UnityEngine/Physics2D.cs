// Stand-in for UnityEngine's Physics2D and SimulationMode2D (Unity engine), written for this project. Not the real engine: circles and axis-aligned boxes, no gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SimulationMode2D
    {
        FixedUpdate,
        Update,
        Script
    }

    public static class Physics2D
    {
        // Contacts within this gap still count as touching for solid colliders.
        private const float ContactSlop = 0.01f;

        private struct Contact
        {
            internal Collider2D A;
            internal Collider2D B;
            internal bool Trigger;
        }

        private static Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();

        public static bool autoSyncTransforms { get; set; }

        public static SimulationMode2D simulationMode { get; set; } = SimulationMode2D.FixedUpdate;

        // Clears the registries and contacts (Engine.Reset).
        internal static void Reset()
        {
            Collider2D.All.Clear();
            Rigidbody2D.All.Clear();
            _contacts.Clear();
            autoSyncTransforms = false;
            simulationMode = SimulationMode2D.FixedUpdate;
        }

        private static bool Live(Component c)
        {
            return c != null && !c.gameObject.isTemplate && c.gameObject.activeInHierarchy;
        }

        private static List<Collider2D> LiveColliders(int layerMask)
        {
            Collider2D.All.RemoveAll(c => c == null);
            var result = new List<Collider2D>();
            foreach (Collider2D c in Collider2D.All)
            {
                if (c.enabled && Live(c) && (layerMask == -1 || (layerMask & (1 << c.gameObject.layer)) != 0))
                {
                    result.Add(c);
                }
            }
            return result;
        }

        // Moves the bodies, then finds touching pairs, separates solid ones and sends the messages.
        internal static void Simulate(float dt)
        {
            // Internal and returns nothing in this stub, while Unity's Physics2D.Simulate is
            // public and returns whether a step ran.
            Rigidbody2D.All.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in Rigidbody2D.All.ToArray())
            {
                if (Live(body))
                {
                    body.Integrate(dt);
                }
            }

            List<Collider2D> colliders = LiveColliders(-1);
            var bodies = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders)
            {
                bodies[c] = c.attachedRigidbody;
            }

            var now = new Dictionary<long, Contact>();
            var messages = new List<Action>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D ra = bodies[a];
                    Rigidbody2D rb = bodies[b];
                    if ((ra == null && rb == null) || ra == rb)
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!Touch(a, b, out Vector2 normal, out float depth) || depth <= (trigger ? 0f : -ContactSlop))
                    {
                        continue;
                    }
                    long key = a.Id < b.Id ? ((long)a.Id << 32) | (uint)b.Id : ((long)b.Id << 32) | (uint)a.Id;
                    bool wasTouching = _contacts.TryGetValue(key, out Contact old);
                    _contacts.Remove(key);
                    now[key] = new Contact { A = a, B = b, Trigger = trigger };
                    if (trigger)
                    {
                        string method = wasTouching ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        messages.Add(() => Send(a, ra, method, b));
                        messages.Add(() => Send(b, rb, method, a));
                    }
                    else
                    {
                        if (depth > 0f)
                        {
                            Separate(ra, rb, normal, depth);
                        }
                        // Solid contacts get only OnCollisionEnter2D in this stub; Unity also
                        // sends OnCollisionStay2D while they touch and OnCollisionExit2D when they
                        // part.
                        if (!wasTouching)
                        {
                            messages.Add(() => Send(a, ra, "OnCollisionEnter2D", new Collision2D(b, rb)));
                            messages.Add(() => Send(b, rb, "OnCollisionEnter2D", new Collision2D(a, ra)));
                        }
                    }
                }
            }

            foreach (Contact gone in _contacts.Values)
            {
                if (gone.Trigger)
                {
                    Contact c = gone;
                    messages.Add(() => Send(c.A, BodyOf(c.A), "OnTriggerExit2D", c.B));
                    messages.Add(() => Send(c.B, BodyOf(c.B), "OnTriggerExit2D", c.A));
                }
            }
            _contacts = now;

            foreach (Action send in messages)
            {
                send();
            }
        }

        private static Rigidbody2D BodyOf(Collider2D c)
        {
            return c == null ? null : c.attachedRigidbody;
        }

        // To the collider's object and, if different, to its body's object (only live ones).
        private static void Send(Collider2D self, Rigidbody2D body, string method, object arg)
        {
            if (Live(self))
            {
                Engine.SendMessage(self.gameObject, method, arg);
            }
            if (Live(body) && (self == null || body.gameObject != self.gameObject))
            {
                Engine.SendMessage(body.gameObject, method, arg);
            }
        }

        // Pushes the dynamic bodies apart along the normal (from a to b), shared by mass.
        private static void Separate(Rigidbody2D ra, Rigidbody2D rb, Vector2 normal, float depth)
        {
            float wa = ra != null ? ra.InverseMass : 0f;
            float wb = rb != null ? rb.InverseMass : 0f;
            if (wa + wb == 0f)
            {
                wa = ra != null && !ra.isKinematic ? 1f : 0f;
                wb = rb != null && !rb.isKinematic ? 1f : 0f;
            }
            float total = wa + wb;
            if (total == 0f)
            {
                return;
            }
            if (ra != null && wa > 0f)
            {
                ra.Shift(normal * (-depth * wa / total));
                // Only the approaching part of the velocity is removed, so solid contacts never
                // bounce and feel no friction, while Unity's solver also applies friction and
                // bounciness.
                ra.Velocity = RemoveApproach(ra.Velocity, normal);
            }
            if (rb != null && wb > 0f)
            {
                rb.Shift(normal * (depth * wb / total));
                rb.Velocity = RemoveApproach(rb.Velocity, new Vector2(-normal.x, -normal.y));
            }
        }

        // Drops the part of v that moves along 'towards'.
        private static Vector2 RemoveApproach(Vector2 v, Vector2 towards)
        {
            float d = v.x * towards.x + v.y * towards.y;
            return d > 0f ? new Vector2(v.x - towards.x * d, v.y - towards.y * d) : v;
        }

        // Overlap of two colliders: depth > 0 when they overlap, normal points from a to b.
        private static bool Touch(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                return CircleCircle(ca.WorldCenter, ca.WorldRadius, cb.WorldCenter, cb.WorldRadius, out normal, out depth);
            }
            if (a is CircleCollider2D c1 && b is BoxCollider2D b1)
            {
                return CircleBox(c1.WorldCenter, c1.WorldRadius, b1.WorldCenter, b1.WorldHalfSize, out normal, out depth);
            }
            if (a is BoxCollider2D b2 && b is CircleCollider2D c2)
            {
                bool hit = CircleBox(c2.WorldCenter, c2.WorldRadius, b2.WorldCenter, b2.WorldHalfSize, out normal, out depth);
                normal = new Vector2(-normal.x, -normal.y);
                return hit;
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                return BoxBox(ba.WorldCenter, ba.WorldHalfSize, bb.WorldCenter, bb.WorldHalfSize, out normal, out depth);
            }
            normal = Vector2.zero;
            depth = 0f;
            return false;
        }

        private static bool CircleCircle(Vector2 pa, float ra, Vector2 pb, float rb, out Vector2 normal, out float depth)
        {
            float dx = pb.x - pa.x;
            float dy = pb.y - pa.y;
            float d = (float)Math.Sqrt(dx * dx + dy * dy);
            normal = d > 1e-6f ? new Vector2(dx / d, dy / d) : Vector2.right;
            depth = ra + rb - d;
            return true;
        }

        // Normal points from the circle to the box.
        private static bool CircleBox(Vector2 pc, float r, Vector2 pb, Vector2 half, out Vector2 normal, out float depth)
        {
            float lx = pc.x - pb.x;
            float ly = pc.y - pb.y;
            if (Math.Abs(lx) <= half.x && Math.Abs(ly) <= half.y)
            {
                float gapX = half.x - Math.Abs(lx);
                float gapY = half.y - Math.Abs(ly);
                if (gapX < gapY)
                {
                    normal = new Vector2(lx >= 0f ? -1f : 1f, 0f);
                    depth = r + gapX;
                }
                else
                {
                    normal = new Vector2(0f, ly >= 0f ? -1f : 1f);
                    depth = r + gapY;
                }
                return true;
            }
            float cx = Math.Clamp(lx, -half.x, half.x);
            float cy = Math.Clamp(ly, -half.y, half.y);
            float dx = cx - lx;
            float dy = cy - ly;
            float d = (float)Math.Sqrt(dx * dx + dy * dy);
            normal = d > 1e-6f ? new Vector2(dx / d, dy / d) : Vector2.right;
            depth = r - d;
            return true;
        }

        private static bool BoxBox(Vector2 pa, Vector2 ha, Vector2 pb, Vector2 hb, out Vector2 normal, out float depth)
        {
            float dx = pb.x - pa.x;
            float dy = pb.y - pa.y;
            float ox = ha.x + hb.x - Math.Abs(dx);
            float oy = ha.y + hb.y - Math.Abs(dy);
            normal = ox < oy ? new Vector2(dx >= 0f ? 1f : -1f, 0f) : new Vector2(0f, dy >= 0f ? 1f : -1f);
            depth = Math.Min(ox, oy);
            return true;
        }

        // Whether c overlaps a query circle (radius > 0) or an axis-aligned query box (half size).
        private static bool Overlaps(Collider2D c, Vector2 center, float radius, Vector2 half)
        {
            Vector2 normal;
            float depth;
            if (c is CircleCollider2D cc)
            {
                if (radius > 0f)
                {
                    CircleCircle(center, radius, cc.WorldCenter, cc.WorldRadius, out normal, out depth);
                }
                else
                {
                    CircleBox(cc.WorldCenter, cc.WorldRadius, center, half, out normal, out depth);
                }
            }
            else if (c is BoxCollider2D bc)
            {
                if (radius > 0f)
                {
                    CircleBox(center, radius, bc.WorldCenter, bc.WorldHalfSize, out normal, out depth);
                }
                else
                {
                    BoxBox(center, half, bc.WorldCenter, bc.WorldHalfSize, out normal, out depth);
                }
            }
            else
            {
                return false;
            }
            return depth > 0f;
        }

        // The box is axis-aligned: angle is not applied.
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 half = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f);
            return LiveColliders(layerMask).FindAll(c => Overlaps(c, point, 0f, half)).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return LiveColliders(layerMask).FindAll(c => Overlaps(c, point, radius, Vector2.zero)).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return LiveColliders(layerMask).Find(c => Overlaps(c, point, radius, Vector2.zero));
        }

        // Nearest collider hit within distance; a ray starting inside one hits it at once with the normal against the ray.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default(RaycastHit2D);
            float bestT = float.MaxValue;
            foreach (Collider2D c in LiveColliders(layerMask))
            {
                float t;
                Vector2 normal;
                bool hit;
                if (c is CircleCollider2D cc)
                {
                    hit = RayCircle(origin, dir, cc.WorldCenter, cc.WorldRadius, out t, out normal);
                }
                else if (c is BoxCollider2D bc)
                {
                    hit = RayBox(origin, dir, bc.WorldCenter, bc.WorldHalfSize, out t, out normal);
                }
                else
                {
                    continue;
                }
                if (hit && t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D(c, normal, t);
                }
            }
            return best;
        }

        private static bool RayCircle(Vector2 o, Vector2 d, Vector2 center, float r, out float t, out Vector2 normal)
        {
            float mx = o.x - center.x;
            float my = o.y - center.y;
            float c = mx * mx + my * my - r * r;
            if (c <= 0f)
            {
                t = 0f;
                normal = new Vector2(-d.x, -d.y);
                return true;
            }
            float b = mx * d.x + my * d.y;
            float disc = b * b - c;
            t = 0f;
            normal = Vector2.zero;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            normal = new Vector2(mx + d.x * t, my + d.y * t).normalized;
            return true;
        }

        private static bool RayBox(Vector2 o, Vector2 d, Vector2 center, Vector2 half, out float t, out Vector2 normal)
        {
            float lx = o.x - center.x;
            float ly = o.y - center.y;
            t = 0f;
            normal = Vector2.zero;
            if (Math.Abs(lx) <= half.x && Math.Abs(ly) <= half.y)
            {
                normal = new Vector2(-d.x, -d.y);
                return true;
            }
            float tMin = 0f;
            float tMax = float.MaxValue;
            Vector2 n = Vector2.zero;
            if (!Slab(lx, d.x, half.x, ref tMin, ref tMax, ref n, true) || !Slab(ly, d.y, half.y, ref tMin, ref tMax, ref n, false))
            {
                return false;
            }
            t = tMin;
            normal = n;
            return true;
        }

        private static bool Slab(float o, float d, float half, ref float tMin, ref float tMax, ref Vector2 n, bool xAxis)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return Math.Abs(o) <= half;
            }
            float t1 = (-half - o) / d;
            float t2 = (half - o) / d;
            float sign = -1f;
            if (t1 > t2)
            {
                float s = t1;
                t1 = t2;
                t2 = s;
                sign = 1f;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                n = xAxis ? new Vector2(sign, 0f) : new Vector2(0f, sign);
            }
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
