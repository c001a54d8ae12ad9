// Stand-in for Unity's 2D physics (UnityEngine): axis-aligned boxes, gravity and forces on bodies of
// mass 1, a body stopped at the face of a solid box, trigger enter messages and a ray cast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal Vector2 force;

        public Vector2 velocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        public void AddForce(Vector2 _force) => force += _force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal virtual Vector2 extent => new Vector2();

        internal Vector2 min => (Vector2)transform.position - extent * 0.5f;

        internal Vector2 max => (Vector2)transform.position + extent * 0.5f;

        internal bool Overlaps(Collider2D _other) =>
            min.x < _other.max.x && _other.min.x < max.x && min.y < _other.max.y && _other.min.y < max.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }

        internal override Vector2 extent => size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Colliders() => Host.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider2D>()).ToList();

        /// <summary>
        /// The nearest collider on the ray; colliders that hold the origin are skipped.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 _origin, Vector2 _direction, float _distance)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = _distance;

            foreach (Collider2D collider in Colliders())
            {
                float[] o = { _origin.x, _origin.y }, d = { _direction.x, _direction.y };
                float[] lo = { collider.min.x, collider.min.y }, hi = { collider.max.x, collider.max.y };
                float enter = 0f, leave = nearest;
                bool inside = true;

                for (int a = 0; a < 2; a++)
                {
                    inside &= o[a] > lo[a] && o[a] < hi[a];

                    if (d[a] == 0f)
                    {
                        leave = o[a] < lo[a] || o[a] > hi[a] ? -1f : leave;
                        continue;
                    }

                    // t counts lengths of _direction, not world units as in Unity, which
                    // normalises the direction, so _distance matches Unity only for a unit
                    // direction.
                    float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    leave = Math.Min(leave, Math.Max(t1, t2));
                }

                if (!inside && enter <= leave)
                {
                    nearest = enter;
                    hit.collider = collider;
                }
            }

            return hit;
        }

        internal static void Clear() => _touching.Clear();

        private static float Axis(Vector2 _v, int _axis) => _axis == 0 ? _v.x : _v.y;

        private static void Message(Collider2D _to, Collider2D _other)
        {
            foreach (Component component in _to.gameObject.components.ToArray())
            {
                Host.Send(component, "OnTriggerEnter2D", _other);
            }
        }

        /// <summary>
        /// One fixed step: moves the bodies, then sends OnTriggerEnter2D for each pair with a trigger
        /// that starts to overlap.
        /// </summary>
        internal static void Step(float _dt)
        {
            List<Collider2D> colliders = Colliders();

            // Only bodies on an object with an active collider move here, while in Unity a
            // Rigidbody2D with no collider still falls.
            foreach (Rigidbody2D body in colliders.Select(c => c.GetComponent<Rigidbody2D>()).Where(b => b != null).Distinct())
            {
                Collider2D own = body.GetComponent<Collider2D>();
                Vector2 v = body.velocity + new Vector2(0f, -9.81f * body.gravityScale * _dt) + body.force * _dt;
                body.force = new Vector2();
                float[] speed = { v.x, v.y };

                for (int a = 0; a < 2; a++)
                {
                    bool forward = speed[a] > 0f;

                    if (speed[a] == 0f)
                    {
                        continue;
                    }

                    Vector3 p = body.transform.position;
                    float[] at = { p.x, p.y };
                    at[a] += speed[a] * _dt;
                    body.transform.position = new Vector3(at[0], at[1], p.z);

                    foreach (Collider2D solid in colliders.Where(c => c != own && !c.isTrigger && !own.isTrigger && own.Overlaps(c)))
                    {
                        float half = Axis(own.extent, a) / 2f;
                        at[a] = forward ? Axis(solid.min, a) - half : Axis(solid.max, a) + half;
                        body.transform.position = new Vector3(at[0], at[1], p.z);
                        speed[a] = 0f;
                    }
                }

                body.velocity = new Vector2(speed[0], speed[1]);
            }

            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];

                    // Unlike Unity, which sends trigger messages only when one of the pair has a
                    // Rigidbody2D, any trigger overlap counts here, and no OnTriggerStay2D or
                    // OnTriggerExit2D is ever sent.
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b))
                    {
                        touching.Add((a, b));

                        if (!_touching.Contains((a, b)) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                        {
                            Message(a, b);

                            if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                            {
                                Message(b, a);
                            }
                        }
                    }
                }
            }

            _touching = touching;
        }
    }
}
