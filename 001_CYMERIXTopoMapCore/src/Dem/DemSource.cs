using System;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Opis zbioru danych DEM dostępnego w katalogu OpenTopography
/// <c>globaldem.cgi?outputFormat=GTiff</c>, którego używamy do pobierania.
/// </summary>
public sealed class DemSource
{
    /// <summary>
    /// Null when the dataset has no direct tile source; NeedsApiKey is derived from this field
    /// alone.
    /// </summary>
    private readonly IDemTileSet? _direct;
    private readonly bool _onOpenTopography;

    public DemSource(
        string code,
        string name,
        DemKind kind,
        double resolutionMeters,
        double coverageSouth,
        double coverageNorth,
        double coverageWest,
        double coverageEast,
        string verticalDatum,
        double maxAreaKm2,
        string note,
        IDemTileSet? direct = null,
        bool onOpenTopography = true)
    {
        _direct = direct;
        _onOpenTopography = onOpenTopography;
        // Only the code is checked for null, because it is the demtype value and appears in
        // ToString.
        Code = code ?? throw new ArgumentNullException(nameof(code));
        Name = name;
        Kind = kind;
        ResolutionMeters = resolutionMeters;
        CoverageSouth = coverageSouth;
        CoverageNorth = coverageNorth;
        CoverageWest = coverageWest;
        CoverageEast = coverageEast;
        VerticalDatum = verticalDatum;
        MaxAreaKm2 = maxAreaKm2;
        Note = note;
    }

    /// <summary>
    /// Bezpośrednie źródło kafelków bez pośrednictwa OpenTopography, bez klucza
    /// API; <c>null</c>, jeżeli zbiór go nie ma.
    /// </summary>
    public IDemTileSet? Direct => _direct;

    /// <summary>
    /// Czy zbiór jest dostępny w OpenTopography — wymagającym klucza darmowego
    /// konta (rejestracja w serwisie). Źródło bezpośrednie nie wymaga ani
    /// klucza, ani konta — działa od pierwszego uruchomienia.
    /// </summary>
    public bool OnOpenTopography => _onOpenTopography;

    /// <summary>Czy do pobrania z tego zbioru potrzebny jest klucz darmowego
    /// konta OpenTopography.</summary>
    public bool NeedsApiKey => Direct is null;

    /// <summary>Kod parametru <c>demtype</c>, np. <c>COP30</c>.</summary>
    public string Code { get; }

    /// <summary>Nazwa zbioru dla widoku.</summary>
    public string Name { get; }

    /// <summary>
    /// DTM or DSM; KindLabel treats every value other than Dtm as a surface model.
    /// </summary>
    public DemKind Kind { get; }

    /// <summary>Nominalna rozdzielczość pikseli w metrach.</summary>
    public double ResolutionMeters { get; }

    /// <summary>
    /// Coverage edges in degrees; IsGlobal is true only when they reach ±90 and ±180.
    /// </summary>
    public double CoverageSouth { get; }
    public double CoverageNorth { get; }
    public double CoverageWest { get; }
    public double CoverageEast { get; }

    /// <summary>Datum pionowe wysokości, np. <c>EGM2008</c>.</summary>
    public string VerticalDatum { get; }

    /// <summary>Największa obsługiwana powierzchnia obszaru w km², wg
    /// limitów OpenTopography (<c>MaxArea</c> w <c>/API/globaldem</c>).</summary>
    public double MaxAreaKm2 { get; }

    /// <summary>Opis dla widoku.</summary>
    public string Note { get; }

    /// <summary>
    /// Kod EPSG wysokości (PL-KRON86-NH/EVRF2007/EGM2008) — przenoszony do
    /// pliku GeoTIFF, jeżeli odpowiedź serwera go nie zawiera.
    /// </summary>
    public int VerticalEpsg => VerticalDatum switch
    {
        "EGM2008" => 3855,
        "EVRF2007" => 5621,
        "PL-KRON86-NH" => 9650,
        _ => 0,
    };

    /// <summary>Skrót rodzaju powierzchni dla widoku.</summary>
    public string KindLabel => Kind is DemKind.Dtm ? Res.DemKindDtm : Res.DemKindDsm;

    /// <summary>Czy zbiór obejmuje całą Ziemię (w tym obszar morski).</summary>
    public bool IsGlobal
        => CoverageSouth <= -90 && CoverageNorth >= 90 && CoverageWest <= -180 && CoverageEast >= 180;

