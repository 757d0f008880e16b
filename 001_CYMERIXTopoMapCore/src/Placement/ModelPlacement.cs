/*
 * Converts UTM coordinates into a local model frame and back by shifting points by a reference
 * easting and northing, rotating them by a fixed angle and lowering them by an elevation offset.
 * PlacementCalculator.Compute takes the reference from a corner or the centre of a terrain
 * result's area, rounds it to whole metres and picks the offset by elevation mode, which yields a
 * ModelPlacement with zero rotation. FromSharedFrame builds one from a given origin and rotation
 * instead. The Describe methods turn the chosen mode and reference point into display text.
 */
using System;
using System.Collections.Generic;

namespace CYMERIX.TopoMap.Core.Placement
{
    public sealed class PlacementOptions
    {
        public ReferencePointKind ReferencePoint { get; set; }

        public ElevationMode ElevationMode { get; set; }
    }

    public sealed class ModelPlacement
    {
        /// <summary>
        /// Cosine and sine are computed once here so that every point conversion reuses them, and a
        /// null warnings list is replaced by an empty one so Warnings is never null.
        /// </summary>
        public ModelPlacement(Geo.UtmZone zone, double referenceEasting, double referenceNorthing,
            double elevationOffset, ReferencePointKind referencePoint, ElevationMode elevationMode,
            IReadOnlyList<string> warnings, double rotationRadians = 0d)
        {
            this.Zone = zone;
            this.referenceEasting = referenceEasting;
            this.referenceNorthing = referenceNorthing;
            this.elevationOffset = elevationOffset;
            this.ReferencePoint = referencePoint;
            this.ElevationMode = elevationMode;
            this.Warnings = warnings ?? Array.Empty<string>();
            this.RotationRadians = rotationRadians;
            this.cos = Math.Cos(rotationRadians);
            this.sin = Math.Sin(rotationRadians);
        }

        /// <summary>
        /// The origin elevation becomes the elevation offset, and the reference point and mode are
        /// fixed to Center and ProjectShared.
        /// </summary>
        public static ModelPlacement FromSharedFrame(Geo.UtmZone zone, double originEasting,
            double originNorthing, double originElevation, double rotationRadians,
            IReadOnlyList<string> warnings = null)
            => new ModelPlacement(zone, originEasting, originNorthing, originElevation,
                ReferencePointKind.Center, ElevationMode.ProjectShared, warnings, rotationRadians);

        public Geo.UtmZone Zone { get; }

        public double RotationRadians { get; }

        public double ReferenceEasting => this.referenceEasting;
        private readonly double referenceEasting;

        public double ReferenceNorthing => this.referenceNorthing;
        private readonly double referenceNorthing;

        public double ElevationOffset => this.elevationOffset;
        private readonly double elevationOffset;

        public ReferencePointKind ReferencePoint { get; }

        public ElevationMode ElevationMode { get; }

        public IReadOnlyList<string> Warnings { get; }
        private readonly double cos;
        private readonly double sin;

        public Geo.Point3D ToLocal(double easting, double northing, double elevation)
        {
            Geo.Point2D xy = this.ToLocal(new Geo.Point2D(easting, northing));
            return new Geo.Point3D(xy.X, xy.Y, elevation - this.elevationOffset);
        }

        /// <summary>
        /// Subtracts the reference, then rotates the offset by minus RotationRadians. With a
        /// rotation of 90 degrees (cos 0, sin 1), a point 10 m east of the reference maps to local
        /// (0, -10).
        /// </summary>
        public Geo.Point2D ToLocal(Geo.Point2D utm)
        {
            double x = utm.X - this.referenceEasting;
            double y = utm.Y - this.referenceNorthing;
            return new Geo.Point2D(cos * x + sin * y, -sin * x + cos * y);
        }

        /// <summary>
        /// Inverse of ToLocal(Point2D): rotates by plus RotationRadians and adds the reference
        /// back, so at 90 degrees local (0, -10) returns to 10 m east of the reference.
        /// </summary>
        public Geo.Point2D ToUtm(double localX, double localY)
            => new Geo.Point2D(
                this.referenceEasting + cos * localX - sin * localY,
                this.referenceNorthing + sin * localX + cos * localY);

        /// <summary>
        /// Inverse of the z step in ToLocal, which subtracts the same offset.
        /// </summary>
        public double ToRealElevation(double localZ) => localZ + this.elevationOffset;

        public List<Geo.Point3D> ToLocal(IEnumerable<Geo.Point3D> utmPoints)
        {
            var result = new List<Geo.Point3D>();
            foreach (Geo.Point3D point in utmPoints)
            {
                result.Add(this.ToLocal(point.X, point.Y, point.Z));
            }

            return result;
        }

        public List<Geo.Point2D> ToLocal(IReadOnlyList<Geo.Point2D> utmRing)
        {
            var result = new List<Geo.Point2D>(utmRing.Count);
            foreach (Geo.Point2D point in utmRing)
            {
                result.Add(this.ToLocal(point));
            }

            return result;
        }

