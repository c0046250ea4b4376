/*
 * An immutable 2D point with value equality, NaN detection and vector arithmetic: subtracting two
 * points gives a Vector, and adding a Vector gives a Point. Parameters are passed as readonly
 * references with in.
 */
using System;

namespace Evlavel
{
    public readonly struct Point
    {
        public Point(in double x, in double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; }
        public double Y { get; }

        public bool HasNaN => double.IsNaN(X) || double.IsNaN(Y);

        public override bool Equals(object obj)
        {
            if (obj is Point pt1)
            {
                // Compares with ==, so a point containing NaN never equals any point, itself
                // included.
                return X == pt1.X
                        && Y == pt1.Y;
            }
            return false;
        }

        /// <summary>
        /// The hash is the sum of the coordinate hashes, so (1,2) and (2,1) hash alike; equal
        /// points still hash equal.
        /// </summary>
        public override int GetHashCode() => X.GetHashCode() + Y.GetHashCode();

        public static bool operator ==(in Point a, in Point b) => a.Equals(b);
        public static bool operator !=(in Point a, in Point b) => !a.Equals(b);

        public static Vector operator -(in Point a, in Point b) => new Vector(a.X - b.X, a.Y - b.Y);
        public static Point operator +(in Point a, in Vector b) => new Point(a.X + b.X, a.Y + b.Y);
        public static Point operator *(in Point a, in double scale) => new Point(a.X * scale, a.Y * scale);

        public override string ToString() => $"X={X}, Y={Y}";

        public Point WithOffset(in double dx, in double dy) => new Point(X + dx, Y + dy);
    }
}
