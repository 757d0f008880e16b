/*
 * Writes a small int16 GeoTIFF in a UTM projection by hand through LibTiff. It then checks that
 * GeoTiffReader recovers the raster's size, grid zone, origin, cell size and GDAL no-data cell,
 * and that DemPreview derives the same zone and resolution. WriteUtmInt16 first calls
 * PipelineTests.WriteCone so the GeoTIFF tags are registered with LibTiff. It then installs a tag
 * extender for the GDAL no-data tag, guarded by a lock and a static flag so it is added only once
 * per process.
 */
using System;
using System.IO;
using BitMiracle.LibTiff.Classic;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;
using CYMERIX.TopoMap.Core.Pipeline;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    public class GeoTiffTests
    {
        /// <summary>
        /// Set only under the lock, so the extender for the no-data tag is chained in at most once
        /// per process.
        /// </summary>
        private static bool s_noDataTag;

        /// <summary>
        /// A 4 x 3 int16 GeoTIFF in UTM 33N (EPSG:32633), 30 m cells, top-left corner at
        /// (500000, 5000000), with GDAL no-data -9999 in its second cell; cell (c, r) holds 100 + 10c + r.
        /// </summary>
        private static string WriteUtmInt16(string folder)
        {
            PipelineTests.WriteCone(folder); // registers the GeoTIFF tags with LibTiff
            lock (typeof(GeoTiffTests))
                if (!s_noDataTag)
                {
                    s_noDataTag = true;
                    Tiff.TiffExtendProc parent = null;
                    // SetTagExtender returns the extender it replaces. The new one merges the
                    // no-data field and then calls that previous one, so the GeoTIFF tags
                    // registered before stay known. parent is declared first because the lambda
                    // captures it.
                    parent = Tiff.SetTagExtender(t =>
                    {
                        // The -1 read and write counts make this a variable-length ASCII field,
                        // which is how the no-data text "-9999" is stored.
                        t.MergeFieldInfo(new[] { new TiffFieldInfo(TiffTag.GDAL_NODATA, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "GDALNoData") }, 1);
                        parent?.Invoke(t);
                    });
                }
            string path = Path.Combine(folder, "utm.tif");
            using (Tiff tif = Tiff.Open(path, "w"))
            {
                tif.SetField(TiffTag.IMAGEWIDTH, 4);
                tif.SetField(TiffTag.IMAGELENGTH, 3);
                tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tif.SetField(TiffTag.BITSPERSAMPLE, 16);
                tif.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.INT);
                tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                // All three rows fit in one strip.
                tif.SetField(TiffTag.ROWSPERSTRIP, 3);
                // Pixel scale of 30 m per cell in x and y, matching the cell size checked below.
                tif.SetField((TiffTag)33550, 3, new[] { 30.0, 30.0, 0.0 });
                // Ties raster point (0, 0, 0) to easting 500000, northing 5000000, the north-west
                // corner.
                tif.SetField((TiffTag)33922, 6, new[] { 0.0, 0.0, 0.0, 500000.0, 5000000.0, 0.0 });
                tif.SetField((TiffTag)34735, 16, new ushort[] { 1, 1, 0, 3, 1024, 0, 1, 1, 1025, 0, 1, 1, 3072, 0, 1, 32633 });
                tif.SetField(TiffTag.GDAL_NODATA, "-9999");
                for (int r = 0; r < 3; r++)
                {
                    // Four int16 samples of two bytes each make an 8-byte scanline.
                    var row = new byte[8];
                    for (int c = 0; c < 4; c++)
                        BitConverter.GetBytes((short)(r == 0 && c == 1 ? -9999 : 100 + 10 * c + r)).CopyTo(row, c * 2);
                    tif.WriteScanline(row, r);
                }
            }
            return path;
        }

        [Fact]
        public void UtmGeoTiffIsReadWithItsGridZoneAndNoDataAndPreviewed()
        {
            string path = WriteUtmInt16(PipelineTests.TempFolder());

            ElevationGrid grid = GeoTiffReader.Read(path);

            Assert.Equal((4, 3), (grid.Columns, grid.Rows));
            Assert.Equal(RasterCrsKind.Utm, grid.Crs.Kind);
            Assert.Equal(new UtmZone(33, false), grid.Crs.Zone);
            Assert.Equal((500000.0, 5000000.0, 30.0, 30.0), (grid.West, grid.North, grid.CellWidth, grid.CellHeight));
            // IsNoData and the indexer both take column first, then row, as grid[3, 2] = 132
            // shows.
            Assert.True(grid.IsNoData(1, 0));
            Assert.Equal(1, grid.Statistics.NoDataCount);
            Assert.Equal(100 + 10 * 3 + 2, grid[3, 2]);

            DemPreview preview = DemPreview.Load(path);
            Assert.Equal(new UtmZone(33, false), preview.Zone);
            Assert.Equal(30.0, preview.ResolutionMeters);
            Assert.Equal(30.0, preview.DefaultCellSize);
            // The preview area lies inside the raster's north-west corner, back-projected.
            GeoPoint nw = CoordinateTransformer.ToGeographic(new UtmPoint(500000, 5000000, new UtmZone(33, false)));
            // The 1e-9 margin absorbs rounding in the back-projected longitude.
            Assert.True(preview.Area.North <= nw.Latitude && preview.Area.West >= nw.Longitude - 1e-9);
        }
    }
}
