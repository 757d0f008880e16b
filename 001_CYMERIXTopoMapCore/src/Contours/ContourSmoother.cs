using CYMERIX.TopoMap.Core.Context;
using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Suavizado Chaikin sobre polilíneas planas: cada arista se corta al 25 % y al 75 %, lo
    /// que elimina el escalonado del marching-squares sin alejar la línea de su posición. En cadenas
    /// abiertas se conservan los dos extremos exactos (docs/05 §3.2).</summary>
    public static class ContourSmoother
    {
        public const int MaxIterations = 3;

        public static List<Point2D> Chaikin(
            IReadOnlyList<Point2D> points, bool closed, int iterations)
        {
            if (points == null)
                throw new ArgumentNullException(Rs.PointsParameter);

            var current = new List<Point2D>(points);
            // Out-of-range iterations are clamped to 0–3 rather than rejected.
            iterations = Math.Min(Math.Max(iterations, 0), MaxIterations);

            for (int pass = 0; pass < iterations; pass++)
            {
                int n = current.Count;
                // Two points are not enough to cut corners, so smoothing stops.
                if (n < 3)
                    break;

                // Each pass roughly doubles the points: a ring of n gives 2n, and an open chain of
                // n gives 2(n-1).
                var next = new List<Point2D>(n * 2 + 2);
                if (!closed)
                    next.Add(current[0]); // extremo inicial

                int segmentCount = closed ? n : n - 1;
                for (int i = 0; i < segmentCount; i++)
                {
                    Point2D a = current[i];
                    Point2D b = current[(i + 1) % n];
                    next.Add(new Point2D(0.75 * a.X + 0.25 * b.X, 0.75 * a.Y + 0.25 * b.Y)); // Qi
                    next.Add(new Point2D(0.25 * a.X + 0.75 * b.X, 0.25 * a.Y + 0.75 * b.Y)); // Ri
                }

                if (!closed)
                {
                    // En una cadena abierta se quitan el primer Q (junto al extremo inicial) y el
                    // último R (junto al extremo final) para que los extremos de la línea queden
                    // intactos.
                    next.RemoveAt(1);
                    // Removes the last R, the one next to the final endpoint; the exact endpoint
                    // is added just below.
                    next.RemoveAt(next.Count - 1);
                    next.Add(current[n - 1]); // conservar el extremo final exacto
                }

                current = next;
            }

            return current;
        }
    }
}
