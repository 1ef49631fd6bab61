// Stand-in for DunGen: its integer 2D vector, a plain pair of coordinates.
using System;

namespace DunGen
{
    [Serializable]
    public struct IntVector2 : IEquatable<IntVector2>
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(IntVector2 other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is IntVector2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.Equals(b);
        public static bool operator !=(IntVector2 a, IntVector2 b) => !a.Equals(b);
        public override string ToString() => $"({x}, {y})";
    }
}
