// Stand-in for the Unity engine: 2D physics with circle colliders, velocities, contacts and casts. No gravity and no
// collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Step never reads gravityScale, so unlike Unity no body falls under gravity.
        /// </summary>
        public float gravityScale = 1;
        public float mass = 1;
        public float drag;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => velocity += force / mass * (mode == ForceMode2D.Force ? Engine.step : 1);

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.rotation * relativeForce, mode);
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        internal Vector2 center => (Vector2)transform.position + offset;

        /// <summary>
        /// Only circles have a size; any other collider counts as a point of radius 0.
        /// </summary>
        internal float size => this is CircleCollider2D circle ? circle.radius : 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) => Cast(origin, 0, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) => Cast(origin, 0, direction, distance, layerMask).ToArray();

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) => Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => Colliders(layerMask).Where(c => (c.center - point).magnitude <= c.size + radius).ToArray();

        static IEnumerable<Collider2D> Colliders(int layerMask) => Engine.Active().Where(o => (layerMask & 1 << o.layer) != 0).SelectMany(o => o.GetComponents<Collider2D>()).Where(c => c.enabled);

        // --- nearest first; a cast that starts inside a collider hits it at distance 0 ---
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                // in doubles: the ground may be a very large circle
                double cx = c.center.x - origin.x, cy = c.center.y - origin.y, r = c.size + radius;
                double along = cx * dir.x + cy * dir.y, across = cx * cx + cy * cy - along * along;
                float t = 0;
                if (cx * cx + cy * cy > r * r)
                {
                    if (along < 0 || across > r * r) continue;
                    t = (float)(along - System.Math.Sqrt(r * r - across));
                }
                if (t > distance) continue;
                Vector2 normal = t == 0 ? -dir : (origin + dir * t - c.center).normalized;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t - normal * radius, normal = normal, distance = t });
            }
            return hits.OrderBy(h => h.distance);
        }

        // --- a physics step: velocities move bodies, contacts that begin or end are told ---
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.Active().SelectMany(o => o.GetComponents<Rigidbody2D>()))
            {
                body.velocity = body.velocity / (1 + Time.deltaTime * body.drag);
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            List<Collider2D> all = Colliders(-1).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Any two overlapping colliders are reported, even when neither has a
                    // Rigidbody2D; Unity reports contacts only when at least one does.
                    if ((a.center - b.center).magnitude >= a.size + b.size) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Tell(a, "OnTriggerEnter2D", b);
                        Tell(b, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b, relativeVelocity = Velocity(a) - Velocity(b) });
                        Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = Velocity(b) - Velocity(a) });
                    }
                }
            }
            // Only trigger pairs get an exit message; Unity also sends OnCollisionExit2D and the
            // Stay messages, which are never sent here.
            foreach ((Collider2D a, Collider2D b) in contacts.Where(pair => !now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger)))
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            contacts = now;
        }

        static Vector2 Velocity(Collider2D c) => c.attachedRigidbody == null ? new Vector2() : c.attachedRigidbody.velocity;

        static void Tell(Collider2D c, string message, object other)
        {
            foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>()) Engine.Send(b, message, other);
        }
    }
}
