using System;
using System.IO;
using BitMiracle.LibTiff.Classic;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// Emite um GeoTIFF a partir de uma malha do motor em memória. Banda única de ponto flutuante
    /// de 32 bits (SampleFormat=3, IEEEFP) em WGS 84 geográfico (EPSG:4326), GTRasterType = 1
    /// (PixelIsArea): o canto superior esquerdo do pixel (0,0) coincide com a origem da malha.
    /// Nó <i>nodata</i> é gravado como <c>NaN</c>.
    /// </summary>
    public static class GeoTiffWriter
    {
        // Tags TIFF/GDAL usados na escrita.
        private const int TagModelPixelScale = 33550;
        private const int TagModelTiepoint = 33922;
        private const int TagGeoKeyDirectory = 34735;
        /// <summary>Trava de thread ao redor da configuração do LibTiff.NET (estática por design da lib).</summary>
        private static readonly object s_tiffLock = new();
        /// <summary>Indica se os tags GeoTIFF já foram registrados na biblioteca.</summary>
        private static bool s_tagsRegistered;

        /// <summary>Grava o arquivo; cria o diretório de saída se preciso.</summary>
        public static void Write(ElevationGrid grid, string path)
        {
            if (grid is null) throw new ArgumentNullException(nameof(grid));
            if (grid.Crs.Kind != RasterCrsKind.Geographic)
                throw new ArgumentException(DemStrings.WriterGeographicOnly, nameof(grid));

            // Cria o diretório de saída antes de abrir o arquivo.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);

            RegisterCustomTags();

            using BitMiracle.LibTiff.Classic.Tiff tif = BitMiracle.LibTiff.Classic.Tiff.Open(path, "w")
                ?? throw new IOException(DemStrings.WriteOpenFailed + path);

            tif.SetField(TiffTag.IMAGEWIDTH, grid.Columns);
            tif.SetField(TiffTag.IMAGELENGTH, grid.Rows);
            tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            tif.SetField(TiffTag.BITSPERSAMPLE, 32);
            tif.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
            tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
            tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            tif.SetField(TiffTag.COMPRESSION, Compression.NONE);
            tif.SetField(TiffTag.ROWSPERSTRIP, 64);

            // Geometria: PixelIsArea (GTRasterType = 1). A origem da malha é o canto superior esquerdo do pixel (0,0).
            tif.SetField((TiffTag)TagModelPixelScale, 3, new[] { grid.CellWidth, grid.CellHeight, 0.0 });
            tif.SetField((TiffTag)TagModelTiepoint, 6, new[]
            {
                0.0, 0.0, 0.0,
                grid.OriginX, grid.OriginY, 0.0
            });

            // GeoKeys para EPSG:4326 geográfico: 4 chaves com o CRS vertical informado; 3 chaves sem ele.
            int vert = grid.VerticalCrsEpsg ?? 0;
            // VerticalCrsEpsg has to fit a ushort GeoKey value. Out-of-range or missing codes fall
            // back to the 3-key directory.
            var directory = vert > 0 && vert < 65535 ? new ushort[]
            {
                1, 1, 0, 4,            // cabeçalho: versão 1, revisão 1.0, 4 chaves
                1024, 0, 1, 2,         // GTModelType = Geographic
                1025, 0, 1, 1,         // GTRasterType = PixelIsArea
                2048, 0, 1, 4326,      // GeographicType = WGS 84
                4096, 0, 1, (ushort)vert  // VerticalCRS = EPSG informado (ex.: 5703 NAVD88)
            } : new ushort[]
            {
                1, 1, 0, 3,            // cabeçalho: versão 1, revisão 1.0, 3 chaves
                1024, 0, 1, 2,         // GTModelType = Geographic
                1025, 0, 1, 1,         // GTRasterType = PixelIsArea
                2048, 0, 1, 4326       // GeographicType = WGS 84
            };
            tif.SetField((TiffTag)TagGeoKeyDirectory, directory.Length, directory);

            var pixels = grid.RawValues; // NaN = nodata
            // One scanline holds Columns float32 values. BlockCopy takes a byte offset, so row y
            // starts at y·Columns·4 bytes.
            var buffer = new byte[grid.Columns * sizeof(float)];
            for (var y = 0; y < grid.Rows; y++)
            {
                Buffer.BlockCopy(pixels, y * grid.Columns * sizeof(float), buffer, 0, buffer.Length);
                if (!tif.WriteScanline(buffer, y))
                    throw new IOException(DemStrings.WriteFailed + path);
            }
            // WriteDirectory is called after every scanline has been written, so the image
            // directory refers to the data just written.
            tif.WriteDirectory();
        }

        /// <summary>Registra uma única vez os tags GeoTIFF usados na escrita, encadeando o extensor de tags anterior.</summary>
        private static void RegisterCustomTags()
        {
            lock (s_tiffLock)
            {
                if (s_tagsRegistered) return;
                s_tagsRegistered = true;
                BitMiracle.LibTiff.Classic.Tiff.TiffExtendProc? parentExtender = null;
                // The previous extender is captured and called after the merge, so extenders
                // registered elsewhere keep working. The flag makes sure this runs only once per
                // process.
                parentExtender = BitMiracle.LibTiff.Classic.Tiff.SetTagExtender(fi =>
                {
                    fi.MergeFieldInfo(new TiffFieldInfo[]
                    {
                        new((TiffTag)TagModelPixelScale, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScaleTag"),
                        new((TiffTag)TagModelTiepoint, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepointTag"),
                        new((TiffTag)TagGeoKeyDirectory, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectoryTag"),
                    }, 3);
                    parentExtender?.Invoke(fi);
                });
            }
        }
    }
}
