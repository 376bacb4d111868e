// Stand-in for UnityEngine's physics and camera: box colliders as axis-aligned bounds, trigger
// enters, Rigidbody velocity, raycasts, and a camera looking straight down at the X/Z plane.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct Bounds
    {
        public Vector3 min, max;
        public Vector3 size => max - min;
        public Vector3 center => (min + max) / 2;
        public bool Intersects(Bounds o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds { min = transform.position, max = transform.position };

        /// <summary>Slab test of the ray against the bounds.</summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            var b = bounds;
            // A ray that starts inside the bounds hits at distance 0 here, whereas Unity's
            // raycasts do not detect colliders they start inside.
            float near = 0, far = maxDistance;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
                if (near > far) return false;
            }
            hit = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The axis-aligned bounds of the box, turned and scaled with its object.</summary>
        public override Bounds bounds
        {
            get
            {
                var corners = Enumerable.Range(0, 8).Select(i => transform.TransformPoint(center + Vector3.Scale(size / 2,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)))).ToList();
                return new Bounds
                {
                    min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z)),
                    max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z)),
                };
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

        static List<Collider> Active() => Engine.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Active().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
                if (c.Raycast(ray, out var hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            return found;
        }

        /// <summary>One step: bodies move by their velocity, then pairs that start to overlap, one
        /// of them a trigger, get OnTriggerEnter on both objects.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            var colliders = Active();
            var bounds = colliders.Select(c => c.bounds).ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Unlike Unity, neither collider of a trigger pair needs a Rigidbody here, and only
            // enters are reported, with no OnTriggerStay or OnTriggerExit.
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].gameObject != colliders[j].gameObject
                        && bounds[i].Intersects(bounds[j]))
                        now.Add((colliders[i], colliders[j]));
            var entered = now.Where(p => !pairs.Contains(p)).ToList();
            pairs = now;
            foreach (var (a, b) in entered)
            {
                Touch(a, b);
                Touch(b, a);
            }
        }

        static void Touch(Collider self, Collider other)
        {
            foreach (var c in self.gameObject.components.ToArray())
                if (self.gameObject.activeInHierarchy && c.isActiveAndEnabled && c.awoken) Engine.Send(c, "OnTriggerEnter", other);
        }
    }

    /// <summary>Looks straight down: screen pixel (x, y) of a 3840x2160 screen is world
    /// (x-1920, y-1080) on X/Z, around the camera's own X/Z.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), Vector3.down);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + p.x - 1920, c.y - p.z, c.z + p.y - 1080);
        }
    }
}
