/*
 * Splits an elevation grid into blocks of grid nodes sized so each block's point count stays near
 * a limit, and turns each block into ToposolidSector outlines with 3D points. Build derives a
 * block size from maxPoints, cuts column and row node indices with EdgesFor, and can thin nodes
 * with a simplifier mask that is told where the cuts are. It then emits either whole rectangles or
 * pieces of the boundary polygon clipped to each block. Neighbouring blocks share their cut index,
 * so border nodes appear in both sectors. Blocks yielding fewer than three points produce no
 * sector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Geometry;
namespace CYMERIX.TopoMap.Core.Pipeline
{
   /// <summary>
   /// Partición del DEM en sectores para que cada Toposolid quede por debajo del límite de puntos.
   /// Cada sector es el DEM recortado a un subpolígono; los sectores vecinos comparten las
   /// filas y columnas de borde.
   /// </summary>
   public static class ToposolidSectors
   {
      /// <summary>Límite operativo por sector.</summary>
      public const int DefaultMaxPoints = 30_000;

      /// <summary>Límite para paños de contexto.</summary>
      public const int ContextMaxPoints = 2_500;

      /// <summary>Sobre este tamaño el pipeline divide automáticamente.</summary>
      public const int AutoSectorPoints = 40_000;
      /// <summary>Partes de la cuadrícula cuando el DEM no supera el límite de puntos (2×2).</summary>
      public const int SmallAreaSectors = 4;

      /// <summary>Fracción del área de una celda bajo la cual un recorte se descarta.</summary>
      private const double MinSliverArea = 0.05;

      /// <summary>
      /// With sectorCount of 1 or less, grids over DefaultMaxPoints return DefaultMaxPoints and
      /// smaller grids are split into SmallAreaSectors parts. Otherwise the per-sector share is
      /// rounded up and clamped to 9 through DefaultMaxPoints. Example: a 100×100 grid with 1
      /// sector has 10000 ≤ 30000, so 4 parts and ceil(10000/4) = 2500.
      /// </summary>
      public static int MaxPointsFor(ElevationGrid grid, int sectorCount)
      {
          // The long product keeps large grids from overflowing int before the comparison.
          long total = (long)grid.Columns * grid.Rows;
          if (sectorCount <= 1) sectorCount = total > DefaultMaxPoints ? 0 : SmallAreaSectors;
          return sectorCount == 0 ? DefaultMaxPoints : (int)Math.Max(9, Math.Min(DefaultMaxPoints, Math.Ceiling((double)total / sectorCount)));
      }

      /// <param name="maxPoints">Puntos máximos por sector.</param>
      public static List<ToposolidSector> Build(TopoResult result, int maxPoints = DefaultMaxPoints, double tolerance = 0)
      {
         return Build(result.UtmGrid, result.PolygonUtm, maxPoints, tolerance);
      }

      public static List<ToposolidSector> Build(ElevationGrid grid, IReadOnlyList<Point2D> polygon, int maxPoints = DefaultMaxPoints, double tolerance = 0)
      {
         // Fewer than two columns or rows leaves no interval between nodes to cut.
         if (grid.Columns < 2 || grid.Rows < 2) throw new ArgumentException("DEM muy chico para sectorizar.", fh.gu.aa());

         // Los bordes guardados se reutilizan exactamente; no se suaviza en los empalmes.
         int quad = Math.Max(2, (int)Math.Floor(Math.Sqrt(Math.Max(9, maxPoints))) - 1);
         // quad counts intervals per block side. maxPoints 30000 gives floor(sqrt) 173 and quad
         // 172, so a block spans at most 173×173 = 29929 nodes. Edges are node indices running
         // from 0 to Columns-1.
         var columnEdges = EdgesFor(grid.Columns - 1, quad);
         var rowEdges = EdgesFor(grid.Rows - 1, quad);
         bool[] mask = null;
         // Every cut column and row is flagged and passed with the tolerance to the simplifier.
         // The returned mask is indexed row-major as j*Columns+i, and a false entry drops that
         // node.
         if (tolerance > 0)
         {
            var column = new bool[grid.Columns];
            var row = new bool[grid.Rows];
            foreach (var edge in columnEdges) column[edge] = true;
            foreach (var edge in rowEdges) row[edge] = true;
            mask = TerrainSimplifier.Select(grid, tolerance, column, row);
         }
         var sectors = new List<ToposolidSector>();
         // Rows are the outer loop, so sectors are listed row by row. The four flags tell
         // AddClipped which blocks lie on the first or last cut.
         for (int r = 0; r + 1 < rowEdges.Length; r++)
         for (int c = 0; c + 1 < columnEdges.Length; c++)
         {
            int c0 = columnEdges[c], c1 = columnEdges[c + 1], r0 = rowEdges[r], r1 = rowEdges[r + 1];
            if (polygon == null) AddRectangle(sectors, grid, mask, c, r, c0, c1, r0, r1);
            else AddClipped(sectors, grid, mask, polygon, c, r, c0, c1, r0, r1,
                            c == 0, c + 2 == columnEdges.Length, r == 0, r + 2 == rowEdges.Length);
         }
         return sectors;
      }

      /// <summary>
      /// Splits the intervals into evenly rounded cuts. The piece count is raised so that no piece
      /// spans more than quads*1.25 intervals. For example, 99 intervals with quads 10 gives 10
      /// pieces and edges 0, 10, 20, up to 99.
      /// </summary>
      private static int[] EdgesFor(int intervals, int quads)
      {
          // Rounding each cut from i/pieces pins the first edge to 0 and the last to intervals,
          // leaving no gap. With 7 intervals and quads 2, Round(3.5) gives 4 and Ceiling(7/2.5)
          // gives 3, so there are 4 pieces and the edges are 0, 2, 4, 5, 7.
          int pieces = Math.Max(1, (int)Math.Round(intervals / (double)quads));
          pieces = Math.Max(pieces, (int)Math.Ceiling(intervals / (quads * 1.25)));
          var edges = new int[pieces + 1];
          for (int i = 0; i <= pieces; i++) edges[i] = (int)Math.Round(intervals * (double)i / pieces);
          return edges;
      }

      /// <summary>
      /// Takes every node in the inclusive ranges, skipping NaN and masked-out nodes. The outline
      /// uses the four corner node centres, so adjacent outlines meet on the shared edge nodes.
      /// </summary>
      private static void AddRectangle(List<ToposolidSector> sectors, ElevationGrid grid, bool[] mask, int col, int row, int c0, int c1, int r0, int r1)
      {
         var points = new List<Point3D>();
         for (int j = r0; j <= r1; j++)
            for (int i = c0; i <= c1; i++)
            {
               float z = grid[i, j];
               if (!float.IsNaN(z) && (mask == null || mask[(long)j * grid.Columns + i])) points.Add(new Point3D(grid.CellCenterX(i), grid.CellCenterY(j), z));
            }
         if (points.Count < 3) return;

         double minX = grid.CellCenterX(c0), maxX = grid.CellCenterX(c1);
         double minY = grid.CellCenterY(r0), maxY = grid.CellCenterY(r1);
         sectors.Add(new ToposolidSector(col, row,
             new List<Point2D>
             {
                 new Point2D(minX, maxY), new Point2D(maxX, maxY),
                 new Point2D(maxX, minY), new Point2D(minX, minY)
             },
             points));
      }

      /// <summary>
      /// For each clipped piece above the sliver threshold, this gathers grid nodes inside it, adds
      /// interpolated points along its outline and deduplicates them. Nodes within a tenth of a
      /// cell of the polygon boundary are skipped, so elevations along the boundary come from
      /// interpolated outline points.
      /// </summary>
      private static void AddClipped(List<ToposolidSector> sectors, ElevationGrid grid, bool[] mask, IReadOnlyList<Point2D> polygon,
                                     int col, int row, int c0, int c1, int r0, int r1,
                                     bool leftEdge, bool rightEdge, bool bottomEdge, bool topEdge)
      {
         double cell = grid.CellWidth;
         double minX = grid.CellCenterX(c0), maxX = grid.CellCenterX(c1);
         double minY = grid.CellCenterY(r0), maxY = grid.CellCenterY(r1);
         // Los sectores del borde se extienden hasta el polígono más una celda.
         if (leftEdge) minX = Math.Min(minX, polygon.Min(p => p.X)) - cell;
         if (rightEdge) maxX = Math.Max(maxX, polygon.Max(p => p.X)) + cell;
         if (bottomEdge) minY = Math.Max(minY, polygon.Max(p => p.Y)) + cell;
         if (topEdge) maxY = Math.Min(maxY, polygon.Min(p => p.Y)) - cell;
         var pieces = PolygonClipper.ClipToRectangle(polygon, minX, maxY,
                                                     maxX, minY);
         foreach (var clipped in pieces)
         {
             // CellWidth stands for both cell sides here. With 10 m cells, pieces under 5 m² are
             // dropped.
             if (Math.Abs(PolygonMath.SignedArea(clipped)) < MinSliverArea * cell * cell) continue;
             var points = new List<Point3D>();
             for (int j = r0; j <= r1; j++)
             {
                double y = grid.CellCenterY(j);
                for (int i = c0; i <= c1; i++)
                {
                    float z = grid[i, j];
                    double x = grid.CellCenterX(i);
                    bool valid = !float.IsNaN(z) && (mask == null || mask[(long)j * grid.Columns + i]);
                    if (!valid || !PolygonMath.Contains(polygon, x, y)
                        || PolygonMath.DistanceToBoundary(polygon, x, y) < cell * 0.1) continue;
                    // Nodes on a side of the sector rectangle go through the distance test in
                    // InsideBounds instead of plain containment.
                    if (InsideBounds(clipped, x, y, minX, maxY, maxX, minY, cell))
                        points.Add(new Point3D(x, y, z));
                }
             }
             // Cada vértice del recorte recibe un punto interpolado; los lados que no van
             // sobre el rectángulo del sector se densifican a paso de celda.
             for (int i = 0; i < clipped.Count; i++)
             {
                var p = clipped[i];
                var next = clipped[(i + 1) % clipped.Count];
                AddInterpolated(points, grid, p);
                // Sides lying along the sector rectangle get only their vertex, because grid nodes
                // already cover them. Other sides get floor(length/cell)-1 interior points: a 35 m
                // side with 10 m cells gives steps 3, with points at 1/3 and 2/3.
                if (InterpolatedEdge(p, next, minX, maxY, maxX, minY, cell)) continue;
                int steps = (int)Math.Floor(p.DistanceTo(next) / cell);
                for (int s = 1; s < steps; s++)
                {
                    double u = s / (double)steps;
                    AddInterpolated(points, grid,
                       new Point2D(p.X + u * (next.X - p.X), p.Y + u * (next.Y - p.Y)));
                }
             }
             // Grid nodes were added before outline points, so when the two nearly coincide, the
             // grid node is the one kept.
             points = Dedupe(points, cell * 0.02);
             if (points.Count >= 3)
                sectors.Add(new ToposolidSector(col, row, clipped, points));
         }
      }

      /// <summary>Descarta los puntos casi coincidentes con otro ya aceptado.</summary>
      private static List<Point3D> Dedupe(List<Point3D> points, double minDistance)
      {
          // Each point is bucketed into a minDistance grid and rejected if any of the 3×3
          // surrounding buckets is already taken. Every point closer than minDistance to an
          // accepted one is dropped. Points up to about 2.8×minDistance apart can be dropped too.
          var occupied = new HashSet<(long, long)>();
          var result = new List<Point3D>(points.Count);
          foreach (var p in points)
          {
              long i = (long)Math.Floor(p.X / minDistance), j = (long)Math.Floor(p.Y / minDistance);
              bool near = false;
              for (long a = -1; a <= 1 && !near; a++)
                 for (long b = -1; b <= 1 && !near; b++) near = occupied.Contains(((i + a), (j + b)));
              if (!near) { occupied.Add((i, j)); result.Add(p); }
          }
          return result;
      }

      private static bool InsideBounds(IReadOnlyList<Point2D> polygon, double x, double y,
                                       double minX, double maxY, double maxX, double minY, double cell)
      {
         // A point within a millionth of a cell of any rectangle side counts as on that side. It
         // is then kept only if it lies within ten times that tolerance of the piece's outline;
         // otherwise containment decides.
         double t = cell * 1e-6;
         bool edge = Math.Abs(x - minX) < t || Math.Abs(x - maxX) < t ||
                     Math.Abs(y - minY) < t || Math.Abs(y - maxY) < t;
         return edge
             ? PolygonMath.DistanceToBoundary(polygon, x, y) < t * 10
             : PolygonMath.Contains(polygon, x, y);
      }

      private static bool InterpolatedEdge(Point2D a, Point2D b, double minX, double maxY,
                                            double maxX, double minY, double cell)
      {
          // True when both ends lie on the same rectangle side, meaning the piece's side runs
          // along the sector border.
          double t = cell * 1e-6;
          return (Math.Abs(a.X - minX) < t && Math.Abs(b.X - minX) < t) ||
                 (Math.Abs(a.X - maxX) < t && Math.Abs(b.X - maxX) < t) ||
                 (Math.Abs(a.Y - minY) < t && Math.Abs(b.Y - minY) < t) ||
                 (Math.Abs(a.Y - maxY) < t && Math.Abs(b.Y - maxY) < t);
      }

      private static void AddInterpolated(List<Point3D> points, ElevationGrid grid, Point2D point)
      {
         // Points outside the grid or on NaN cells add nothing, so an outline vertex can be left
         // without an elevation point.
         float z = GridResampler.Sample(grid, point.X, point.Y, out bool outside);
         if (!outside && !float.IsNaN(z)) points.Add(new Point3D(point.X, point.Y, z));
      }
   }
}
