// Stand-in for the Unity engine (not rebuilt here): vectors, rotations, colours and the frame's services.
using System;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b) {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(p.x, p.y, p.z);
        }

        // Degrees about z, then x, then y
        public static Quaternion Euler(Vector3 euler) {
            float h = (float)Math.PI / 360f;
            Quaternion qx = new Quaternion((float)Math.Sin(euler.x * h), 0f, 0f, (float)Math.Cos(euler.x * h));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(euler.y * h), 0f, (float)Math.Cos(euler.y * h));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(euler.z * h), (float)Math.Cos(euler.z * h));
            return qy * qx * qz;
        }

        // The angles that Euler takes, each in [0, 360)
        public Vector3 eulerAngles {
            get {
                double sinX = Math.Max(-1.0, Math.Min(1.0, -2.0 * (y * z - w * x)));
                double ax = Math.Asin(sinX);
                double ay = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                double az = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
                Func<double, float> degrees = a => (float)((a * 180.0 / Math.PI + 360.0) % 360.0);
                return new Vector3(degrees(ax), degrees(ay), degrees(az));
            }
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            // Writes straight to standard output, which the tests capture, while Unity writes to
            // its own log.
            Console.WriteLine(message);
        }
    }

    public static class Input {
        // The key that the host presses for this frame
        public static KeyCode pressed = KeyCode.None;

        public static bool GetKeyDown(KeyCode key) {
            // True only for the single key the host stored in pressed; Unity reads real keyboard
            // state.
            return key == pressed;
        }
    }

    /// <summary>
    /// Only a few keys, with numeric values unlike Unity's, where Alpha0 is 48.
    /// </summary>
    public enum KeyCode { None, Alpha0, Alpha9, C, H, I, K, L, M, O, P, Q, R, S, T, U, V, X }

    public static class Time {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Counts from when this class is first initialised, not from application start as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }
}
