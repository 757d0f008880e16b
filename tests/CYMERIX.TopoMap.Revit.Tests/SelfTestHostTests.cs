/*
 * Starts RevitHost.dll in a child dotnet process with the add-in manifest and a self-test case
 * file, then reads the report the add-in writes. The case points at the slope GeoTIFF from
 * TerrainBuilderTests and asks for 2 m contours, model lines and four sectors. Environment
 * variables send the case file to the add-in and keep its data and config in a fresh temp folder.
 */
using System.Diagnostics;
using Xunit;

namespace CYMERIX.TopoMap.Revit.Tests;

public class SelfTestHostTests
{
    [Fact]
    public void HostStartsTheAddInWhoseSelfTestReportsTheCaseItBuilt()
    {
        string folder = Path.Combine(Path.GetTempPath(), "topomap-selftest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "data"));
        Directory.CreateDirectory(Path.Combine(folder, "config"));
        string report = Path.Combine(folder, "report.txt"), manifest = Path.Combine(folder, "cases.json");
        // The $$ raw string keeps single braces as JSON text, while the doubled braces insert the
        // report and GeoTIFF paths.
        File.WriteAllText(manifest, $$"""
            {"log": "{{report}}", "cases": [{"name": "slope", "tif": "{{TerrainBuilderTests.WriteSlope()}}",
              "interval": 2, "modelLines": true, "sectorize": true, "sectorCount": 4}]}
            """);
        var start = new ProcessStartInfo("dotnet", ["RevitHost.dll", "CYMERIX.TopoMap.Revit.addin"])
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        };
        start.Environment["CYMERIX_TOPOMAP_SELFTEST"] = manifest;
        // The add-in's settings, cache and logs go to the test's folder.
        start.Environment["XDG_DATA_HOME"] = Path.Combine(folder, "data");
        start.Environment["XDG_CONFIG_HOME"] = Path.Combine(folder, "config");

        using (Process host = Process.Start(start)!)
        {
            // Output is drained before waiting so a full pipe cannot block the child. The wait
            // allows 120 seconds.
            host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120_000));
        }

        string text = File.ReadAllText(report);
        Assert.DoesNotContain("SELFTEST FATAL", text);
        Assert.Contains("SELFTEST slope", text);
        Assert.Contains("created True", text);
        // Four sectors, no subdivisions and no masses.
        Assert.Contains("geometry chunks 4 hosts 0 pipes 0", text);
    }
}
