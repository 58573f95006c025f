// Stands in for Unity's vector, quaternion, colour, Mathf and Random types.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m < 1e-5f ? zero : this / m;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (!(other is Vector3)) return false;
            Vector3 v = (Vector3)other;
            return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }

        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        public override string ToString()
        {
            return Mathf.Format("(", "F1", x, y, z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
        {
            return inDirection - 2f * Dot(inNormal, inDirection) * inNormal;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Hamilton product: the result applies rhs first, then lhs.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + w*t + q.xyz x t, with t = 2 * (q.xyz x v)
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double tx = 2.0 * (qy * v.z - qz * v.y);
            double ty = 2.0 * (qz * v.x - qx * v.z);
            double tz = 2.0 * (qx * v.y - qy * v.x);
            return new Vector3(
                (float)(v.x + qw * tx + (qy * tz - qz * ty)),
                (float)(v.y + qw * ty + (qz * tx - qx * tz)),
                (float)(v.z + qw * tz + (qx * ty - qy * tx)));
        }

        public static bool operator ==(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
        }

        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion)) return false;
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

        public override string ToString()
        {
            return Mathf.Format("(", "F1", x, y, z, w);
        }

        /// <summary>Degrees; applies Z first, then X, then Y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const double h = Math.PI / 360.0; // half-angle, degrees to radians
            double sx = Math.Sin(x * h), cx = Math.Cos(x * h);
            double sy = Math.Sin(y * h), cy = Math.Cos(y * h);
            double sz = Math.Sin(z * h), cz = Math.Cos(z * h);
            // (Ry * Rx) * Rz, written out.
            double ax = cy * sx, ay = sy * cx, az = -sy * sx, aw = cy * cx;
            return new Quaternion(
                (float)(ax * cz + ay * sz),
                (float)(ay * cz - ax * sz),
                (float)(aw * sz + az * cz),
                (float)(aw * cz - az * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives identity here with no message, where Unity also returns
            // identity but logs that the viewing vector is zero.
            if (forward.sqrMagnitude < 1e-12f) return identity;
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude < 1e-12f) f = forward / forward.magnitude;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f)
            {
                // forward is parallel to upwards (or upwards is zero): any perpendicular will do.
                r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f);
            }
            r = r / r.magnitude;
            Vector3 u = Vector3.Cross(f, r);
            return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
        }

        private static Quaternion FromMatrix(double m00, double m01, double m02,
                                             double m10, double m11, double m12,
                                             double m20, double m21, double m22)
        {
            double qx, qy, qz, qw, s;
            double trace = m00 + m11 + m22;
            if (trace > 0.0)
            {
                s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            }
            else
            {
                s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = qx * qx + qy * qy + qz * qz + qw * qw;
                double k = n > 0.0 ? 2.0 / n : 0.0;
                double m00 = 1.0 - k * (qy * qy + qz * qz);
                double m02 = k * (qx * qz + qw * qy);
                double m10 = k * (qx * qy + qw * qz);
                double m11 = 1.0 - k * (qx * qx + qz * qz);
                double m12 = k * (qy * qz - qw * qx);
                double m20 = k * (qx * qz - qw * qy);
                double m22 = 1.0 - k * (qx * qx + qy * qy);
                double s = -m12;
                if (s > 1.0) s = 1.0;
                if (s < -1.0) s = -1.0;
                double ex = Math.Asin(s), ey, ez;
                if (Math.Abs(m12) > 0.9999999)
                {
                    ez = 0.0;
                    ey = Math.Atan2(-m20, m00);
                }
                else
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                const double r2d = 180.0 / Math.PI;
                return new Vector3(Wrap((float)(ex * r2d)), Wrap((float)(ey * r2d)), Wrap((float)(ez * r2d)));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float Wrap(float v) { return ((v % 360f) + 360f) % 360f; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = 1f;
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Compares components exactly, unlike Unity, whose Color == compares the colours as
        /// Vector4 values within a small tolerance, so colours that differ only by rounding can be
        /// unequal here and equal there.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (!(other is Color)) return false;
            Color c = (Color)other;
            return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

        public override string ToString()
        {
            return Mathf.Format("RGBA(", "F3", r, g, b, a);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Tan(float f) { return MathF.Tan(f); }
        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
        public static float Round(float f) { return MathF.Round(f); }

        public static float Lerp(float a, float b, float t)
        {
            t = Clamp01(t);
            return a + (b - a) * t;
        }

        internal static float Clamp01(float t)
        {
            return t < 0f ? 0f : (t > 1f ? 1f : t);
        }

        /// <summary>Components in the given format, comma separated, after a prefix and before ")".</summary>
        internal static string Format(string prefix, string format, params float[] values)
        {
            string[] parts = Array.ConvertAll(values, v => v.ToString(format, CultureInfo.InvariantCulture));
            return prefix + string.Join(", ", parts) + ")";
        }
    }

    public static class Random
    {
        // Fixed initial seed so that runs are repeatable.
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>Integer in [min, max); min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        /// <summary>Float in [min, max], both ends inclusive.</summary>
        public static float Range(float min, float max)
        {
            float t = rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
            return min + (max - min) * t;
        }
    }
}
