// Stand-in for Unity's CharacterController (an upright capsule moved by Move, stopped and slid by
// the solid colliders around it), ControllerColliderHit and CollisionFlags. Its trigger contacts
// are raised by the stand-in's physics step (Physics.StepTriggers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        static CharacterController()
        {
            Engine.Updated += Physics.StepTriggers;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        [field: NonSerialized] public bool isGrounded { get; private set; }
        [field: NonSerialized] public CollisionFlags collisionFlags { get; private set; }

        internal override Shape Geometry() => Capsule(transform.position);

        /// <summary>The capsule, always upright, with the transform at the given position.</summary>
        internal CapsuleShape Capsule(Vector3 position)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * MaxAbs(s.x, s.z);
            float half = Math.Max(height * Math.Abs(s.y) * 0.5f, r) - r;
            Vector3 c = position + (transform.TransformPoint(center) - transform.position);
            return new CapsuleShape(c - Vector3.up * half, c + Vector3.up * half, r);
        }

        /// <summary>The controller ignores the colliders of its own object and children.</summary>
        internal bool Owns(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t == transform) return true;
            return false;
        }

        /// <summary>Moves in steps of at most half the radius; after each step the capsule is pushed
        /// out of every solid collider it entered, which stops it or slides it along their faces.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            // Unity's controller also keeps a skin width and climbs by its step offset and slope
            // limit; none of these exist here, so the capsule only moves and is pushed out of
            // solids.
            Vector3 pos = transform.position;
            CapsuleShape start = Capsule(pos);
            float reach = start.radius + motion.magnitude;
            var sweep = new Bounds(start.Bounds.center + motion * 0.5f, start.Bounds.size + new Vector3(reach, reach, reach) * 2);
            var solids = Physics.Colliders(Physics.AllLayers)
                                .Where(p => !p.collider.isTrigger && !Owns(p.collider) && p.shape.Bounds.Intersects(sweep)).ToList();
            var hits = new List<ControllerColliderHit>();
            CollisionFlags flags = CollisionFlags.None;
            int steps = Math.Max(1, Mathf.CeilToInt(motion.magnitude / Math.Max(start.radius * 0.5f, 1e-3f)));
            for (int step = 0; step < steps; step++)
            {
                pos += motion / steps;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (var (collider, shape) in solids)
                    {
                        CapsuleShape me = Capsule(pos);
                        float d = Physics.Nearest(me, shape, out Vector3 core, out Vector3 contact);
                        if (d >= me.radius - 1e-5f) continue;
                        Vector3 push;
                        if (d > 1e-6f) push = (core - contact) / d * (me.radius - d);
                        else
                        {
                            Vector3 escape = shape.Escape(core);
                            contact = core + escape;
                            push = escape + (escape.sqrMagnitude > 1e-12f ? escape.normalized : Vector3.up) * me.radius;
                        }
                        pos += push;
                        pushed = true;
                        flags |= Side(me, contact);
                        if (!hits.Any(h => h.collider == collider))
                            hits.Add(new ControllerColliderHit(this, collider, contact, push.normalized, motion.normalized));
                    }
                    if (!pushed) break;
                }
            }
            transform.position = pos;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            foreach (ControllerColliderHit hit in hits)
                if (this && hit.collider) Physics.Send(gameObject, "OnControllerColliderHit", hit);
            return flags;
        }

        /// <summary>Below when the contact is under the lower hemisphere's centre, Above when over the upper one's.</summary>
        private static CollisionFlags Side(CapsuleShape me, Vector3 contact)
        {
            float low = Math.Min(me.a.y, me.b.y), high = Math.Max(me.a.y, me.b.y);
            return contact.y < low - 1e-4f ? CollisionFlags.Below : contact.y > high + 1e-4f ? CollisionFlags.Above : CollisionFlags.Sides;
        }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(CharacterController controller, Collider collider, Vector3 point, Vector3 normal, Vector3 moveDirection)
        {
            this.controller = controller; this.collider = collider; this.point = point; this.normal = normal; this.moveDirection = moveDirection;
        }
        public CharacterController controller { get; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Vector3 moveDirection { get; }
    }
}
