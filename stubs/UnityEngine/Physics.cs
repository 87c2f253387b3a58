// Stand-in for the Unity engine: colliders, rigidbodies, sphere queries and trigger messages, and the
// render-side components, which only hold their values. Colliders are checked by their world-aligned
// bounds; bodies fall and move by their velocity, and rest on what is under them, but nothing pushes
// them sideways.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalHalfSize { get; }

        internal (Vector3 min, Vector3 max) WorldBounds()
        {
            Vector3 pos = transform.position, scale = transform.lossyScale, c = LocalCenter, h = LocalHalfSize;
            Quaternion rot = transform.rotation;
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                var p = pos + rot * Vector3.Scale(scale, corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalHalfSize => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalHalfSize => Vector3.one * radius;
    }

    /// <summary>Upright: its height runs along y.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalHalfSize => new Vector3(radius, Math.Max(height * 0.5f, radius), radius);
    }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        /// <summary>A force on a body of mass 1 over one physics step.</summary>
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Unity's built-in layer names are known here. A layer named in the project's
        /// settings, which Unity would find, adds no bit.
        /// </summary>
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        /// <summary>Names that are not layers are left out.</summary>
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => Array.IndexOf(builtIn, n)).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public static class Physics
    {
        const float gravity = -9.81f;
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] Active() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// Spheres and capsules are tested as their whole world box here, so a query can report a
        /// collider whose box corner is in range but whose shape is not, which Unity's shape test
        /// would leave out.
        /// </summary>
        static bool Touches(Collider c, Vector3 center, float radius)
        {
            var (min, max) = c.WorldBounds();
            var p = new Vector3(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y), Mathf.Clamp(center.z, min.z, max.z));
            return (p - center).sqrMagnitude <= radius * radius;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Active().Where(c => Touches(c, position, radius)).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            OverlapSphere(position, radius).Where(c => (layerMask & 1 << c.gameObject.layer) != 0).ToArray();

        /// <summary>Moves the bodies under gravity, rests each on a solid top it has just sunk into, then
        /// sends OnTriggerEnter to both sides of each new overlap of a trigger with a collider that has a
        /// Rigidbody.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var bodies = Object.FindObjectsOfType<Rigidbody>().Where(rb => !rb.isKinematic).ToArray();
            // Every non-kinematic body falls here at a fixed -9.81 on y. There is no useGravity
            // switch and no settable Physics.gravity as in Unity.
            var fall = bodies.ToDictionary(rb => rb, rb => Math.Max(0f, -(rb.velocity.y + gravity * dt) * dt));
            foreach (var rb in bodies)
            {
                rb.velocity += Vector3.up * gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
            var colliders = Active();
            var owner = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var bounds = colliders.ToDictionary(c => c, c => c.WorldBounds());
            foreach (var own in colliders.Where(c => owner[c] && !c.isTrigger && fall.ContainsKey(owner[c])))
                foreach (var other in colliders.Where(c => !c.isTrigger && owner[c] != owner[own]))
                {
                    var (min, max) = bounds[own];
                    float depth = bounds[other].max.y - min.y;
                    if (depth <= 0f || depth > fall[owner[own]] + 0.05f || !Overlap((min, max), bounds[other])) continue;
                    var rb = owner[own];
                    rb.transform.position += Vector3.up * depth;
                    if (rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
                    bounds[own] = own.WorldBounds();
                }
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var body in colliders.Where(c => owner[c] && c != trigger && owner[c] != owner[trigger]))
                    if (Overlap(bounds[trigger], bounds[body])) now.Add((trigger, body));
            // Only new overlaps are reported: this stub never sends OnTriggerStay or
            // OnTriggerExit, which Unity sends.
            var entered = now.Where(pair => !touching.Contains(pair)).ToArray();
            touching = now;
            foreach (var (trigger, body) in entered)
            {
                SendTrigger(trigger.gameObject, body);
                SendTrigger(body.gameObject, trigger);
            }
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;

        static void SendTrigger(GameObject go, Collider other)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, "OnTriggerEnter", other);
        }
    }

    public class Renderer : Component
    {
        Material own;
        /// <summary>This renderer's own material.</summary>
        public Material material { get => own ??= new Material(); set => own = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
    }

    public class Camera : Behaviour { }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
    }
}
