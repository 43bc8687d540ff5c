// Stand-in for Unity's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider,
// MeshCollider), meshes as far as colliders use them (Mesh bounds, MeshFilter), and rigidbodies
// (Rigidbody, Rigidbody2D), which hold their values: forces change the velocity, nothing moves.
using System;

namespace UnityEngine
{
    public partial class Collider
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World-space box around the collider; empty when the collider or its object is off, as in Unity.</summary>
        public Bounds bounds => enabled && gameObject.activeInHierarchy && Geometry() is Shape s ? s.Bounds : new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The collider's shape in world space, or null when it has none.</summary>
        internal virtual Shape Geometry() => null;

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Shape Geometry() =>
            new BoxShape(transform.TransformPoint(center), Vector3.Scale(size * 0.5f, transform.lossyScale), transform.rotation);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Shape Geometry()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            return new CapsuleShape(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z.</summary>
        public int direction { get; set; } = 1;
        internal override Shape Geometry()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            int d = Mathf.Clamp(direction, 0, 2);
            float r = radius * MaxAbs(s[(d + 1) % 3], s[(d + 2) % 3]);
            float half = Math.Max(height * Math.Abs(s[d]) * 0.5f, r) - r;
            Vector3 axis = transform.rotation * (d == 0 ? Vector3.right : d == 1 ? Vector3.up : Vector3.forward);
            return new CapsuleShape(c - axis * half, c + axis * half, r);
        }
    }

    /// <summary>Collides by the box of its mesh's bounds.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override Shape Geometry() => sharedMesh == null ? null :
            new BoxShape(transform.TransformPoint(sharedMesh.bounds.center), Vector3.Scale(sharedMesh.bounds.extents, transform.lossyScale), transform.rotation);
    }

    public partial class Mesh
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        /// <summary>The velocity change that one physics step of the force would make; a kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode switch
            {
                ForceMode.Force => force * (Time.fixedDeltaTime / mass),
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                ForceMode.Impulse => force / mass,
                _ => force,
            };
        }
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public float mass { get; set; } = 1f;
        public Vector2 velocity { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
    }
}
