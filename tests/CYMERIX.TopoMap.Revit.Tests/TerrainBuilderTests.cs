/*
 * Builds topography in a Revit document from a synthetic slope. SlopeResult runs the pipeline on
 * the GeoTIFF from WriteSlope with 2 m contours, and the test passes that result with one road and
 * one building to TerrainBuilder.BuildTopography. It then checks for one terrain toposolid with
 * subdivisions for the road, model lines at whole contour heights once the placement offset is
 * undone, and one mass DirectShape. A second test deletes the first level found and expects
 * CreateTopoCommand to fail with a message.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ContourExport;
using CYMERIX.TopoMap.Core.Buildings;
using CYMERIX.TopoMap.Core.Context;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Pipeline;
using CYMERIX.TopoMap.Core.Placement;
using CYMERIX.TopoMap.Revit.Commands;
using CYMERIX.TopoMap.UI.Creation;
using Xunit;

namespace CYMERIX.TopoMap.Revit.Tests;

public class TerrainBuilderTests
{
    /// <summary>A plane rising 1000 m per degree of longitude over 40 x 40 cells of 0.0005°, as a GeoTIFF.</summary>
    internal static string WriteSlope()
    {
        const int size = 40;
        const double cell = 0.0005, west = -0.39, north = 39.48;
        var values = new float[size * size];
        for (int i = 0; i < values.Length; i++)
            values[i] = (float)(100 + 1000 * (i % size + 0.5) * cell);
        string path = Path.Combine(Path.GetTempPath(), "topomap-revit-" + Guid.NewGuid().ToString("N") + ".tif");
        GeoTiffWriter.Write(new ElevationGrid(size, size, values, RasterCrs.Wgs84Geographic, west, north, cell, cell), path);
        return path;
    }

    /// <summary>
    /// Each call writes a new GeoTIFF and runs the pipeline without a repository.
    /// </summary>
    private static Task<TopoResult> SlopeResult() =>
        new TopoPipeline(null).RunAsync(new TopoRequest { LocalFilePath = WriteSlope(), Contours = new ContourOptions { Interval = 2, MasterEvery = 5 } });

    /// <summary>
    /// Moves the given metres east and north of the area's centre in the result's UTM zone, then
    /// converts back to latitude and longitude.
    /// </summary>
    private static GeoPoint At(TopoResult topo, double east, double north)
    {
        UtmPoint centre = CoordinateTransformer.ToUtm(topo.Area.Center, topo.Zone);
        return CoordinateTransformer.ToGeographic(new UtmPoint(centre.Easting + east, centre.Northing + north, topo.Zone));
    }

    [Fact]
    public async Task BuildTopographyMakesTheToposolidContourLinesSubdivisionsAndBuildings()
    {
        TopoResult topo = await SlopeResult();
        Document document = new Application().NewProjectDocument(UnitSystem.Metric);
        var road = new RoadLine
        {
            Id = "road-1", Highway = "residential", Kind = RoadKind.Carriageway, Width = 6, WidthSource = WidthSource.Tagged,
            EstimateSidewalks = true, Points = new[] { At(topo, -600, 0), At(topo, 600, 0) },
        };
        var building = new BuildingFootprint
        {
            Id = "way/7", Height = 12, Source = HeightSource.Tagged,
            Outer = new[] { At(topo, 20, 20), At(topo, 40, 20), At(topo, 40, 35), At(topo, 20, 35) },
        };
        var options = new CreateOptions
        {
            ToposolidTypeId = new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).First().Id.Value,
            LevelId = new FilteredElementCollector(document).OfClass(typeof(Level)).First().Id.Value,
            ModelLines = true,
            Contours = topo.ContourOptions,
            Buildings = new[] { building },
            Roads = new[] { road },
        };

        Assert.True(TerrainBuilder.BuildTopography(document, topo, options, showReport: false));

        var toposolids = new FilteredElementCollector(document).OfClass(typeof(Toposolid)).Cast<Toposolid>().ToList();
        Toposolid terrain = Assert.Single(toposolids, t => t.HostTopoId == ElementId.InvalidElementId);
        // The road and its two sidewalks are cut out of the terrain.
        Assert.True(toposolids.Count(t => t.HostTopoId == terrain.Id) >= 2);

        // Model lines lie at contour heights: real elevation = local height + the placement's offset.
        var placement = PlacementCalculator.Compute(topo, new PlacementOptions { ReferencePoint = options.ReferencePoint, ElevationMode = options.ElevationMode });
        var curves = new FilteredElementCollector(document).OfClass(typeof(ModelCurve)).Cast<ModelCurve>().ToList();
        Assert.NotEmpty(curves);
        Assert.All(curves, c =>
        {
            // The curve's midpoint height is converted from internal units to metres, then to real
            // elevation through the placement.
            double real = placement.ToRealElevation(UnitConverter.InternalToMeters(c.GeometryCurve.Evaluate(0.5, true).Z));
            // real must be a multiple of the 2 m interval to three decimals. 103.0 would round to
            // 104 and fail.
            Assert.Equal(Math.Round(real / 2) * 2, real, 3);
        });

        Assert.IsType<DirectShape>(Assert.Single(new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Mass).WhereElementIsNotElementType()));
    }

    [Fact]
    public void CreateTopoRefusesADocumentWithoutALevel()
    {
        var application = new Application();
        Document document = application.NewProjectDocument(UnitSystem.Metric);
        using (var transaction = new Transaction(document, "no level"))
        {
            transaction.Start();
            // The delete runs inside a committed transaction, so the document is left without that
            // level.
            document.Delete(new FilteredElementCollector(document).OfClass(typeof(Level)).First().Id);
            transaction.Commit();
        }
        var ui = new UIApplication(application) { ActiveUIDocument = new UIDocument(document) };
        string message = "";

        // The command writes its reason into message when it fails.
        Result result = new CreateTopoCommand().Execute(new ExternalCommandData(ui), ref message, new ElementSet());

        Assert.Equal(Result.Failed, result);
        Assert.NotEmpty(message);
    }
}
