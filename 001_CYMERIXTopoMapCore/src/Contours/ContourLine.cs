/*
 * Holds one contour line: its elevation, its point list, and flags for a closed ring and a master
 * line. The constructor rejects a null point list and stores the reference it is given. Length and
 * the internal PathLength sum straight-line distances between consecutive points.
 */
using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    public sealed class ContourLine
    {
        private readonly double _elevation;
        private readonly IReadOnlyList<Point2D> _points;
        private readonly bool _isClosed;
        private readonly bool _isMaster;

        public ContourLine(double elevation, IReadOnlyList<Point2D> points, bool isClosed, bool isMaster)
        {
            _points = points ?? throw new ArgumentNullException(Strings.Get("err.points"));
            _elevation = elevation;
            _isClosed = isClosed;
            _isMaster = isMaster;
        }

        public double Elevation { get { return _elevation; } }

        public IReadOnlyList<Point2D> Points { get { return _points; } }

        public bool IsClosed { get { return _isClosed; } }

        public bool IsMaster { get { return _isMaster; } }

        public double Length { get { return PathLength(Points, IsClosed); } }

        /// <summary>
        /// Example: a closed square (0,0),(1,0),(1,1),(0,1) gives 3 along the list plus 1 for the
        /// closing side, 4 in all.
        /// </summary>
        internal static double PathLength(IReadOnlyList<Point2D> pts, bool isClosed)
        {
            double total = 0;
            for (int i = 1; i < pts.Count; i++)
            {
                total += pts[i - 1].DistanceTo(pts[i]);
            }
            // The closing side is added only with more than two points, so a closed two-point line
            // counts its single segment once.
            if (isClosed && pts.Count > 2)
            {
                total += pts[pts.Count - 1].DistanceTo(pts[0]);
            }
            return total;
        }
    }
}
