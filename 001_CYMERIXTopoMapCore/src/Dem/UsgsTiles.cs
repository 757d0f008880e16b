using System;
using System.Collections.Generic;
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Wyliczenie kafelków 3DEP w buckecie AWS. Kafelek podpisany jest
/// szerokością swojej <b>górnej</b> krawędzi i długością lewej krawędzi.
/// </summary>
public sealed class UsgsTiles : IDemTileSet
{
    private const string Base = "https://prd-tnm.s3.amazonaws.com/StagedProducts/Elevation/13/TIFF/current/";

    public string Provider => Res.DemProviderUsgs;

    public IEnumerable<Uri> TilesFor(GeoBounds b)
    {
        // Górna krawędź leżąca dokładnie na linii stopnia nie wnosi kafelka powyżej.
        for (int lat = (int)Math.Ceiling(b.North - 1e-9); lat >= (int)Math.Floor(b.South) + 1; lat--)
        for (int lon = (int)Math.Floor(b.West); lon <= (int)Math.Floor(b.East - 1e-9); lon++)
        {
            // Example: lat 41, lon −105 gives "USGS_13_n41w105".
            string name = string.Format(
                CultureInfo.InvariantCulture,
                "USGS_13_{0}{1:00}{2}{3:000}",
                lat < 0 ? 's' : 'n', Math.Abs(lat),
                lon < 0 ? 'w' : 'e', Math.Abs(lon));
            // The folder is the bare coordinate part, e.g. "n41w105".
            yield return new Uri(
                Base + name.Substring("USGS_13_".Length) + "/" + name + ".tif");
        }
    }
}
