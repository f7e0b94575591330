// Stand-in for the Unity engine's Quaternion (not Unity's code): keeps only the euler angles (degrees, 0..360).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private Vector3 euler;

        public static Quaternion identity => new Quaternion();

        public Vector3 eulerAngles
        {
            get => euler;
            private set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        public static Quaternion Euler(Vector3 angles) => new Quaternion { eulerAngles = angles };

        private static float Wrap(float a)
        {
            a %= 360f;
            if (a < 0f) a += 360f;
            return a >= 360f - 1e-4f ? 0f : a;
        }

        // Composition adds the angles: exact for turns about a single axis, which is all the scripts do.
        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(a.euler + b.euler);
        public static bool operator ==(Quaternion a, Quaternion b) => a.euler == b.euler;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion other) => euler.Equals(other.euler);
        public override bool Equals(object obj) => obj is Quaternion q && Equals(q);
        public override int GetHashCode() => euler.GetHashCode();
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Euler({0:F1}, {1:F1}, {2:F1})", euler.x, euler.y, euler.z);
    }
}
