using System;
using System.Collections.Generic;
using System.Globalization;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Wyliczenie kafelków ANADEM umieszczonych na metadados.snirh.gov.br.
///
/// Kafelki są podpisane strefą o szerokości 6° długości i pasem 8° szerokości,
/// np. <c>23K</c>. Zwracane są tylko kafelki, które istnieją w
/// <see cref="Cells"/>.
/// </summary>
public sealed class AnademTiles : IDemTileSet
{
    /// <summary>
    /// Built once from the space-separated list; the lookup is case-sensitive.
    /// </summary>
    internal static readonly HashSet<string> Cells = new HashSet<string>(Res.AnademCellList.Split(' '));
    private const string Base = "https://metadados.snirh.gov.br/files/anadem_v1_tiles/";
    // Oznaczenia pasów szerokości, bez I i O.
    private const string Letters = "CDEFGHJKLMNPQRSTUVWX";

    /// <summary>
    /// A 6° zone, clamped to 1–60. Example: lon 18 → (198/6)+1 = zone 34.
    /// </summary>
    internal static int Col(double lon) => Math.Max(UtmZone.MinNumber, Math.Min(UtmZone.MaxNumber, (int)Math.Floor((lon + 180) / 6) + 1));
    /// <summary>
    /// An 8° band starting at −80°, clamped to the letter range. Example: lat −20 → index 7 → 'K'.
    /// </summary>
    internal static int Row(double lat) => Math.Max(0, Math.Min(Letters.Length - 1, (int)Math.Floor((lat + 80) / 8)));

    public string Provider => Res.DemProviderAnadem;

    public IEnumerable<Uri> TilesFor(GeoBounds b)
    {
        // The 1e-9 shift stops a north or east edge lying exactly on a band or zone line from
        // adding an extra row or column.
        for (int ri = Row(b.North - 1e-9); ri >= Row(b.South); ri--)
        for (int zone = Col(b.West); zone <= Col(b.East - 1e-9); zone++)
        {
            string name = zone.ToString(CultureInfo.InvariantCulture) + Letters[ri];
            // Cells missing from the list are skipped without any message, so an area outside the
            // list yields no tiles.
            if (Cells.Contains(name))
                yield return new Uri(Base + name + ".tif");
        }
    }
}
