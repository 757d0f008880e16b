/*
 * An immutable planar point with Euclidean distance, exact component equality and a three-decimal
 * invariant text form.
 */
namespace CYMERIX.TopoMap.Core.Geo {
    using System;
    using System.Globalization;

    public readonly struct Point2D : IEquatable<Point2D> {
        public double X { get; }
        public double Y { get; }

        public Point2D(double x, double y) {
            X = x;
            Y = y;
        }

        public double DistanceTo(Point2D other) {
            double dx = other.X - X;
            double dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Uses double.Equals, so NaN components compare equal to NaN and 0.0 and -0.0 are equal.
        /// </summary>
        public bool Equals(Point2D other) => X.Equals(other.X) && Y.Equals(other.Y);
        public override bool Equals(object obj) => obj is Point2D other && Equals(other);
        public override int GetHashCode() => unchecked((X.GetHashCode() * 397) ^ Y.GetHashCode());
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3})", X, Y);
    }
}