        public List<Geo.Point3D> LocalGridPoints(Dem.ElevationGrid utmGrid)
        {
            if (utmGrid == null)
            {
                throw new ArgumentNullException("utmGrid");
            }
            // Cell centres are read as eastings and northings, so a grid in any other CRS would
            // give meaningless local points.
            if (utmGrid.Crs.Kind != Dem.RasterCrsKind.Utm)
            {
                throw new ArgumentException("Сетка рельефа должна быть в UTM.", "utmGrid");
            }

            var points = new List<Geo.Point3D>((int)utmGrid.Statistics.ValidCount);
            for (int row = 0; row < utmGrid.Rows; row++)
            {
                // Northing depends only on the row, so it is read once per row, and points come
                // out row by row with columns in order within each row.
                double northing = utmGrid.CellCenterY(row);

                for (int column = 0; column < utmGrid.Columns; column++)
                {
                    float elevation = utmGrid[column, row];
                    // NaN marks a cell without elevation, and such cells produce no point.
                    if (!float.IsNaN(elevation))
                    {
                        points.Add(this.ToLocal(utmGrid.CellCenterX(column), northing,
                            elevation));
                    }
                }
            }

            return points;
        }
    }

    public static class PlacementCalculator
    {
        /// <summary>
        /// Опорная точка участка и смещение отметок.
        /// </summary>
        public static ModelPlacement Compute(Pipeline.TopoResult result, PlacementOptions options)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // Null options fall back to a fresh PlacementOptions whose reference point and
            // elevation mode hold their default enum values.
            options = options ?? new PlacementOptions();
            Geo.GeoBounds area = result.Area;
            Geo.GeoPoint reference;
            switch (options.ReferencePoint)
            {
                case ReferencePointKind.SouthWest:
                    reference = area.SouthWest;
                    break;
                case ReferencePointKind.SouthEast:
                    reference = area.SouthEast;
                    break;
                case ReferencePointKind.NorthWest:
                    reference = area.NorthWest;
                    break;
                case ReferencePointKind.NorthEast:
                    reference = area.NorthEast;
                    break;
                // Any reference kind not matched above uses the centre of the area.
                default:
                    reference = area.Center;
                    break;
            }
            Geo.UtmPoint referenceUtm = Geo.CoordinateTransformer.ToUtm(reference, result.Zone);

            // Rounding to whole metres keeps the reference on an integer UTM coordinate, and the
            // same rounded point is used to sample the elevation below.
            double easting = Math.Round(referenceUtm.Easting);
            double northing = Math.Round(referenceUtm.Northing);
            var warnings = new List<string>();
            double offset = 0d;
            switch (options.ElevationMode)
            {
                case ElevationMode.SubtractMinimum:
                    // Floor keeps every local elevation at or above zero: a minimum of 123.7 gives
                    // an offset of 123, and that cell lands at z 0.7.
                    offset = Math.Floor(result.UtmGrid.Statistics.Minimum);
                    break;
                case ElevationMode.SubtractReference:
                    bool outside;
                    float pad = Dem.GridResampler.Sample(result.UtmGrid, easting, northing,
                        out outside);
                    if (!outside && !float.IsNaN(pad))
                    {
                        // Math.Round uses round-half-to-even, so a sample of 245.5 gives 246 and
                        // 244.5 gives 244.
                        offset = Math.Round(pad);
                    }
                    else
                    {
                        // With no usable elevation under the reference, the minimum is used as in
                        // SubtractMinimum, and the fallback is reported in Warnings.
                        offset = Math.Floor(result.UtmGrid.Statistics.Minimum);
                        warnings.Add("Опорная точка вне покрытия рельефа — отметка взята по минимуму.");
                    }
                    break;
            }

            // ProjectShared and any other mode leave the offset at 0, and the rotation here is
            // always 0.
            return new ModelPlacement(result.Zone, easting, northing, offset,
                options.ReferencePoint, options.ElevationMode, warnings, 0d);
        }

        public static string Describe(ElevationMode mode, double offset)
        {
            // Invariant culture keeps the number format independent of the user's locale, and F0
            // shows the offset without decimals, so 123.0 appears as 123.
            var provider = System.Globalization.CultureInfo.InvariantCulture;
            switch (mode)
            {
                case ElevationMode.SubtractMinimum:
                    return string.Format(provider, "вычтена минимальная отметка {0:F0} m", offset);
                case ElevationMode.SubtractReference:
                    return string.Format(provider, "вычтена отметка под опорной точкой {0:F0} m",
                        offset);
                case ElevationMode.ProjectShared:
                    return string.Format(provider, "в общей системе проекта вычтено {0:F0} m", offset);
                default:
                    return "редкое рельефо";
            }
        }

        public static string Describe(ReferencePointKind kind)
        {
            // Unmatched kinds describe the centre, which matches the default branch in Compute.
            switch (kind)
            {
                case ReferencePointKind.SouthWest:
                    return "юго-западный угол выбранной области";
                case ReferencePointKind.SouthEast:
                    return "юго-восточный угол выбранной области";
                case ReferencePointKind.NorthWest:
                    return "северо-западный угол выбранной области";
                case ReferencePointKind.NorthEast:
                    return "северо-восточный угол выбранной области";
                default:
                    return "центр выбранной области";
            }
        }
    }
}
