// Stand-in for the collision geometry that Unity's physics engine computes: the world-space shapes
// of colliders (oriented box, capsule or sphere, terrain heightfield) with distance, ray and
// overlap tests. Internal to the stand-in.
using System;

namespace UnityEngine
{
    /// <summary>
    /// World-space collision shapes that each give a bounding box, a distance from a point with
    /// that point's nearest point on the shape, the shortest move pushing an inside point out to
    /// the surface, and the first entry of a ray. Physics first compares these boxes to rule shapes
    /// out, then runs the exact tests. A box works in its own frame through the inverse of its
    /// rotation, and a capsule or sphere measures against its core segment. A terrain reads
    /// bilinear heights from its heightmap and finds a ray's hit by stepping half a cell at a time,
    /// then narrowing the crossing by bisection.
    /// </summary>
    internal abstract class Shape
    {
        internal abstract Bounds Bounds { get; }
        /// <summary>Distance from p to the shape, 0 inside; closest is the nearest point of the shape.</summary>
        internal abstract float Distance(Vector3 p, out Vector3 closest);
        /// <summary>The smallest move that takes a point inside the shape to its surface.</summary>
        internal abstract Vector3 Escape(Vector3 p);
        /// <summary>The first entry of the ray into the shape; a ray that starts inside hits nothing, as in Unity.</summary>
        internal abstract bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal);