    /// <summary>Ile zbioru obejmuje podany obszar.</summary>
    public CoverageStatus CheckCoverage(GeoBounds bounds)
    {
        // Null bounds throw instead of reporting Outside, so callers cannot confuse a missing area
        // with one that is uncovered.
        if (bounds is null)
            throw new ArgumentNullException(nameof(bounds));

        // Strict comparisons mean an area that only touches a coverage edge counts as Outside, not
        // Partial.
        bool overlaps = bounds.South < CoverageNorth && bounds.North > CoverageSouth
            && bounds.West < CoverageEast && bounds.East > CoverageWest;
        if (!overlaps)
            return CoverageStatus.Outside;

        // Inclusive comparisons mean an area that exactly matches the coverage counts as Full.
        bool inside = bounds.South >= CoverageSouth && bounds.North <= CoverageNorth
            && bounds.West >= CoverageWest && bounds.East <= CoverageEast;
        return inside ? CoverageStatus.Full : CoverageStatus.Partial;
    }

    /// <summary>
    /// Obszar pobierany z zapasem od krawędzi warstwicowanego obszaru.
    /// Kafelek DEM, którego krawędź przypada na brzeg pożądanego obszaru, wnosi
    /// do mozaiki tylko połowę pikseli — reszta to obszar, którego warstwice nie
    /// dotyczą. Pobierając za mały wycinek, powstaje wąski pas bez danych wzdłuż
    /// każdej krawędzi. Tu oba boki wycinka są wyrównane zapasem.
    /// </summary>
    public GeoBounds ExpandForDownload(GeoBounds bounds, int marginCells = 3)
    {
        if (bounds is null)
            throw new ArgumentNullException(nameof(bounds));

        // A negative margin is treated as zero. Example: 3 cells at 30 m give a 90 m margin on
        // every side.
        double marginMeters = Math.Max(0, marginCells) * ResolutionMeters;

        // Długość stopnia południka i równoleżnika — taka sama zasada,
        // którą OpenTopography przyjmuje przy kontroli powierzchni.
        double centreLat = Math.Min(89, Math.Max(Math.Abs(bounds.South), Math.Abs(bounds.North)));
        // Fixed metres per degree of latitude, used for the whole area without adjusting for
        // latitude.
        double metersPerLat = 110_574.0;
        // Uses the latitude edge farthest from the equator, capped at 89°, so cos never reaches
        // zero. This gives the narrowest degree of longitude and so the largest margin in degrees.
        double metersPerLon = 111_320.0 * Math.Cos(centreLat * Math.PI / 180.0);

        // Example: 90 m / 110574 m ≈ 0.00081° of latitude.
        double latMargin = marginMeters / metersPerLat;
        double lonMargin = marginMeters / metersPerLon;

        // Area OpenTopography przyjmuje wyłącznie, gdy bok każdego kierunku ma
        // co najmniej 400 m ("Requested area must be greater than 400 m for both
        // latitude and longitude"). Jeżeli wycinek jest węższy, rozszerzony jest
        // symetrycznie do tego minimum.
        double rawHeight = (bounds.North - bounds.South) * metersPerLat + 2 * marginMeters;
        // Each side length already includes the margin on both edges, so the minimum is measured
        // on the final download size.
        double rawWidth = (bounds.East - bounds.West) * metersPerLon + 2 * marginMeters;
        // Half of the shortfall goes to each side. Example: a 300 m height adds 50 m above and 50
        // m below.
        if (rawHeight < MinDownloadSideMeters)
            latMargin += (MinDownloadSideMeters - rawHeight) / 2 / metersPerLat;
        if (rawWidth < MinDownloadSideMeters)
            lonMargin += (MinDownloadSideMeters - rawWidth) / 2 / metersPerLon;

        // The result is clamped to valid geographic ranges, so a side near a pole or the
        // antimeridian can still end up under 400 m.
        return new GeoBounds(
            Math.Max(-90, bounds.South - latMargin),
            Math.Max(-180, bounds.West - lonMargin),
            Math.Min(90, bounds.North + latMargin),
            Math.Min(180, bounds.East + lonMargin));
    }

    /// <summary>Najmniejszy bok pobieranego obszaru w metrach — poniżej tego
    /// OpenTopography odrzuca żądanie HTTP 400.</summary>
    public const double MinDownloadSideMeters = 400.0;

    public override string ToString() => Code + " — " + Name;
}
