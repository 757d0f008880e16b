/*
 * Converts geographic latitude and longitude in degrees to and from Transverse Mercator plane
 * coordinates on one ellipsoid, with a fixed scale factor. The constructor derives everything from
 * the ellipsoid's third flattening: the rectifying radius and two six-term coefficient sets, alpha
 * for Forward and beta for Inverse. After that the instance only reads these fields. Forward goes
 * through the conformal latitude to a spherical pair and then adds the series. Inverse subtracts
 * the reverse series and recovers latitude by Newton iteration. Neither method applies a false
 * easting or northing, and the central meridian is passed on each call.
 */
using System;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// The ellipsoidal Transverse Mercator projection, evaluated with the sixth-order series
    /// in the third flattening (Krüger series). Works in both hemispheres and anywhere in a zone.
    /// </summary>
    public sealed class TransverseMercator
    {
        private const double Deg2Rad = Math.PI / 180.0;
        private const int SeriesOrder = 6;

        private readonly double scaleFactor;
        private readonly double eccentricity;
        private readonly double eccentricitySquared;
        private readonly double semiMajorAxis;
        private readonly double rectifyingRadius;
        private readonly Ellipsoid ellipsoid;
        /// <summary>
        /// Index 0 is unused, so index j lines up with the 2j multiple in the series terms.
        /// </summary>
        private readonly double[] alpha = new double[SeriesOrder + 1];
        private readonly double[] beta = new double[SeriesOrder + 1];

        public TransverseMercator(Ellipsoid ellipsoid, double scaleFactor)
        {
            this.ellipsoid = ellipsoid
                             ?? throw new ArgumentNullException(nameof(ellipsoid));
            // The negated comparison rejects NaN as well as zero and negative values.
            if (!(scaleFactor > 0.0))
            {
                throw new ArgumentOutOfRangeException(nameof(scaleFactor));
            }

            this.scaleFactor = scaleFactor;
            semiMajorAxis = ellipsoid.SemiMajorAxis;
            eccentricitySquared = ellipsoid.EccentricitySquared;
            eccentricity = Math.Sqrt(eccentricitySquared);

            double tf = ellipsoid.ThirdFlattening;
            double n = tf;
            double n2 = n * n;
            double n3 = n2 * n;
            double n4 = n3 * n;
            double n5 = n4 * n;
            double n6 = n5 * n;
            // The rectifying radius A scales the series' dimensionless results into metres: y =
            // k0·A·ξ and x = k0·A·η.
            rectifyingRadius = semiMajorAxis / (1.0 + tf) * (1.0 + n2 / 4.0 + n4 / 64.0 + n6 / 256.0);

            // Each coefficient starts at the power of n equal to its index and stops at n⁶, so the
            // series is cut off after the sixth order.
            alpha[1] = n / 2.0
                       - (2.0 * n2) / 3.0
                       + (5.0 * n3) / 16.0
                       + (41.0 * n4) / 180.0
                       - (127.0 * n5) / 288.0
                       + (7891.0 * n6) / 37800.0;
            alpha[2] = (13.0 * n2) / 48.0
                       - (3.0 * n3) / 5.0
                       + (557.0 * n4) / 1440.0
                       + (281.0 * n5) / 630.0
                       - (1983433.0 * n6) / 1935360.0;
            alpha[3] = (61.0 * n3) / 240.0
                       - (103.0 * n4) / 140.0
                       + (15061.0 * n5) / 26880.0
                       + (167603.0 * n6) / 181440.0;
            alpha[4] = (49561.0 * n4) / 161280.0
                       - (179.0 * n5) / 168.0
                       + (6601661.0 * n6) / 7257600.0;
            alpha[5] = (34729.0 * n5) / 80640.0
                       - (3418889.0 * n6) / 1995840.0;
            alpha[6] = (212378941.0 * n6) / 319334400.0;

            beta[1] = n / 2.0
                      - (2.0 * n2) / 3.0
                      + (37.0 * n3) / 96.0
                      - n4 / 360.0
                      - (81.0 * n5) / 512.0
                      + (96199.0 * n6) / 604800.0;
            beta[2] = n2 / 48.0
                      + n3 / 15.0
                      - (437.0 * n4) / 1440.0
                      + (46.0 * n5) / 105.0
                      - (1118711.0 * n6) / 3870720.0;
            beta[3] = (17.0 * n3) / 480.0
                      - (37.0 * n4) / 840.0
                      - (209.0 * n5) / 4480.0
                      + (5569.0 * n6) / 90720.0;
            beta[4] = (4397.0 * n4) / 161280.0
                      - (11.0 * n5) / 504.0
                      - (830251.0 * n6) / 7257600.0;
            beta[5] = (4583.0 * n5) / 161280.0
                      - (108847.0 * n6) / 3991680.0;
            beta[6] = (20648693.0 * n6) / 638668800.0;
        }

        public Ellipsoid Ellipsoid =>
            ellipsoid;

        public double ScaleFactor =>
            scaleFactor;

        public void Forward(
            double latitude,
            double longitude,
            double centralMeridian,
            out double x,
            out double y,
            out double convergence,
            out double scale)
        {
            double lat = latitude * Deg2Rad;
            // The difference is wrapped before it is converted to radians: for longitude 179 and
            // central meridian −177, the raw 356 becomes −4 degrees.
            double deltaLon = NormalizeDegrees(longitude - centralMeridian) * Deg2Rad;

            double cosDeltaLon = Math.Cos(deltaLon);
            double sinDeltaLon = Math.Sin(deltaLon);
            double tanDeltaLon = Math.Tan(deltaLon);
            double tanLat = Math.Tan(lat);

            // tanLat/√(1+tan²φ) equals sinφ, so this is sinh(e·atanh(e·sinφ)), from which tanChi,
            // the tangent of the conformal latitude, follows.
            double sinhPsi = Math.Sinh(
                eccentricity * AtanhApprox(eccentricity * tanLat / Math.Sqrt(1.0 + tanLat * tanLat)));
            double tanChi = tanLat * Math.Sqrt(1.0 + sinhPsi * sinhPsi)
                            - sinhPsi * Math.Sqrt(1.0 + tanLat * tanLat);
            // Atan2 keeps the along-meridian angle on the correct side when cosDeltaLon turns
            // negative.
            double chi = Math.Atan2(tanChi, cosDeltaLon);
            double eta = AsinhApprox(sinDeltaLon / Math.Sqrt(tanChi * tanChi + cosDeltaLon * cosDeltaLon));

            double xi = chi;
            double etaPrime = eta;
            double dXi = 1.0;
            double dEta = 0.0;

            // Alongside the coordinates, the loop accumulates the derivative terms dXi (starting
            // at 1) and dEta (starting at 0), which are used only for convergence and scale.
            for (int j = 1; j <= SeriesOrder; j++)
            {
                double twoJChi = 2 * j * chi;
                double twoJEta = 2 * j * eta;
                xi += alpha[j] * Math.Sin(twoJChi) * Math.Cosh(twoJEta);
                etaPrime += alpha[j] * Math.Cos(twoJChi) * Math.Sinh(twoJEta);
                dXi += 2 * j * alpha[j] * Math.Cos(twoJChi) * Math.Cosh(twoJEta);
                dEta += 2 * j * alpha[j] * Math.Sin(twoJChi) * Math.Sinh(twoJEta);
            }

            // The easting comes from the across-track series value and the northing from the
            // along-meridian one. Both are measured from the equator on the central meridian.
            x = scaleFactor * rectifyingRadius * etaPrime;
            y = scaleFactor * rectifyingRadius * xi;

            double convChi = Math.Atan(tanChi / Math.Sqrt(1 + tanChi * tanChi) * tanDeltaLon);
            double convEta = Math.Atan2(dEta, dXi);
            // Meridian convergence in degrees is the spherical part plus the series correction.
            convergence = (convChi + convEta) / Deg2Rad;

            double sinLat = Math.Sin(lat);
            double k12 = Math.Sqrt(1.0 - eccentricitySquared * sinLat * sinLat)
                         * Math.Sqrt(1.0 + tanLat * tanLat)
                         / Math.Sqrt(tanChi * tanChi + cosDeltaLon * cosDeltaLon);
            double k13 = rectifyingRadius / semiMajorAxis * Math.Sqrt(dXi * dXi + dEta * dEta);
            // The point scale is k0 times the conformal-mapping factor k12 and the series factor
            // k13.
            scale = scaleFactor * k12 * k13;
        }

        public void Inverse(
            double x,
            double y,
            double centralMeridian,
            out double latitude,
            out double longitude)
        {
            // This undoes Forward's k0·A scaling. Here xi holds the easting ratio and eta the
            // northing ratio, the opposite of the names used in Forward.
            double xi = x / (scaleFactor * rectifyingRadius);
            double eta = y / (scaleFactor * rectifyingRadius);

            double chi = eta;
            double nEta = xi;
            // Subtracting the beta series gives the spherical pair: chi along the meridian and
            // nEta across it.
            for (int j = 1; j <= SeriesOrder; j++)
            {
                chi -= beta[j] * Math.Sin(2 * j * eta) * Math.Cosh(2 * j * xi);
                nEta -= beta[j] * Math.Cos(2 * j * eta) * Math.Sinh(2 * j * xi);
            }

            var sinhEta = Math.Sinh(nEta);
            double sinChi = Math.Sin(chi);
            double cosChi = Math.Cos(chi);
            double tanChi = sinChi / Math.Sqrt(sinhEta * sinhEta + cosChi * cosChi);
            double tanLat = tanChi;
            // Newton iteration starts from the conformal value and re-applies the forward
            // conformal mapping on each step. It stops once a correction falls below 1e-14, or
            // after 20 steps.
            for (int i = 0; i < 20; i++)
            {
                double sinhPsi = Math.Sinh(
                    eccentricity * AtanhApprox(eccentricity * tanLat / Math.Sqrt(1.0 + tanLat * tanLat)));
                double tanChiI = tanLat * Math.Sqrt(1.0 + sinhPsi * sinhPsi)
                                 - sinhPsi * Math.Sqrt(1.0 + tanLat * tanLat);
                double dTanLat = (tanChi - tanChiI)
                                 / Math.Sqrt(1.0 + tanChiI * tanChiI)
                                 * (1.0 + (1.0 - eccentricitySquared) * tanLat * tanLat)
                                 / ((1.0 - eccentricitySquared) * Math.Sqrt(1.0 + tanLat * tanLat));
                tanLat += dTanLat;
                if (Math.Abs(dTanLat) < 1.0e-14)
                {
                    break;
                }
            }

            latitude = Math.Atan(tanLat) / Deg2Rad;
            // This is the longitude offset from the central meridian. It is added back and wrapped
            // into the −180 to 180 range.
            double deltaLon = Math.Atan2(sinhEta, cosChi);
            longitude = NormalizeDegrees(deltaLon / Deg2Rad + centralMeridian);
        }

        /// <summary>
        /// Maps any angle into [−180, 180): 190 gives −170, −190 gives 170, and both 180 and −180
        /// give −180.
        /// </summary>
        internal static double NormalizeDegrees(double degrees)
        {
            double result = (degrees + 180.0) % 360.0;
            if (result < 0.0)
            {
                result += 360.0;
            }

            return result - 180.0;
        }

        /// <summary>
        /// This is the logarithmic form of atanh. Its argument here is e·sinφ, whose magnitude
        /// stays below 1.
        /// </summary>
        private static double AtanhApprox(double v) =>
            0.5 * Math.Log((1.0 + v) / (1.0 - v));

        /// <summary>
        /// Working on |v| and restoring the sign keeps the result odd-symmetric, and the log's
        /// argument stays at 1 or more.
        /// </summary>
        private static double AsinhApprox(double v) =>
            Math.Sign(v) * Math.Log(Math.Abs(v) + Math.Sqrt(v * v + 1.0));
    }
}
