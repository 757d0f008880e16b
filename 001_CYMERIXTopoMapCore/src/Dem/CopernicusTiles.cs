using System;
using System.Collections.Generic;
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Wyliczenie kafelków Copernicus DEM 1°×1° przykrywających obszar.
///
/// Kafelek to arkusz 1° szerokości i wysokości, podpisany współrzędnymi
/// swojego narożnika SW: <c>Copernicus_DSM_COG_10_N54_00_E018_00_DEM.tif</c>.
/// </summary>
public sealed class CopernicusTiles : IDemTileSet
{
    private readonly string _directory;
    private readonly string _arcLabel;

    /// <param name="arcSeconds">Rozdzielczość w sekundach łuku; 1 wybiera
    /// kafelki dokładniejsze.</param>
    public CopernicusTiles(int arcSeconds)
    {
        // Any value other than 1 selects the 30-arc-second set; there is no check for invalid
        // input.
        _directory = arcSeconds == 1 ? "COP10" : "COP30";
        _arcLabel = arcSeconds == 1 ? "10" : "30";
    }

    public string Provider => Res.DemProviderCopernicus;

    /// <summary>
    /// Rows are produced from north to south and columns from west to east. The file name uses the
    /// SW corner of each 1° cell.
    /// </summary>
    public IEnumerable<Uri> TilesFor(GeoBounds b)
    {
        // Górna krawędź leżąca dokładnie na linii całkowitej nie wnosi nowego
        // kafelka poniżej — stąd odpięcie od brzegu przed Floor.
        for (int lat = (int)Math.Floor(b.North - 1e-9); lat >= (int)Math.Floor(b.South); lat--)
        for (int lon = (int)Math.Floor(b.West); lon <= (int)Math.Floor(b.East - 1e-9); lon++)
        {
            // Example: lat −5, lon 18 gives "..._S05_00_E018_00_DEM".
            string name = string.Format(
                CultureInfo.InvariantCulture,
                "Copernicus_DSM_COG_{0}_{1}{2:00}_00_{3}{4:000}_00_DEM",
                _arcLabel,
                lat < 0 ? 'S' : 'N', Math.Abs(lat),
                lon < 0 ? 'W' : 'E', Math.Abs(lon));
            // Each tile sits in its own folder that has the same name as the file.
            yield return new Uri(
                string.Concat(Web.DemBaseUrl, _directory, "/", name, "/", name, ".tif"));
        }
    }
}
