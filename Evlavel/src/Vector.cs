using System;

namespace Evlavel
{
    /// <summary>
    /// Immutable 2D displacement, the difference of two points.
    /// </summary>
    public readonly struct Vector
    {
        public Vector(in double x, in double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; }
        public double Y { get; }
    }
}
