/*
 * An immutable pair of width and height with value equality and scaling. A non-positive dimension
 * counts as empty, which Rect uses for IsEmpty and for its Union and Overlaps rules.
 */
using System;

namespace Evlavel
{
    public readonly struct Size
    {
        public Size(in double width, in double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }

        /// <summary>
        /// For example, 5×0 and 5×-1 are empty; NaN compares false with 0, so a NaN dimension by
        /// itself does not make a size empty.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;
        public bool HasNaN => double.IsNaN(Width) || double.IsNaN(Height);

        public static Size operator *(in Size size, in double factor) => new Size(size.Width * factor, size.Height * factor);

        public override bool Equals(object obj)
        {
            if (obj is Size size1)
            {
                return Width == size1.Width
                        && Height == size1.Height;
            }
            return false;
        }

        /// <summary>
        /// The hash is the sum of the dimension hashes, so 2×3 and 3×2 collide while equal sizes
        /// still hash equal.
        /// </summary>
        public override int GetHashCode() => Width.GetHashCode() + Height.GetHashCode();

        public static bool operator ==(in Size a, in Size b) => a.Equals(b);
        public static bool operator !=(in Size a, in Size b) => !a.Equals(b);

        public override string ToString() => $"Width={Width}, Height={Height}";
    }
}
