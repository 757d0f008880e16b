/*
 * Describes a reference ellipsoid by its semi-major axis and flattening, and derives the
 * eccentricity and third flattening that the projection math uses. WGS84 is provided as a shared
 * instance.
 */
using System;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// Reference ellipsoid.
    /// </summary>
    public sealed class Ellipsoid
    {
        public static readonly Ellipsoid Wgs84 = new Ellipsoid(
            name: "WGS84",
            semiMajorAxis: 6378137.0,
            flattening: 1.0 / 298.257223563);

        public Ellipsoid(string name, double semiMajorAxis, double flattening)
        {
            // The check is a negated comparison so that NaN also fails and is rejected.
            if (!(semiMajorAxis > 0))
                throw new ArgumentOutOfRangeException(nameof(semiMajorAxis));

            // Flattening must lie in [0, 1); zero describes a sphere.
            if (!(flattening >= 0) || !(flattening < 1))
                throw new ArgumentOutOfRangeException(nameof(flattening));

            Name = name;
            SemiMajorAxis = semiMajorAxis;
            Flattening = flattening;
        }

        public string Name { get; }
        public double SemiMajorAxis { get; }
        public double Flattening { get; }

        /// <summary>
        /// e² = f(2 − f); for WGS84 this comes to about 0.00669.
        /// </summary>
        public double EccentricitySquared => Flattening * (2 - Flattening);

        /// <summary>Third flattening (Krüger's n), the expansion parameter for UTM.</summary>
        public double ThirdFlattening => Flattening / (2 - Flattening);

        public override string ToString() => Name;
    }
}
