// Stand-in for Unity's colliders (Collider, BoxCollider), mesh filters (MeshFilter), and rigidbodies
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
