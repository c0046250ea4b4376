/*
 * An immutable axis-aligned rectangle stored as a top-left Point and a Size, with Right and Bottom
 * derived from them. A width or height of zero or less makes it empty, and the Rect-to-Rect Union
 * treats an empty rectangle as absent, so folding from Rect.Empty gives the bounding box of the
 * non-empty inputs. Constructors never normalize negative sizes, and FromLeftTopRightBottom simply
 * subtracts. Rect.Infinite relies on Right and Bottom returning positive infinity directly for an
 * infinite size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evlavel
{
    public readonly struct Rect
    {
        public Rect(in double x, in double y, in double width, in double height)
        {
            this.Location = new Point(x, y);
            this.Size = new Size(width, height);
        }

        public Rect(in Point location, in Size size)
        {
            this.Location = location;
            this.Size = size;
        }

        /// <summary>
        /// default(Rect) sits at the origin with size 0×0, so IsEmpty is true.
        /// </summary>
        public static Rect Empty => default(Rect);
        /// <summary>
        /// Right and Bottom special-case an infinite size, because -∞ + ∞ would give NaN.
        /// </summary>
        public static Rect Infinite => new Rect(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// Empty inputs are skipped by the pairwise Union, and with no inputs the result is
        /// Rect.Empty.
        /// </summary>
        public static Rect Union(params Rect[] rects)
        {
            var r = Rect.Empty;
            foreach (var rect in rects)
                r = Union(r, rect);
            return r;
        }

        public static Rect Union(IEnumerable<Rect> rects)
        {
            var r = Rect.Empty;
            // A null sequence gives Rect.Empty.
            if (rects != null)
            {
                foreach (var rect in rects)
                    r = Union(r, rect);
            }
            return r;
        }

        /// <summary>
        /// Orders each axis so the size is never negative; for example, a (5,1) and b (2,4) give x
        /// 2, width 3, y 1, height 3. Equal points give a zero-size, and so empty, rectangle, and
        /// any NaN coordinate returns Empty.
        /// </summary>
        public static Rect Union(in Point a, in Point b)
        {
            if (a.HasNaN || b.HasNaN)
                return Rect.Empty;
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            double x, y, dx1, dy1;
            if (dx < 0)
            {
                x = b.X; dx1 = -dx;
            }
            else
            {
                x = a.X; dx1 = dx;
            }
            if (dy < 0)
            {
                y = b.Y; dy1 = -dy;
            }
            else
            {
                y = a.Y; dy1 = dy;
            }
            return new Rect(x, y, dx1, dy1);
        }

        public static Rect Union(params Point[] points)
        {
            var x0 = 0D;
            var x1 = 0D;
            var y0 = 0D;
            var y1 = 0D;
            // Bounds start at the first non-NaN point and NaN points are skipped; with no usable
            // point the result is a 0×0 rectangle at the origin.
            var rectStarted = false;

            foreach (var point in points)
            {
                if (!point.HasNaN)
                {
                    if (rectStarted)
                    {
                        // The else-if is enough because x0 <= x1 always holds, so no point can be
                        // both below x0 and above x1; the same holds for y.
                        if (point.X < x0)
                            x0 = point.X;
                        else if (point.X > x1)
                            x1 = point.X;
                        if (point.Y < y0)
                            y0 = point.Y;
                        else if (point.Y > y1)
                            y1 = point.Y;
                    }
                    else
                    {
                        x0 = point.X;
                        x1 = point.X;
                        y0 = point.Y;
                        y1 = point.Y;
                        rectStarted = true;
                    }
                }
            }
            return FromLeftTopRightBottom(x0, y0, x1, y1);
        }

        public static Rect Union(in Rect a, in Rect b)
        {
            // An empty side returns the other rectangle unchanged, so the empty rectangle's
            // position never stretches the union.
            if (a.IsEmpty)
                return b;
            if (b.IsEmpty)
                return a;

            var r0 = a.Right;
            var r1 = b.Right;
            var b0 = a.Bottom;
            var b1 = b.Bottom;

            var left = a.Left < b.Left ? a.Left : b.Left;
            var top = a.Top < b.Top ? a.Top : b.Top;
            var right = r0 > r1 ? r0 : r1;
            var bottom = b0 > b1 ? b0 : b1;

            return FromLeftTopRightBottom(left, top, right, bottom);
        }

        public static Rect Union(in Rect a, in Point b)
        {
            // An empty rectangle becomes a tiny 1E-10 square at the point; that square is not
            // empty, so later points extend it.
            if (a.IsEmpty)
                return new Rect(b, new Size(1E-10, 1E-10));
            if (b.HasNaN)
                return a;

            var left = Math.Min(a.Left, b.X);
            var top = Math.Min(a.Top, b.Y);
            var right = Math.Max(a.Right, b.X);
            var bottom = Math.Max(a.Bottom, b.Y);

            return FromLeftTopRightBottom(left, top, right, bottom);
        }

        public static Rect Intersection(in Rect a, in Rect b)
        {
            var left = Math.Max(a.Left, b.Left);
            var top = Math.Max(a.Top, b.Top);
            var right = Math.Min(a.Right, b.Right);
            var bottom = Math.Min(a.Bottom, b.Bottom);

            // Rectangles that only touch give Empty rather than a zero-width strip; for example,
            // (0,0,2,2) and (1,1,2,2) give (1,1,1,1).
            if (left < right && top < bottom)
                return Rect.FromLeftTopRightBottom(left, top, right, bottom);
            else
                return Rect.Empty;
        }

        public static Rect FromLeftTopRightBottom(in double left, in double top, in double right, in double bottom)
            => new Rect(left, top, right - left, bottom - top);

        public Point Location { get; }
        public Size Size { get; }

        public double X => Location.X;
        public double Y => Location.Y;
        public double Width => Size.Width;
        public double Height => Size.Height;

        public bool IsEmpty => Size.IsEmpty;
        public bool IsInfinite => (X == double.NegativeInfinity && Y == double.NegativeInfinity && Width == double.PositiveInfinity && Height == double.PositiveInfinity);
        public bool HasNaN => Location.HasNaN || Size.HasNaN;

        public double Left => Location.X;
        public double Right => double.IsPositiveInfinity(Size.Width) ? double.PositiveInfinity : Location.X + Size.Width;
        public double Top => Location.Y;
        public double Bottom => double.IsPositiveInfinity(Size.Height) ? double.PositiveInfinity : Location.Y + Size.Height;

        public Point TopLeft => new Point(Left, Top);
        public Point TopRight => new Point(Right, Top);
        public Point BottomLeft => new Point(Left, Bottom);
        public Point BottomRight => new Point(Right, Bottom);

        public Point BottomCenter => new Point(Left + 0.5 * Width, Bottom);
        public Point TopCenter => new Point(Left + 0.5 * Width, Top);
        public Point CenterRight => new Point(Right, Top + 0.5 * Height);
        public Point CenterLeft => new Point(Left, Top + 0.5 * Height);

        public double MiddleX => Left + 0.5 * Width;
        public double MiddleY => Top + 0.5 * Height;

        /// <summary>
        /// Rounds the edges rather than the width, so every edge lands on the grid; for example, X
        /// 0.04 and Width 0.04 at 1 digit give Left 0 and Right 0.1, so the width becomes 0.1.
        /// </summary>
        public Rect Round(int digits)
        {
            var left = Math.Round(this.Left, digits);
            var top = Math.Round(this.Top, digits);
            var right = Math.Round(this.Right, digits);
            var bottom = Math.Round(this.Bottom, digits);

            return Rect.FromLeftTopRightBottom(left, top, right, bottom);
        }

        /// <summary>
        /// The edges are inclusive, so points on the border count as inside.
        /// </summary>
        public bool Contains(in Point point) => X <= point.X && Right >= point.X && Y <= point.Y && Bottom >= point.Y;
        /// <summary>
        /// Two opposite corners are enough for axis-aligned rectangles.
        /// </summary>
        public bool Contains(in Rect rect) => Contains(rect.TopLeft) && Contains(rect.BottomRight);
        public bool Overlaps(in Rect other)
        {
            if (this.IsEmpty || other.IsEmpty)
            {
                return false;
            }
            // Strict comparisons mean rectangles that only share an edge do not overlap.
            return Math.Max(Left, other.Left) < Math.Min(Right, other.Right)
                && Math.Max(Top, other.Top) < Math.Min(Bottom, other.Bottom);
        }

        public override bool Equals(object obj)
        {
            if (obj is Rect rect1)
            {
                return X == rect1.X
                        && Y == rect1.Y
                        && Width == rect1.Width
                        && Height == rect1.Height;
            }
            return false;
        }

        /// <summary>
        /// The hash is the sum of the component hashes, so swapped values such as X and Y collide;
        /// equal rectangles still hash equal.
        /// </summary>
        public override int GetHashCode() => X.GetHashCode() + Y.GetHashCode() + Width.GetHashCode() + Height.GetHashCode();

        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public Rect WithMinSize(in double width, in double height)
        {
            // Only grows: each dimension becomes the larger of the current and requested value,
            // and the location is kept.
            if (width > Size.Width || height > Size.Height)
                return new Rect(X, Y, Math.Max(width, Width), Math.Max(height, Height));
            return this;
        }

        public Rect WithHeight(in double height) => new Rect(X, Y, Width, height);
        public Rect WithWidth(in double width) => new Rect(X, Y, width, Height);

        public void GetDistOutside(in Point pt, out double vertError, out double horzError)
        {
            // Gives the distance beyond each edge, or zero within that axis's range; for example,
            // rect (0,0,10,10) and point (13,-4) give horzError 3 and vertError 4.
            horzError = pt.X < X ? X - pt.X : pt.X > Right ? pt.X - Right : 0;
            vertError = pt.Y < Y ? Y - pt.Y : pt.Y > Bottom ? pt.Y - Bottom : 0;
        }

        public double GetDistFrom(in Point point)
        {
            GetDistOutside(point, out var dvert, out var dhorz);
            // A Manhattan distance; the example above gives 7.
            return Math.Abs(dvert) + Math.Abs(dhorz);
        }

        public override string ToString()
            => $"X={X}, Y={Y}, Width={Width}, Height={Height}";

        /// <summary>
        /// Creates a new rectangle with the specified padding.
        /// If the rectangle is empty, no padding is added.
        /// </summary>
        /// <param name="padding">The specified padding.</param>
        /// <returns>A new rectangle with added padding.</returns>
        public Rect WithPadding(double padding)
        {
            if (IsEmpty)
                return this;
            var left = Left - padding;
            var top = Top - padding;
            var right = Right + padding;
            var bottom = Bottom + padding;
            return Rect.FromLeftTopRightBottom(left, top, right, bottom);
        }

        /// <summary>
        /// Creates a new rectangle by applying the specified offset.
        /// </summary>
        /// <param name="dx">Specified offset in X.</param>
        /// <param name="dy">Specified offset in Y.</param>
        /// <returns>A new rectangle with an offset.</returns>
        public Rect WithOffset(double dx, double dy)
        {
            return new Rect(new Point(Location.X + dx, Location.Y + dy), Size);
        }

        /// <summary>
        /// Scales about the origin, so the location moves along with the size.
        /// </summary>
        public Rect Scaled(double scale) => new Rect(X * scale, Y * scale, Width * scale, Height * scale);

        /// <summary>
        /// Lists the corners in the order top-left, top-right, bottom-right, bottom-left, going
        /// around the boundary.
        /// </summary>
        public Point[] Corners => new Point[] { TopLeft, TopRight, BottomRight, BottomLeft };
    }
}
