// Stand-in for Unity's physics (UnityEngine): axis-aligned collider bounds, Physics.Raycast, and
// CharacterController.Move stopping on solid colliders (isGrounded when it ends on one) and entering triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        internal float Min(int axis) => center[axis] - extents[axis];
        internal float Max(int axis) => center[axis] + extents[axis];
        internal bool Holds(Vector3 p)
        {
            for (int a = 0; a < 3; a++) if (p[a] < Min(a) || p[a] > Max(a)) return false;
            return true;
        }
        internal bool Overlaps(Bounds b, int skipAxis = -1)
        {
            for (int a = 0; a < 3; a++) if (a != skipAxis && (Min(a) >= b.Max(a) || Max(a) <= b.Min(a))) return false;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, new Vector3(0, 0, 0));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        /// <summary>
        /// Rotation and scale are ignored here; Unity's bounds enclose the rotated, scaled box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f;
        /// <summary>
        /// A box stands in for Unity's capsule, and nothing here climbs steps or slopes the way
        /// Unity's stepOffset and slopeLimit allow.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, new Vector3(radius * 2, height, radius * 2));

        /// <summary>Whether the body stood on a solid collider when the last Move ended.</summary>
        public bool isGrounded { get; private set; }

        /// <summary>Moves one axis at a time, stopping at the face of any solid collider in the way.</summary>
        public void Move(Vector3 motion)
        {
            var solid = Physics.Colliders().Where(c => !c.isTrigger && c != this).ToList();
            var triggersBefore = Physics.Colliders().Where(c => c.isTrigger && c.bounds.Overlaps(bounds)).ToList();
            for (int axis = 0; axis < 3; axis++)
            {
                float delta = motion[axis];
                foreach (var other in solid)
                {
                    Bounds mine = bounds, theirs = other.bounds;
                    if (!mine.Overlaps(theirs, axis)) continue;
                    if (delta > 0 && mine.Max(axis) <= theirs.Min(axis) + 1e-4f) delta = Math.Min(delta, theirs.Min(axis) - mine.Max(axis));
                    if (delta < 0 && mine.Min(axis) >= theirs.Max(axis) - 1e-4f) delta = Math.Max(delta, theirs.Max(axis) - mine.Min(axis));
                }
                var p = transform.position;
                p[axis] += delta;
                transform.position = p;
            }
            isGrounded = solid.Any(o => bounds.Overlaps(o.bounds, 1) && Math.Abs(bounds.Min(1) - o.bounds.Max(1)) < 1e-3f);
            // Only the mover's scripts get OnTriggerEnter, and no OnTriggerExit is sent; Unity
            // also calls OnTriggerEnter on the trigger's object.
            foreach (var trigger in Physics.Colliders().Where(c => c.isTrigger && c.bounds.Overlaps(bounds) && !triggersBefore.Contains(c)))
                foreach (var script in gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, "OnTriggerEnter", trigger);
        }
    }

    public static class Physics
    {
        internal static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();

        /// <summary>Hits the first solid collider along the ray, skipping any whose bounds hold the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var dir = direction.normalized;
            // Triggers are never hit here; Unity hits them by default through
            // Physics.queriesHitTriggers.
            foreach (var c in Colliders().Where(c => !c.isTrigger))
            {
                var b = c.bounds;
                if (b.Holds(origin)) continue;
                float near = 0, far = maxDistance;
                for (int a = 0; a < 3 && near <= far; a++)
                {
                    if (Math.Abs(dir[a]) < 1e-6f)
                    {
                        if (origin[a] < b.Min(a) || origin[a] > b.Max(a)) near = far + 1;
                        continue;
                    }
                    float t1 = (b.Min(a) - origin[a]) / dir[a], t2 = (b.Max(a) - origin[a]) / dir[a];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }
}