        protected static Vector3 Unit(int axis) => axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
    }

    internal sealed class BoxShape : Shape
    {
        internal readonly Vector3 center, half;
        internal readonly Quaternion rotation;

        internal BoxShape(Vector3 center, Vector3 half, Quaternion rotation)
        {
            this.center = center;
            this.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            this.rotation = rotation.Normalized();
        }

        internal Vector3 Axis(int i) => rotation * Unit(i);

        internal override Bounds Bounds
        {
            get
            {
                Vector3 e = Vector3.zero;
                for (int j = 0; j < 3; j++)
                {
                    Vector3 a = Axis(j) * half[j];
                    e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                }
                return new Bounds(center, e * 2);
            }
        }

        private Vector3 Local(Vector3 p) => Quaternion.Inverse(rotation) * (p - center);

        internal override float Distance(Vector3 p, out Vector3 closest)
        {
            Vector3 l = Local(p);
            closest = center + rotation * new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return (p - closest).magnitude;
        }

        internal override Vector3 Escape(Vector3 p)
        {
            Vector3 l = Local(p);
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (half[i] - Math.Abs(l[i]) < half[axis] - Math.Abs(l[axis])) axis = i;
            float sign = l[axis] < 0 ? -1 : 1;
            return Axis(axis) * (sign * (half[axis] - Math.Abs(l[axis])));
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            Vector3 o = Local(origin), d = Quaternion.Inverse(rotation) * dir;
            if (Math.Abs(o.x) < half.x && Math.Abs(o.y) < half.y && Math.Abs(o.z) < half.z) return false;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            if (axis < 0 || near < 0 || near > max) return false;
            distance = near;
            normal = Axis(axis) * (d[axis] > 0 ? -1 : 1);
            return true;
        }

        /// <summary>Separating axis test of two oriented boxes; touching counts as overlapping.</summary>
        internal static bool Overlap(BoxShape a, BoxShape b)
        {
            Vector3 t = b.center - a.center;
            bool Separated(Vector3 l)
            {
                if (l.sqrMagnitude < 1e-10f) return false;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += a.half[i] * Math.Abs(Vector3.Dot(a.Axis(i), l));
                    rb += b.half[i] * Math.Abs(Vector3.Dot(b.Axis(i), l));
                }
                return Math.Abs(Vector3.Dot(t, l)) > ra + rb;
            }
            for (int i = 0; i < 3; i++)
            {
                if (Separated(a.Axis(i)) || Separated(b.Axis(i))) return false;
                for (int j = 0; j < 3; j++)
                    if (Separated(Vector3.Cross(a.Axis(i), b.Axis(j)))) return false;
            }
            return true;
        }
    }

    /// <summary>All points within radius of the segment a-b: a capsule, or a sphere when a equals b.</summary>
    internal sealed class CapsuleShape : Shape
    {
        internal readonly Vector3 a, b;
        internal readonly float radius;

        internal CapsuleShape(Vector3 a, Vector3 b, float radius) { this.a = a; this.b = b; this.radius = Math.Abs(radius); }

        internal override Bounds Bounds
        {
            get
            {
                Vector3 r = new Vector3(radius, radius, radius), min = Vector3.Min(a, b) - r, max = Vector3.Max(a, b) + r;
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal Vector3 OnSegment(Vector3 p)
        {
            Vector3 ab = b - a;
            float sq = ab.sqrMagnitude;
            return sq < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / sq);
        }

        internal override float Distance(Vector3 p, out Vector3 closest)
        {
            Vector3 q = OnSegment(p), v = p - q;
            float d = v.magnitude;
            if (d <= radius) { closest = p; return 0; }
            closest = q + v / d * radius;
            return d - radius;
        }

        internal override Vector3 Escape(Vector3 p)
        {
            Vector3 q = OnSegment(p), v = p - q;
            float d = v.magnitude;
            Vector3 dir = d > 1e-6f ? v / d : Vector3.Cross(b - a, Vector3.right).sqrMagnitude > 1e-10f ? Vector3.Cross(b - a, Vector3.right).normalized : Vector3.up;
            return dir * (radius - d);
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            if ((origin - OnSegment(origin)).magnitude < radius) return false;
            float best = float.PositiveInfinity;
            void Sphere(Vector3 c)
            {
                Vector3 w = origin - c;
                float bb = Vector3.Dot(w, dir), cc = w.sqrMagnitude - radius * radius, disc = bb * bb - cc;
                if (disc < 0) return;
                float t = -bb - Mathf.Sqrt(disc);
                if (t >= 0 && t < best) best = t;
            }
            Sphere(a);
            Vector3 ab = b - a;
            float length = ab.magnitude;
            if (length > 1e-6f)
            {
                Sphere(b);
                Vector3 u = ab / length, w = origin - a, dp = dir - u * Vector3.Dot(dir, u), wp = w - u * Vector3.Dot(w, u);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(wp, dp), qc = wp.sqrMagnitude - radius * radius, disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / qa, s = Vector3.Dot(w + dir * t, u);
                    if (t >= 0 && s >= 0 && s <= length && t < best) best = t;
                }
            }
            if (float.IsPositiveInfinity(best) || best > max) return false;
            distance = best;
            Vector3 point = origin + dir * best;
            normal = (point - OnSegment(point)).normalized;
            return true;
        }
    }

    /// <summary>A terrain's heightfield: its heights over the rectangle from the terrain's position, solid below.</summary>
    internal sealed class TerrainShape : Shape
    {
        private readonly Vector3 position, size;
        private readonly TerrainData data;

        internal TerrainShape(Vector3 position, TerrainData data) { this.position = position; this.data = data; size = data.size; }

        internal override Bounds Bounds => new Bounds(position + size * 0.5f, size);

        private float Cell(int axis) => size[axis] / (data.heightmapResolution - 1);

        /// <summary>World height of the surface at x, z (bilinear); NaN outside the terrain.</summary>
        internal float HeightAt(float x, float z)
        {
            int last = data.heightmapResolution - 1;
            float u = (x - position.x) / Cell(0), v = (z - position.z) / Cell(2);
            if (!(u >= 0 && u <= last && v >= 0 && v <= last)) return float.NaN;
            int i = Math.Min((int)u, last - 1), j = Math.Min((int)v, last - 1);
            float fu = u - i, fv = v - j;
            float h = (data.Raw(i, j) * (1 - fu) + data.Raw(i + 1, j) * fu) * (1 - fv) + (data.Raw(i, j + 1) * (1 - fu) + data.Raw(i + 1, j + 1) * fu) * fv;
            return position.y + h * size.y;
        }

        private float Clamped(float x, float z) =>
            HeightAt(Mathf.Clamp(x, position.x, position.x + size.x), Mathf.Clamp(z, position.z, position.z + size.z));

        internal Vector3 Normal(float x, float z)
        {
            float dx = Cell(0), dz = Cell(2);
            return new Vector3((Clamped(x - dx, z) - Clamped(x + dx, z)) / (2 * dx), 1, (Clamped(x, z - dz) - Clamped(x, z + dz)) / (2 * dz)).normalized;
        }

        internal override float Distance(Vector3 p, out Vector3 closest)
        {
            closest = p;
            float h = HeightAt(p.x, p.z);
            if (float.IsNaN(h)) return float.PositiveInfinity;
            if (p.y <= h) return 0;
            Vector3 n = Normal(p.x, p.z);
            float d = (p.y - h) * n.y;
            closest = p - n * d;
            return d;
        }

        internal override Vector3 Escape(Vector3 p)
        {
            float h = HeightAt(p.x, p.z);
            return float.IsNaN(h) || p.y > h ? Vector3.zero : new Vector3(0, h - p.y, 0);
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            float t0 = 0, t1 = max;
            Vector3 min = position - new Vector3(0, 1e-3f, 0), top = position + size + new Vector3(0, 1e-3f, 0);
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > top[i]) return false;
                    continue;
                }
                float a = (min[i] - origin[i]) / dir[i], b = (top[i] - origin[i]) / dir[i];
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a);
                t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            float Above(float t)
            {
                Vector3 p = origin + dir * t;
                float h = HeightAt(p.x, p.z);
                return float.IsNaN(h) ? 1 : p.y - h;
            }
            float step = 0.5f * Math.Min(Cell(0), Cell(2));
            int count = Math.Max(1, (int)Math.Min(Math.Ceiling((t1 - t0) / step), 1e6));
            float prevT = t0, prev = Above(t0);
            for (int k = 1; k <= count; k++)
            {
                float t = k == count ? t1 : t0 + (t1 - t0) * k / count, cur = Above(t);
                if (prev > 0 && cur <= 0)
                {
                    float lo = prevT, hi = t;
                    for (int i = 0; i < 24; i++)
                    {
                        float mid = (lo + hi) / 2;
                        if (Above(mid) > 0) lo = mid; else hi = mid;
                    }
                    distance = hi;
                    Vector3 p = origin + dir * hi;
                    normal = Normal(p.x, p.z);
                    return true;
                }
                prev = cur; prevT = t;
            }
            return false;
        }

        /// <summary>Whether the ground reaches into the box: a height at or above its bottom anywhere
        /// within its footprint (the heightfield's samples, corners and centre).</summary>
        internal bool Under(Bounds box)
        {
            float x0 = Math.Max(box.min.x, position.x), x1 = Math.Min(box.max.x, position.x + size.x);
            float z0 = Math.Max(box.min.z, position.z), z1 = Math.Min(box.max.z, position.z + size.z);
            if (x0 > x1 || z0 > z1) return false;
            float bottom = box.min.y;
            bool Reaches(float h) => !float.IsNaN(h) && h >= bottom;
            if (Reaches(HeightAt(x0, z0)) || Reaches(HeightAt(x1, z0)) || Reaches(HeightAt(x0, z1)) || Reaches(HeightAt(x1, z1)) ||
                Reaches(HeightAt((x0 + x1) / 2, (z0 + z1) / 2))) return true;
            int i0 = Mathf.CeilToInt((x0 - position.x) / Cell(0)), i1 = Mathf.FloorToInt((x1 - position.x) / Cell(0));
            int j0 = Mathf.CeilToInt((z0 - position.z) / Cell(2)), j1 = Mathf.FloorToInt((z1 - position.z) / Cell(2));
            for (int j = j0; j <= j1; j++)
                for (int i = i0; i <= i1; i++)
                    if (Reaches(position.y + data.Raw(i, j) * size.y)) return true;
            return false;
        }
    }
}
