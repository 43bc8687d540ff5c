// Stand-in for Unity's 3D physics queries (UnityEngine.Physics, RaycastHit, LayerMask, Bounds):
// rays and overlaps are computed against the enabled colliders of active objects, by their layer.
// Nothing is simulated; the stand-in's physics step only raises the trigger messages of character
// controllers (OnTriggerEnter, OnTriggerStay, OnTriggerExit) and the legacy OnMouseDown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        private static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);
        private static readonly Dictionary<CharacterController, HashSet<Collider>> contacts = new Dictionary<CharacterController, HashSet<Collider>>();

        static Physics()
        {
            Engine.Resetting += () => { gravity = DefaultGravity; contacts.Clear(); };
        }

        public static Vector3 gravity { get; set; } = DefaultGravity;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit hit in Hits(ray, maxDistance, layerMask))
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            return found;
        }

        /// <summary>Every collider along the ray, once each, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Hits(ray, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers) =>
            Overlapping(new BoxShape(center, halfExtents, orientation), layerMask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Overlapping(new CapsuleShape(position, position, radius), layerMask).ToArray();

        // ---- the stand-in's own part ----

        /// <summary>The enabled colliders of active objects on the mask's layers, with their shapes.</summary>
        internal static IEnumerable<(Collider collider, Shape shape)> Colliders(int layerMask) =>
            Engine.Find(typeof(Collider), false).Cast<Collider>()
                  .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                  .Select(c => (c, c.Geometry())).Where(p => p.Item2 != null).ToList();

        private static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            if (ray.direction.sqrMagnitude < 1e-12f) yield break;
            foreach (var (collider, shape) in Colliders(layerMask))
                if (shape.Raycast(ray.origin, ray.direction, maxDistance, out float distance, out Vector3 normal))
                    yield return new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = collider };
        }

        private static IEnumerable<Collider> Overlapping(Shape query, int layerMask)
        {
            Bounds area = query.Bounds;
            return Colliders(layerMask).Where(p => p.shape.Bounds.Intersects(area) && Overlaps(query, p.shape)).Select(p => p.collider);
        }

        internal static bool Overlaps(Shape s, Shape t)
        {
            if (s is CapsuleShape c) return Nearest(c, t, out _, out _) <= c.radius;
            if (t is CapsuleShape d) return Nearest(d, s, out _, out _) <= d.radius;
            if (s is BoxShape a && t is BoxShape b) return BoxShape.Overlap(a, b);
            if (s is BoxShape box && t is TerrainShape ground) return ground.Under(box.Bounds);
            if (t is BoxShape box2 && s is TerrainShape ground2) return ground2.Under(box2.Bounds);
            return false;
        }

        /// <summary>Closest approach of a capsule's core segment to a shape: the distance, the point
        /// of the segment and the nearest point of the shape. Distance to a convex shape is convex
        /// along the segment (golden-section search); a terrain is sampled.</summary>
        internal static float Nearest(CapsuleShape c, Shape other, out Vector3 core, out Vector3 contact)
        {
            Vector3 a = c.a, ab = c.b - c.a;
            float Eval(float t) => other.Distance(a + ab * t, out _);
            float best = 0;
            if (ab.sqrMagnitude < 1e-12f) best = 0;
            else if (other is TerrainShape)
            {
                float least = float.PositiveInfinity;
                for (int i = 0; i <= 16; i++)
                {
                    float f = Eval(i / 16f);
                    if (f < least) { least = f; best = i / 16f; }
                }
            }
            else
            {
                const float g = 0.618034f;
                float lo = 0, hi = 1, x1 = hi - g * (hi - lo), x2 = lo + g * (hi - lo), f1 = Eval(x1), f2 = Eval(x2);
                for (int i = 0; i < 32; i++)
                {
                    if (f1 <= f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - g * (hi - lo); f1 = Eval(x1); }
                    else { lo = x1; x1 = x2; f1 = f2; x2 = lo + g * (hi - lo); f2 = Eval(x2); }
                }
                best = (lo + hi) / 2;
                if (Eval(0) < Eval(best)) best = 0;
                if (Eval(1) < Eval(best)) best = 1;
            }
            core = a + ab * best;
            return other.Distance(core, out contact);
        }

        /// <summary>Sends a message to every script on the object, enabled or not, as Unity does
        /// for physics messages.</summary>
        internal static void Send(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
                if (mb) Engine.Message(mb, message, args);
        }

        /// <summary>The physics step after the scripts' Update: which triggers each enabled character
        /// controller touches. A contact whose objects were switched off or destroyed is dropped
        /// without OnTriggerExit, as Unity does.</summary>
        internal static void StepTriggers()
        {
            var controllers = Engine.Find(typeof(CharacterController), false).Cast<CharacterController>().Where(c => c.enabled).ToList();
            foreach (CharacterController gone in contacts.Keys.Where(k => !controllers.Contains(k)).ToList()) contacts.Remove(gone);
            var triggers = Colliders(AllLayers).Where(p => p.collider.isTrigger).ToList();
            foreach (CharacterController controller in controllers)
            {
                if (!controller || !controller.enabled || !controller.gameObject.activeInHierarchy) continue;
                CapsuleShape me = controller.Capsule(controller.transform.position);
                Bounds area = me.Bounds;
                var now = new HashSet<Collider>(triggers.Where(p => !controller.Owns(p.collider) && p.shape.Bounds.Intersects(area) && Overlaps(me, p.shape))
                                                        .Select(p => p.collider));
                contacts.TryGetValue(controller, out HashSet<Collider> before);
                contacts[controller] = now;
                foreach (Collider t in now) Touch(controller, t, before != null && before.Contains(t) ? "OnTriggerStay" : "OnTriggerEnter");
                if (before == null) continue;
                foreach (Collider t in before.Where(t => !now.Contains(t)))
                    if (t && t.enabled && t.gameObject.activeInHierarchy) Touch(controller, t, "OnTriggerExit");
            }
        }

        private static void Touch(CharacterController controller, Collider trigger, string message)
        {
            if (!controller || !trigger) return;
            Send(trigger.gameObject, message, controller);
            if (controller && trigger) Send(controller.gameObject, message, trigger);
        }

        /// <summary>The legacy OnMouseDown: sent to the scripts of the collider under the mouse
        /// when the left button goes down, by a ray from the main camera.</summary>
        internal static void MouseDown()
        {
            Camera camera = Camera.main;
            if (camera != null && Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                Send(hit.collider.gameObject, "OnMouseDown");
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        private static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly string[] names = new string[32];
        private int bits;

        static LayerMask()
        {
            Restore();
            Engine.Resetting += Restore;
        }

        public static implicit operator int(LayerMask mask) => mask.bits;
        public static implicit operator LayerMask(int intVal) => new LayerMask { bits = intVal };

        /// <summary>Unity's builtin layers, then the project's own (set by the host); -1 when unknown.</summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        internal static void SetName(int layer, string name) => names[layer] = name ?? "";

        private static void Restore()
        {
            for (int i = 0; i < names.Length; i++) names[i] = i < Builtin.Length ? Builtin[i] : "";
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
        public Vector3 extents { get; set; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }
}
