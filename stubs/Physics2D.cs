// Stand-in for the Unity engine's 2D physics (UnityEngine.Rigidbody2D, BoxCollider2D, Physics2D): not the real engine.
// Boxes only, with no rotation or friction: bodies fall, stand on boxes, meet triggers and answer rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;

        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }
        public float linearVelocityY { get => linearVelocity.y; set => linearVelocity.y = value; }

        // The mass is 1, so an impulse adds itself to the velocity.
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += force;
    }

    public abstract class Collider2D : Component
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        // Scaled by the object's scale without its sign, so a flipped sprite keeps its box.
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y)));
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        private static readonly Vector2 gravity = new Vector2(0, -9.81f);

        // Pairs of colliders that overlapped at the last step; the first of each is on a body.
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Colliders => Engine.Live.SelectMany(o => o.components.OfType<Collider2D>()).ToList();

        /// <summary>
        /// The nearest box on a layer in the mask that the ray meets within distance; from inside a box, at 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = default;
            Vector2 d = direction.normalized;
            foreach (Collider2D collider in Colliders.Where(c => InMask(c, layerMask)))
            {
                Bounds box = collider.bounds;
                float near = 0, far = distance;
                Clip(origin.x, d.x, box.min.x, box.max.x, ref near, ref far);
                Clip(origin.y, d.y, box.min.y, box.max.y, ref near, ref far);
                if (near <= far && (nearest.collider == null || near < nearest.distance))
                {
                    nearest = new RaycastHit2D { collider = collider, distance = near };
                }
            }
            return nearest;
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var box = new Bounds(point, size);
            return Colliders.FirstOrDefault(c => InMask(c, layerMask) && Overlap(box, c.bounds) is (> 0, > 0));
        }

        /// <summary>
        /// Moves each body under gravity, pushes its solid box out of the solid boxes of objects without a body, then
        /// sends the collision and trigger messages of the contacts that began or ended.
        /// </summary>
        internal static void Step()
        {
            List<Collider2D> colliders = Colliders;
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D body in colliders.Select(c => c.GetComponent<Rigidbody2D>()).Where(b => b != null).Distinct().ToList())
            {
                body.linearVelocity += gravity * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);
                foreach (Collider2D mine in body.gameObject.components.OfType<Collider2D>())
                {
                    foreach (Collider2D other in colliders.Where(c => c.gameObject != body.gameObject))
                    {
                        bool solid = !mine.isTrigger && !other.isTrigger;
                        (float x, float y) overlap = Overlap(mine.bounds, other.bounds);
                        if (overlap.x <= 0 || overlap.y <= 0 || (solid && other.GetComponent<Rigidbody2D>() != null) || now.Contains((other, mine)))
                        {
                            continue;
                        }
                        now.Add((mine, other));
                        if (solid)
                        {
                            PushOut(body, mine.bounds.center - other.bounds.center, overlap);
                        }
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now.Except(touching).ToList())
            {
                bool solid = !a.isTrigger && !b.isTrigger;
                a.gameObject.SendMessage(solid ? "OnCollisionEnter2D" : "OnTriggerEnter2D", solid ? new Collision2D { gameObject = b.gameObject } : b);
                b.gameObject.SendMessage(solid ? "OnCollisionEnter2D" : "OnTriggerEnter2D", solid ? new Collision2D { gameObject = a.gameObject } : a);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Except(now).Where(p => p.Item1 != null && p.Item2 != null && (p.Item1.isTrigger || p.Item2.isTrigger)).ToList())
            {
                a.gameObject.SendMessage("OnTriggerExit2D", b);
                b.gameObject.SendMessage("OnTriggerExit2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        // Along the axis of least overlap, and the velocity into the box is lost.
        private static void PushOut(Rigidbody2D body, Vector2 away, (float x, float y) overlap)
        {
            if (overlap.x < overlap.y)
            {
                float side = Mathf.Sign(away.x);
                body.transform.position += new Vector3(side * overlap.x, 0);
                body.linearVelocityX = body.linearVelocityX * side < 0 ? 0 : body.linearVelocityX;
            }
            else
            {
                float side = Mathf.Sign(away.y);
                body.transform.position += new Vector3(0, side * overlap.y);
                body.linearVelocityY = body.linearVelocityY * side < 0 ? 0 : body.linearVelocityY;
            }
        }

        private static (float, float) Overlap(Bounds a, Bounds b) =>
            (Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y));

        private static bool InMask(Collider2D collider, int layerMask) => (layerMask & (1 << collider.gameObject.layer)) != 0;

        // Narrows [near, far] to where the ray is between lo and hi on one axis.
        private static void Clip(float origin, float direction, float lo, float hi, ref float near, ref float far)
        {
            if (direction == 0)
            {
                far = origin < lo || origin > hi ? -1 : far;
                return;
            }
            float t1 = (lo - origin) / direction, t2 = (hi - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
        }
    }
}
