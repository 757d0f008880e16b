using System.Collections.Generic;
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Pipeline
{
    /// <summary>
    /// Secteur d'une grille découpée en A1..An×Am : contour <c>ring</c> en UTM et
    /// nœuds 3D UTM <c>points</c>.
    /// </summary>
    public sealed class ToposolidSector
    {
        /// <summary>
        /// The lists are stored as given, not copied, so later changes by the caller show through
        /// the sector.
        /// </summary>
        public ToposolidSector(int column, int row, List<Point2D> ring, List<Point3D> points)
        {
            Column = column;
            Row = row;
            Ring = ring;
            Points = points;
        }

        public int Column { get; }
        public int Row { get; }
        public List<Point2D> Ring { get; }
        public List<Point3D> Points { get; }

        /// <summary>Libellé de rangée/colonne, ex. secteur A1.</summary>
        public string Label =>
            string.Format(CultureInfo.InvariantCulture, Resources.GeneratedResources.SectorLabelFormat(),
                (char)('A' + Row % 26), Column + 1);
    }
}
