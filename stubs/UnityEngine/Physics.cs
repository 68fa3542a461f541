// Stand-in for the engine's physics (colliders, rigidbodies, raycasts) and renderer bounds, not the engine.
// Every collider is the world box around its local box; triggers are worked out by Engine each frame.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Engine.WorldBox(transform, new Bounds(center, size));
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    /// <summary>Draws nothing: it holds the local box of its mesh, which the scene gives it.</summary>
    public class Renderer : Component
    {
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds => Engine.WorldBox(transform, localBounds);
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object whose box the ray enters; one around the ray's start is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Collider c in Engine.LiveComponents<Collider>().Where(c => c.enabled))
            {
                Bounds b = c.bounds;
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }
    }
}
