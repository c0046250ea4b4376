/*
 * Checks the Rect, Point, Size and Vector types. Rect takes x, y, width and height, so (3, 4, 2,
 * 2) ends at x 5 and y 6. The tests cover unions that skip empty rectangles and points with NaN
 * coordinates, intersection, containment and overlap at shared edges, padding, offset, scaling,
 * distances, Size emptiness and point-vector arithmetic.
 */
using Xunit;

namespace Evlavel.Tests.Sdk
{
    public class GeometryTests
    {
        [Fact]
        public void UnionsSpanTheirOperandsAndSkipEmptyOnes()
        {
            Assert.Equal(new Rect(0, 0, 5, 6), Rect.Union(new Rect(0, 0, 2, 2), new Rect(3, 4, 2, 2)));
            Assert.Equal(new Rect(3, 4, 2, 2), Rect.Union(Rect.Empty, new Rect(3, 4, 2, 2)));
            Assert.Equal(new Rect(0, 0, 5, 6), Rect.Union(new[] { new Rect(0, 0, 2, 2), Rect.Empty, new Rect(3, 4, 2, 2) }));
            // Two points span the box between them, in either order: x runs 2 to 5 and y 1 to 4,
            // giving (2, 1, 3, 3).
            Assert.Equal(new Rect(2, 1, 3, 3), Rect.Union(new Point(5, 1), new Point(2, 4)));
            // A NaN point alongside one other point gives Empty. Among more points, or with a
            // rectangle, the NaN point is simply dropped: (0,0), (3,5) and (−1,2) give (−1, 0, 4,
            // 5).
            Assert.Equal(Rect.Empty, Rect.Union(new Point(double.NaN, 1), new Point(2, 4)));
            Assert.Equal(new Rect(-1, 0, 4, 5), Rect.Union(new Point(0, 0), new Point(3, 5), new Point(-1, 2), new Point(double.NaN, 9)));
            Assert.Equal(new Rect(0, 0, 4, 3), Rect.Union(new Rect(0, 0, 2, 2), new Point(4, 3)));
            Assert.Equal(new Rect(0, 0, 2, 2), Rect.Union(new Rect(0, 0, 2, 2), new Point(double.NaN, 3)));
            // The union of Empty with one point must not count as empty.
            Assert.False(Rect.Union(Rect.Empty, new Point(4, 3)).IsEmpty);
        }

        [Fact]
        public void IntersectionContainsAndOverlapsTreatEdgesAsTheySay()
        {
            var a = new Rect(0, 0, 10, 10);
            Assert.Equal(new Rect(5, 5, 5, 5), Rect.Intersection(a, new Rect(5, 5, 10, 10)));
            // Rectangles that only share the edge at x 10 give an empty intersection and do not
            // overlap. Contains still counts a point on the edge as inside.
            Assert.Equal(Rect.Empty, Rect.Intersection(a, new Rect(10, 0, 5, 5)));
            Assert.True(a.Contains(new Point(10, 10)));
            Assert.False(a.Contains(new Point(10.1, 5)));
            Assert.True(a.Contains(new Rect(1, 1, 9, 9)));
            Assert.False(a.Contains(new Rect(1, 1, 10, 9)));
            Assert.True(a.Overlaps(new Rect(9, 9, 5, 5)));
            Assert.False(a.Overlaps(new Rect(10, 0, 5, 5)));
            // A rectangle of zero width overlaps nothing, even when it lies inside.
            Assert.False(a.Overlaps(new Rect(1, 1, 0, 5)));
        }

        [Fact]
        public void PaddingOffsetScalingAndDistances()
        {
            var a = new Rect(1, 2, 3, 4);
            // Padding grows each side by the amount, so (1, 2, 3, 4) becomes (0, 1, 5, 6). Scaled
            // multiplies the position as well as the size.
            Assert.Equal(new Rect(0, 1, 5, 6), a.WithPadding(1));
            Assert.Equal(Rect.Empty, Rect.Empty.WithPadding(1));
            Assert.Equal(new Rect(2, 4, 3, 4), a.WithOffset(1, 2));
            Assert.Equal(new Rect(2, 4, 6, 8), a.Scaled(2));
            var b = new Rect(0, 0, 10, 10);
            // The point lies 3 to the right of the box and level with it, so the vertical distance
            // is 0 and the horizontal distance is 3.
            b.GetDistOutside(new Point(13, 5), out var vert, out var horz);
            Assert.Equal((0d, 3d), (vert, horz));
            Assert.Equal(7, b.GetDistFrom(new Point(-3, 14)));
            Assert.Equal(0, b.GetDistFrom(new Point(5, 5)));
        }

        [Fact]
        public void SizeEmptinessAndPointArithmetic()
        {
            // A Size counts as empty when either side is zero or negative.
            Assert.True(new Size(0, 5).IsEmpty);
            Assert.True(new Size(5, -1).IsEmpty);
            Assert.False(new Size(5, 1).IsEmpty);
            Vector d = new Point(5, 7) - new Point(2, 3);
            Assert.Equal((3d, 4d), (d.X, d.Y));
            Point p = new Point(1, 1) + d;
            Assert.Equal(new Point(4, 5), p);
        }
    }
}
