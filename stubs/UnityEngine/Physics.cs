// Stand-in for Unity's physics (Unity engine): Rigidbody, colliders as axis-aligned bounds, Physics queries, triggers, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Acceleration = 5, Impulse = 1 }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y
            && min.z <= b.max.z && max.z >= b.min.z;

        public Vector3 ClosestPoint(Vector3 p) => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    /// <summary>A body moved by the fixed step: gravity, drag and velocity when not kinematic; it lands on a collider below it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>Moves at once: position reads the new place right after, as the game's ball growth expects.</summary>
        public void MovePosition(Vector3 position) => this.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>Acceleration adds force over one fixed step; Impulse adds force / mass at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => !destroyed && gameObject.activeInHierarchy;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * WorldRadius));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Axis-aligned: the box's rotation is not applied.</summary>
        public override Bounds bounds
        {
            get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z))); }
        }
    }

    /// <summary>Nothing reads a hit's details here, so it carries none.</summary>
    public struct RaycastHit { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int mask) => EngineHost.components.OfType<Collider>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);

        /// <summary>Whether the ray enters some collider's bounds (triggers too, as Unity's default) within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Colliders(layerMask).Any(c => RayBox(c.bounds, origin, direction.normalized) is var t && t >= 0 && t <= maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            return Raycast(origin, direction, maxDistance, layerMask);
        }

        /// <summary>Colliders whose bounds touch the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
            => Colliders(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        /// <summary>Slab test: the entry distance, -1 when missed or when the origin is inside.</summary>
        internal static float RayBox(Bounds b, Vector3 o, Vector3 d)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 mn = b.min, mx = b.max;
            foreach (var (oi, di, lo, hi) in new[] { (o.x, d.x, mn.x, mx.x), (o.y, d.y, mn.y, mx.y), (o.z, d.z, mn.z, mx.z) })
            {
                if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return -1; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmax >= tmin && tmin >= 0 ? tmin : -1;
        }

        /// <summary>One fixed step: moves the bodies, then sends OnTriggerEnter/Stay/Exit for overlapping pairs.</summary>
        internal static void Step(float dt)
        {
            var colliders = EngineHost.components.OfType<Collider>().Where(c => c.Live).ToArray();
            foreach (var rb in EngineHost.components.OfType<Rigidbody>().ToArray())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.isKinematic) continue;
                var v = rb.velocity;
                if (rb.useGravity) v += gravity * dt;
                v *= Mathf.Clamp01(1 - rb.drag * dt);
                var move = v * dt;
                if (move.y < 0) Land(rb, colliders, ref move, ref v);
                rb.velocity = v;
                rb.position += move;
            }
            Triggers(colliders.Where(c => c.Live).ToArray());
        }

        /// <summary>A falling body stops on the top of the highest solid collider under it that it would pass.</summary>
        static void Land(Rigidbody rb, Collider[] colliders, ref Vector3 move, ref Vector3 v)
        {
            var own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb).ToArray();
            if (own.Length == 0) return;
            var bottom = own.Min(c => c.bounds.min.y);
            float? top = null;
            foreach (var c in colliders)
            {
                if (c.isTrigger || own.Contains(c)) continue;
                var b = c.bounds;
                var m = move;
                if (b.max.y > bottom + 1e-3f || b.max.y < bottom + move.y) continue;
                if (!own.Any(o => { var ob = o.bounds; return ob.min.x + m.x <= b.max.x && ob.max.x + m.x >= b.min.x && ob.min.z + m.z <= b.max.z && ob.max.z + m.z >= b.min.z; })) continue;
                if (top is null || b.max.y > top) top = b.max.y;
            }
            if (top is null) return;
            move.y = top.Value - bottom;
            v.y = 0;
        }

        static void Triggers(Collider[] colliders)
        {
            var now = new HashSet<(Collider, Collider)>();
            var bounds = colliders.Select(c => c.bounds).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || bodies[i] is null && bodies[j] is null || bodies[i] == bodies[j] && bodies[i] is not null) continue;
                    if (bounds[i].Intersects(bounds[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in now) Notify(p, pairs.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            // A pair whose collider went inactive or was destroyed ends silently, as in Unity.
            foreach (var p in pairs) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Notify(p, "OnTriggerExit");
            pairs.Clear();
            pairs.UnionWith(now);
        }

        static void Notify((Collider a, Collider b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        /// <summary>To the scripts of the collider's GameObject and of its rigidbody's GameObject (disabled ones too).</summary>
        static void Send(Collider self, Collider other, string message)
        {
            var targets = self.GetComponents<MonoBehaviour>().AsEnumerable();
            var rb = self.attachedRigidbody;
            if (rb is not null && rb.gameObject != self.gameObject) targets = targets.Concat(rb.GetComponents<MonoBehaviour>());
            foreach (var mb in targets.ToArray()) if (!mb.destroyed) EngineHost.Send(mb, message, other);
        }
    }

    /// <summary>Layers: Unity's builtin names; any other name gets the next free user layer from 8 on first use.</summary>
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            var i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }
}
