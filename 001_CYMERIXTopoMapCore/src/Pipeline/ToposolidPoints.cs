using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Dem;

namespace CYMERIX.TopoMap.Core.Pipeline
{
    /// <summary>
    /// Extraction des nœuds 3D denses à partir d'une <see cref="TopoResult"/> :
    /// nœuds UTM des cellules MNT à l'intérieur du polygone, complétés
    /// par des nœuds le long du polygone.
    /// </summary>
    public static class ToposolidPoints
    {
        /// <summary>
        /// A null polygon means the whole grid: every non-NaN cell center is kept and no boundary
        /// nodes are added.
        /// </summary>
        public static List<Point3D> Build(ElevationGrid utmGrid, IReadOnlyList<Point2D> polygonUtm)
        {
            var points = new List<Point3D>();
            // The boundary margin scales with the cell width; with 5 m cells, interior nodes
            // closer than 0.5 m to an edge are dropped, because the densified edge nodes added
            // below already cover that band.
            double minLength = utmGrid.CellWidth;
            for (int r = 0; r < utmGrid.Rows; r++)
            {
                double y = utmGrid.CellCenterY(r);
                for (int c = 0; c < utmGrid.Columns; c++)
                {
                    float z = utmGrid[c, r];
                    // NaN marks no-data cells; they never produce a point.
                    if (float.IsNaN(z)) continue;
                    double x = utmGrid.CellCenterX(c);
                    if (polygonUtm == null) { points.Add(new Point3D(x, y, z)); continue; }
                    // Seuil de garde : exclut les nœuds collés à la frontière du polygone.
                    if (PolygonMath.Contains(polygonUtm, x, y)
                        && PolygonMath.DistanceToBoundary(polygonUtm, x, y) >= minLength * 0.1)
                        points.Add(new Point3D(x, y, z));
                }
            }

            if (polygonUtm != null)
            {
                // Nœuds le long du polygone, densifiés au pas de la maille.
                foreach (var p in PolygonMath.Densify(polygonUtm, utmGrid.CellWidth))
                {
                    // Edge nodes are interpolated, because densified positions rarely fall on cell
                    // centers; points outside the grid or in no-data areas are skipped.
                    float z = GridResampler.Sample(utmGrid, p.X, p.Y, out bool outside);
                    if (!outside && !float.IsNaN(z)) points.Add(new Point3D(p.X, p.Y, z));
                }
            }
            // Interior nodes come first, row by row, followed by the boundary nodes in polygon
            // order; the list may be empty if the polygon misses every valid cell.
            return points;
        }

        /// <summary>Nœuds d'un résultat complet (grille UTM + polygone UTM).</summary>
        public static List<Point3D> Build(TopoResult result) =>
            Build(result.UtmGrid, result.PolygonUtm);
    }
}
