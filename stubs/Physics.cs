// Stand-in for Unity (UnityEngine physics): rigidbodies moved by their velocity each fixed step,
// box, sphere and capsule colliders as world-aligned bounds, trigger messages as Unity sends them,
// the layer collision matrix and RaycastAll. Only what the project's files call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// There is no mass, drag, gravity or collision response. A body only moves by its velocity in
    /// Simulate, unlike Unity, where gravity is on by default.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        public bool isTrigger;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// The world-aligned box around the collider's local extents.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 e = LocalExtents;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        protected abstract Vector3 LocalExtents { get; }
    }

    /// <summary>
    /// There is no center offset, unlike Unity's BoxCollider, so the box always sits on the
    /// transform's origin.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        protected override Vector3 LocalExtents => size / 2f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// The extents scale per axis and turn with the transform, so an unevenly scaled or rotated
        /// sphere gets larger bounds than in Unity, which uses the radius times the largest scale.
        /// There is also no center offset.
        /// </summary>
        protected override Vector3 LocalExtents => new Vector3(radius, radius, radius);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;

        // Unity's default height of 2.
        protected override Vector3 LocalExtents => new Vector3(radius, Math.Max(radius, 1f), radius);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        internal Collider collider;

        public Transform transform => collider == null ? null : collider.transform;
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        private static readonly bool[,] ignored = new bool[32, 32];
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored[layer1, layer2] = true;
            ignored[layer2, layer1] = true;
        }

        internal static void Reset()
        {
            Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
        }

        private static List<Collider> Colliders() => Engine.Live()
            .Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>()
            .Where(c => c.enabled && !c.destroyed).ToList();

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter and OnTriggerExit to both sides of every pair
        /// that started or stopped overlapping, where one is a trigger and one has a Rigidbody.
        /// </summary>
        internal static void Simulate(float step)
        {
            foreach (Rigidbody rb in Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                rb.transform.position += rb.velocity * step;
            }

            List<Collider> colliders = Colliders();
            var bounds = colliders.ToDictionary(c => c, c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (bodyA == null ? bodyB == null : bodyA == bodyB) continue;
                    if (bounds[a].Intersects(bounds[b])) now.Add((a, b));
                }
            }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            // OnTriggerStay is never sent, unlike Unity, which sends it every fixed step to pairs
            // that stay overlapping.
            foreach ((Collider a, Collider b) in now.Where(p => !before.Contains(p)).ToList()) Send("OnTriggerEnter", a, b);
            foreach ((Collider a, Collider b) in before.Where(p => !now.Contains(p)).ToList())
            {
                if (a.destroyed || b.destroyed || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                Send("OnTriggerExit", a, b);
            }
        }

        private static void Send(string message, Collider a, Collider b)
        {
            if (!a.destroyed && !b.destroyed) Engine.SendMessage(a.gameObject, message, b, true);
            if (!a.destroyed && !b.destroyed) Engine.SendMessage(b.gameObject, message, a, true);
        }

        /// <summary>
        /// Every collider on a layer of the mask that the ray enters within maxDistance, triggers
        /// included; colliders the ray starts inside are not hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float tMin = 0f, tMax = maxDistance;
                int axis = -1;
                bool missed = false;
                for (int k = 0; k < 3 && !missed; k++)
                {
                    float o = k == 0 ? origin.x : k == 1 ? origin.y : origin.z;
                    float v = k == 0 ? d.x : k == 1 ? d.y : d.z;
                    float lo = k == 0 ? b.min.x : k == 1 ? b.min.y : b.min.z;
                    float hi = k == 0 ? b.max.x : k == 1 ? b.max.y : b.max.z;
                    if (Math.Abs(v) < 1e-8f)
                    {
                        missed = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        axis = k;
                    }
                    tMax = Math.Min(tMax, t2);
                    missed = tMin > tMax;
                }
                if (missed || axis < 0) continue;
                float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0 ? -1f : 1f;
                hits.Add(new RaycastHit
                {
                    point = origin + d * tMin,
                    distance = tMin,
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f),
                    collider = c
                });
            }
            return hits.ToArray();
        }
    }
}
