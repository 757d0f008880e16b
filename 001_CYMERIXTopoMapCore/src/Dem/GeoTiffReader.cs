using System;
using System.Globalization;
using System.IO;
using BitMiracle.LibTiff.Classic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// Lê MDT em GeoTIFF. Aceita banda única com amostras int8/16/32, uint8/16/32 e
    /// float32/float64 (<c>SampleFormat</c>: UInt=1, Int=2, IEEEFP=3), em faixas ou tiles.
    ///
    /// Sistemas de referência: geográficos e projetados resolvidos pelo código EPSG das chaves
    /// GeoTIFF; um geográfico definido pelo usuário (32767) é identificado pelo datum geodésico
    /// (WGS 84 ou SIRGAS 2000). Unidade linear projetada diferente de metro é rejeitada.
    ///
    /// Geometria: pelo <c>ModelPixelScaleTag</c> + <c>ModelTiepointTag</c>; na sua ausência, pelo
    /// <c>ModelTransformationTag</c> (sem rotação). Em PixelIsPoint a origem é deslocada de meio
    /// pixel para o canto superior esquerdo.
    ///
    /// Nodata: NODATA_VALUE do GDAL quando presente; células com esse valor viram NaN.
    /// </summary>
    public static class GeoTiffReader
    {
        /// <summary>Limite de células aceito na criação da malha ("MDT grande demais") — acima disso, rejeição limpa, não um crash por memória.</summary>
        public const long MaxCells = 60_000_000L;

        // Tags TIFF
        private const int TagModelTiepoint = 33922;
        private const int TagModelTransformation = 34264;
        private const int TagGeoKeyDirectory = 34735;
        private const int TagModelPixelScale = 33550;
        private const int TagGdalNoData = 42113;
        // GeoKeys
        private const int KeyModelType = 1024;
        private const int KeyRasterType = 1025;
        private const int KeyGeographicType = 2048;
        private const int KeyGeodeticDatum = 2050;
        private const int KeyProjectedCs = 3072;
        private const int KeyProjLinearUnits = 3076;
        private const int KeyVerticalCRS = 4096;
        // Valores
        private const int ModelTypeProjected = 1;
        private const int ModelTypeGeographic = 2;
        private const int PixelIsPoint = 2;
        private const int UnknownCode = 32767;
        private const int LinearMeter = 9001;
        // Códigos EPSG
        private const int DatumSirgas2000 = 6674; // SIRGAS 2000
        private const int DatumWgs84 = 6326; // WGS 84

        /// <summary>Trava de thread ao redor da configuração do LibTiff.NET (estática por design da lib).</summary>
        private static readonly object s_tiffLock = new();

        /// <summary>Lê o MDT GeoTIFF no caminho dado. Idempotente e livre de estado.</summary>
        public static ElevationGrid Read(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException(DemStrings.MdtPathNull, nameof(path));
            if (!File.Exists(path))
                throw new DemFormatException(DemStrings.MdtFileNotFound + path);

            // The error handler is global to LibTiff.NET, so swapping it in and restoring it is
            // serialized. The previous handler is restored in finally even when decoding throws.
            lock (s_tiffLock)
            {
                var errors = new ErrorCollector();
                var previous = Tiff.SetErrorHandler(errors);
                try
                {
                    using var tif = Tiff.Open(path, "r");
                    if (tif == null)
                        throw new DemFormatException(DemStrings.CannotRead + Path.GetFileName(path) + errors.Summary());

                    return Decode(tif, path, errors);
                }
                finally
                {
                    Tiff.SetErrorHandler(previous);
                }
            }
        }

        /// <summary>
        /// Lê apenas a sub-janela da malha nativa coberta pelos limites dados: as linhas/colunas
        /// inteiras que interseccionam o retângulo. Raster não geográfico é rejeitado
        /// (<see cref="DemFormatException"/>); janela vazia resulta em <c>null</c>.
        /// </summary>
        internal static ElevationGrid? Read(TiffStream stream, string logicalPath, GeoBounds bounds,
            Action<System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<long, long>>>? onSpans = null)
        {
            if (stream is null) throw new ArgumentNullException(nameof(stream));
            if (bounds is null) throw new ArgumentNullException(nameof(bounds));

            lock (s_tiffLock)
            {
                var errors = new ErrorCollector();
                var previous = Tiff.SetErrorHandler(errors);
                try
                {
                    using var tif = Tiff.ClientOpen(logicalPath, "r", null, stream);
                    if (tif == null)
                        throw new DemFormatException(DemStrings.CannotRead + logicalPath + errors.Summary());

                    return Decode(tif, logicalPath, errors, bounds, onSpans);
                }
                finally
                {
                    Tiff.SetErrorHandler(previous);
                }
            }
        }

        // ------------------------------------------------------------------
        // Pipeline de decodificação
        // ------------------------------------------------------------------

        /// <summary>Decodifica o TIFF já aberto; <paramref name="bounds"/>, se presente, restringe a leitura à janela coberta.</summary>
        private static ElevationGrid? Decode(Tiff tif, string logicalPath, ErrorCollector errors,
            GeoBounds? bounds = null,
            Action<System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<long, long>>>? onSpans = null)
        {
            string name = Path.GetFileName(logicalPath);

            // --- Geometria e amostras ---
            int width = QueryInt(tif, TiffTag.IMAGEWIDTH, 0);
            int height = QueryInt(tif, TiffTag.IMAGELENGTH, 0);
            int channels = QueryInt(tif, TiffTag.SAMPLESPERPIXEL, 1);
            int bits = QueryInt(tif, TiffTag.BITSPERSAMPLE, 1);
            var sampleFormat = (SampleFormat)QueryInt(tif, TiffTag.SAMPLEFORMAT, (int)SampleFormat.UINT);

            if (width < 1 || height < 1)
                throw new DemFormatException(DemStrings.InvalidSize + name);
            // Sem recorte o MaxCells (60 M) vale para o raster inteiro; com recorte, a malha lida é só a
            // sub-janela, checada depois que os índices do retângulo forem resolvidos.
            if (bounds is null && (long)width * height > MaxCells)
                throw new DemFormatException(string.Format(CultureInfo.InvariantCulture,
                    DemStrings.TooBig, width, height));
            if (channels != 1)
                throw new DemFormatException(DemStrings.MultibandUnsupported
                    + channels.ToString() + DemStrings.MultibandAdvice);

            SampleReader? sampleReader = SampleReader.ForFormat(sampleFormat, bits);
            if (sampleReader is null)
                throw new DemFormatException(string.Format(CultureInfo.InvariantCulture,
                    DemStrings.UnsupportedSampleFormat, sampleFormat, bits));

            // --- CRS ---
            GeoKeys keys = GeoKeys.Load(tif);
            RasterCrs crs = ResolveCrs(keys, name);

            // --- Geometria espacial ---
            ReadSpatialGeometry(tif, keys, name, out double originX, out double originTop,
                out double widthPixel, out double heightPixel);

            // --- Nodata ---
            double? gdalNoData = ReadGdalNoData(tif);

            // --- Recorte ---
            int readLeft = 0, readTop = 0, readCols = width, readRows = height;
            // With a clip window, only a geographic raster is accepted, because the bounds are
            // taken as longitude/latitude and compared directly against the raster origin and
            // pixel size.
            if (bounds is not null)
            {
                if (crs.Kind != RasterCrsKind.Geographic)
                    throw new DemFormatException(DemStrings.RasterNotGeographic + name);
                // Índices conservadores sobre a janela nativa: o intervalo de linhas/colunas
                // inteiras que interseccionam o retângulo.
                readLeft = Math.Max(0, (int)Math.Floor((bounds.West - originX) / widthPixel));
                // Rows run downward from originTop, so North gives the first row. For example,
                // originTop 10, North 9.5 and a pixel of 0.25 give readTop = 2.
                readTop = Math.Max(0, (int)Math.Floor((originTop - bounds.North) / heightPixel));
                // Ceiling on the far edges keeps any partly covered row or column. Clamping to
                // width/height stops the window from running past the raster.
                int readRight = Math.Min(width, (int)Math.Ceiling((bounds.East - originX) / widthPixel));
                int readBottom = Math.Min(height, (int)Math.Ceiling((originTop - bounds.South) / heightPixel));
                readCols = readRight - readLeft;
                readRows = readBottom - readTop;
                // A rectangle that misses the raster, or has zero width or height, gives an empty
                // range, and the caller receives null instead of an exception.
                if (readCols <= 0 || readRows <= 0) return null;
                // MaxCells is checked here only for clipped reads, so a small window inside a
                // raster over 60 M cells can still be read.
                if ((long)readCols * readRows > MaxCells)
                    throw new DemFormatException(string.Format(CultureInfo.InvariantCulture,
                        DemStrings.ClippedTooBig, readCols, readRows));
            }

            // --- Valores da janela, por tiles ou por linhas ---
            float[] values = ReadAllValues(tif, width, height, readLeft, readTop, readCols, readRows, sampleReader, gdalNoData, errors, name, onSpans);
            // Origem do bloco lido.
            var grid = new ElevationGrid(readCols, readRows, values, crs,
                originX + readLeft * widthPixel, originTop - readTop * heightPixel, widthPixel, heightPixel);

            // CRS vertical ausente, nulo ou desconhecido (32767) não é informado na malha.
            if (keys.TryGet(KeyVerticalCRS, out int vertCode) && vertCode > 0 && vertCode != UnknownCode)
                grid.VerticalCrsEpsg = vertCode; // metadado informativo

            if (crs.IsSirgas) grid.Warnings.Add(DemStrings.SirgasWarning);
            if (crs.IsNad83) grid.Warnings.Add(DemStrings.Nad83Warning);

            return grid;
        }

        private static RasterCrs ResolveCrs(GeoKeys keys, string name)
        {
            if (!keys.HasKeys) throw new DemFormatException(DemStrings.NoGeoKeys + name);

            keys.TryGet(KeyModelType, out int model);
            if (model == ModelTypeGeographic)
            {
                keys.TryGet(KeyGeographicType, out int geogType);
                // Geográfico definido pelo usuário: identificado pelo datum geodésico.
                if (geogType == UnknownCode && keys.TryGet(KeyGeodeticDatum, out int datum))
                {
                    if (datum == DatumWgs84)
                        return RasterCrs.Wgs84Geographic;
                    if (datum == DatumSirgas2000)
                        return RasterCrs.Sirgas2000Geographic;
                }
                if (RasterCrs.TryFromEpsg(geogType, out var geographicCrs))
                    return geographicCrs;
                throw UnsupportedCsError(geogType, name);
            }
            if (model == ModelTypeProjected)
            {
                keys.TryGet(KeyProjectedCs, out int projcs);
                // Unidade linear informada e diferente de metro: erro explícito, nunca escala silenciosamente errada.
                if (keys.TryGet(KeyProjLinearUnits, out int linearUnits) && linearUnits != LinearMeter)
                    throw new DemFormatException($"{DemStrings.NonMetricUnitPrefix}{linearUnits.ToString()}{DemStrings.NonMetricUnitMiddle}{name}");
                if (RasterCrs.TryFromEpsg(projcs, out var projectedCrs))
                    return projectedCrs;
                throw UnsupportedCsError(projcs, name);
            }
            throw new DemFormatException($"{DemStrings.UnsupportedCsModelPrefix}{model.ToString()}{DemStrings.NonMetricUnitMiddle}{name}");
        }

        private static DemFormatException UnsupportedCsError(int code, string name)
        {
            string what = code is 0 or UnknownCode ? DemStrings.CodeUnknown : DemStrings.CodePrefix + code.ToString();
            return new DemFormatException($"{DemStrings.UnsupportedCsPrefix}{what}{DemStrings.UnsupportedCsMiddle}{name}{DemStrings.UnsupportedCsSuffix}");
        }

        /// <summary>
        /// Geometria espacial a partir do ModelTransformationTag / ModelPixelScale+ModelTiepoint.
        /// Saída: cantos superiores esquerdos (PixelIsArea) e pixels em graus/metros (magnitude).
        /// </summary>
        private static void ReadSpatialGeometry(Tiff tif, GeoKeys keys, string name,
            out double originX, out double originTop, out double widthPixel, out double heightPixel)
        {
            double[]? scale = ReadDoubleArray(tif, TagModelPixelScale);
            double[]? tiepoint = ReadDoubleArray(tif, TagModelTiepoint);

            if (scale is not null && scale.Length >= 2 && tiepoint is not null && tiepoint.Length >= 6)
            {
                widthPixel = scale[0];
                heightPixel = scale[1];
                // The tiepoint maps raster (i,j) to model (X,Y). For example, i = 0, X = -50 and
                // dx = 0.001 give originX = -50. Y grows upward, so j·dy is added back to reach
                // the top.
                originX = tiepoint[3] - tiepoint[0] * widthPixel;     // X_tie - i·dx
                originTop = tiepoint[4] + tiepoint[1] * heightPixel;  // Y_tie + j·dy
            }
            else
            {
                double[]? mt = ReadDoubleArray(tif, TagModelTransformation);
                if (mt is null || mt.Length < 16)
                    throw new DemFormatException(DemStrings.NoTransformationOrPixelScale + name);
                // Any nonzero shear or rotation term is rejected, because the grid model has no
                // rotation.
                if (Math.Abs(mt[1]) > 1e-12 || Math.Abs(mt[4]) > 1e-12)
                    throw new DemFormatException(DemStrings.RotatedGeoTiff + name);
                widthPixel = mt[0];
                heightPixel = -mt[5]; // dy do ModelTransformation é negativa em imagem normal
                originX = mt[3];
                originTop = mt[7];
            }

            // Pixel nulo, negativo ou indefinido é rejeitado.
            if (!(widthPixel > 0) || !(heightPixel > 0))
                throw new DemFormatException(DemStrings.PixelNotPositive + name + ".");

            if (keys.TryGet(KeyRasterType, out int rasterType) && rasterType == PixelIsPoint)
            {
                // Referencial do motor = nós: os nós são as quinas dos pixels. O ModelTiepoint é o centro do pixel (0,0) nesse caso; deslocar meio pixel para a origem (canto superior esquerdo).
                originX -= widthPixel / 2.0;
                originTop += heightPixel / 2.0;
            }
        }

        private static double? ReadGdalNoData(Tiff tif)
        {
            FieldValue[]? fields = tif.GetField((TiffTag)TagGdalNoData);
            if (fields is null) return null;
            // O campo é ASCII (string) no geral; aceita também bytes.
            string? text = null;
            foreach (FieldValue f in fields)
            {
                if (f.Value is string s) text = s;
                else if (f.Value is byte[] b) text = System.Text.Encoding.ASCII.GetString(b);
            }
            if (text is null) return null;
            text = text.Trim('\0', ' ');
            // GDAL writes "nan" for a NaN no-data value. That case makes the reader disable the
            // no-data equality test.
            if (text.Equals("nan", StringComparison.OrdinalIgnoreCase)) return double.NaN;
            if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double v))
                return null; // formato inesperado: sem nodata
            return v;
        }

        /// <param name="onSpans">Se informado, recebe (antes de decodificar qualquer tile) os pares (deslocamento, tamanho) de cada tile presente que intersecta a janela lida.</param>
        private static float[] ReadAllValues(Tiff tif, int width, int height, int left, int top, int cols, int rows,
            SampleReader sampleReader, double? gdalNoData, ErrorCollector errors, string name,
            Action<System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<long, long>>>? onSpans = null)
        {
            var ctx = new DecodeContext(sampleReader, gdalNoData);
            // The size is computed in long so cols*rows cannot overflow int. MaxCells keeps it
            // below the array limit.
            var values = new float[(long)cols * rows];

            if (tif.IsTiled())
            {
                int w = QueryInt(tif, TiffTag.TILEWIDTH, 0);
                int h = QueryInt(tif, TiffTag.TILELENGTH, 0);
                if (w < 1 || h < 1)
                    throw new DemFormatException(DemStrings.InvalidSize + name);
                var buf = new byte[tif.TileSize()];
                // Primeiro tile que intersecta a ROI (retângulo alinhado ao passo dos tiles).
                int tileLeft = (left / w) * w, tileTop = (top / h) * h;
                // Offsets/contagens dos tiles: offset ou contagem zero = tile ausente.
                long[]? offsets = QueryLongs(tif, TiffTag.TILEOFFSETS);
                long[]? counts = QueryLongs(tif, TiffTag.TILEBYTECOUNTS);
                // The spans callback runs before any tile is decoded and lists only tiles that
                // exist in the file. A tile index beyond the offsets array is left out.
                if (onSpans is not null && offsets is not null && counts is not null)
                {
                    var spans = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<long, long>>();
                    for (int ty = tileTop; ty < top + rows; ty += h)
                        for (int tx = tileLeft; tx < left + cols; tx += w)
                        {
                            int t = tif.ComputeTile(tx, ty, 0, 0);
                            if (t < offsets.Length && !IsMissingTile(t, offsets, counts))
                                spans.Add(new System.Collections.Generic.KeyValuePair<long, long>(offsets[t], counts[t]));
                        }
                    onSpans(spans);
                }
                for (int ty = tileTop; ty < top + rows; ty += h)
                {
                    for (int tx = tileLeft; tx < left + cols; tx += w)
                    {
                        // A tile with a zero offset or zero byte count is never read, and all of
                        // its cells become NaN.
                        bool noTile = IsMissingTile(tif.ComputeTile(tx, ty, 0, 0), offsets, counts);
                        if (!noTile && tif.ReadTile(buf, 0, tx, ty, 0, 0) < 0)
                            throw ReadFailure(name, errors);
                        // Tiles at the right and bottom edges can extend past the image. The row
                        // and column ranges are clipped both to the raster and to the window.
                        int rr0 = Math.Max(ty, top), rr1 = Math.Min(Math.Min(ty + h, height), top + rows);
                        int cc0 = Math.Max(tx, left), cc1 = Math.Min(Math.Min(tx + w, width), left + cols);
                        for (int rr = rr0; rr < rr1; rr++)
                        {
                            // Subtracting left makes values[base0 + cc] index the output row with
                            // an absolute column cc. The same trick appears in the tile-row base
                            // on the next line and in the strip branch.
                            long base0 = (long)(rr - top) * cols - left;
                            int tileRowBase = (rr - ty) * w - tx;
                            for (int cc = cc0; cc < cc1; cc++)
                                values[base0 + cc] = noTile ? float.NaN : ctx.Decode(buf, tileRowBase + cc);
                        }
                    }
                }
            }
            else
            {
                // Faixas: leitura linha a linha da janela.
                var buf = new byte[tif.ScanlineSize()];
                for (int rr = top; rr < top + rows; rr++)
                {
                    if (!tif.ReadScanline(buf, rr))
                        throw ReadFailure(name, errors);
                    long baseRow = (long)(rr - top) * cols - left;
                    for (int cc = left; cc < left + cols; cc++)
                        values[baseRow + cc] = ctx.Decode(buf, cc);
                }
            }
            return values;
        }

        /// <summary>Tile ausente no arquivo: offset ou contagem de bytes zero; suas células viram nodata.</summary>
        private static bool IsMissingTile(int tile, long[]? offsets, long[]? counts)
            => offsets is not null && counts is not null && tile < counts.Length && (counts[tile] == 0 || offsets[tile] == 0);

        private static long[]? QueryLongs(Tiff tif, TiffTag tag)
        {
            FieldValue[]? fields = tif.GetField(tag);
            if (fields is null) return null;
            foreach (FieldValue f in fields)
                if (f.Value is Array) return f.TolongArray();
            return null;
        }

        private static DemFormatException ReadFailure(string name, ErrorCollector errors)
            => new DemFormatException(DemStrings.ReadFailedPrefix + name + DemStrings.ReadFailedMiddle + errors.Summary());

        private static int QueryInt(Tiff tif, TiffTag tag, int fallback)
        {
            FieldValue[]? fields = tif.GetField(tag);
            if (fields is null || fields.Length == 0) return fallback;
            return fields[0].ToInt();
        }

        private static double[]? ReadDoubleArray(Tiff tif, int tag)
        {
            FieldValue[]? fields = tif.GetField((TiffTag)tag);
            if (fields is null) return null;
            foreach (FieldValue f in fields)
                if (f.Value is Array) return f.ToDoubleArray();
            return null;
        }

        // ------------------------------------------------------------------
        // Decodificação de amostras
        // ------------------------------------------------------------------

        /// <summary>Valor da amostra como float32; nodata do GDAL → NaN.</summary>
        private static float ToFloat(double v, ref DecodeContext ctx)
        {
            float f = (float)v;
            // The comparison is done after the float32 cast, so a double no-data value matches
            // samples that round to the same float.
            if (ctx.HasGdalNoData && f == ctx.GdalNoData) return float.NaN;
            return f;
        }

        // ------------------------------------------------------------------
        // GeoKeys e helpers de tags
        // ------------------------------------------------------------------

        /// <summary>Decodificador de amostra: delega para o <see cref="SampleReader"/> e aplica nodata.</summary>
        private struct DecodeContext
        {
            private readonly SampleReader _reader;
            internal bool HasGdalNoData;
            internal float GdalNoData;

            internal DecodeContext(SampleReader reader, double? gdalNoData)
            {
                _reader = reader;
                // A NaN no-data value turns off the equality test, since NaN never equals itself.
                // NaN samples still stay NaN.
                HasGdalNoData = gdalNoData.HasValue && !double.IsNaN(gdalNoData.Value);
                GdalNoData = gdalNoData.HasValue ? (float)gdalNoData.Value : float.NaN;
            }

            internal float Decode(byte[] buf, int p)
            {
                return ToFloat(_reader.Read(buf, p), ref this);
            }
        }

        /// <summary>Coletor de mensagens do manipulador de erros do LibTiff.NET (ignora avisos).</summary>
        private sealed class ErrorCollector : TiffErrorHandler
        {
            private readonly System.Collections.Generic.List<string> _errors = new();

            public override void ErrorHandler(Tiff tif, string method, string format, params object?[]? args)
            {
                _errors.Add(Format(format, args));
            }

            public override void WarningHandler(Tiff tif, string method, string format, params object?[]? args)
            {
                // Avisos são informes do LibTiff.NET; o MDT não os exibe.
            }

            /// <summary>Texto com o(s) erro(s) do LibTiff.NET — sem erro registrado, resultado vazio.</summary>
            public string Summary() => _errors.Count == 0
                ? string.Empty
                : DemStrings.ErrorSummaryPrefix + string.Join(DemStrings.ErrorSeparator, _errors);

            private static string Format(string format, object?[]? args)
            {
                try
                {
                    return args is { Length: > 0 }
                        ? string.Format(CultureInfo.InvariantCulture, format, args)
                        : format;
                }
                catch (FormatException)
                {
                    return format;
                }
            }
        }

        /// <summary>Decodificador de amostra pelo índice da amostra no buffer; formatos não suportados resultam em <see cref="ForFormat"/> = null.</summary>
        private sealed class SampleReader
        {
            private readonly Func<byte[], int, double> _read;

            private SampleReader(Func<byte[], int, double> read)
            {
                _read = read;
            }

            internal double Read(byte[] buffer, int index) => _read(buffer, index);

            internal static SampleReader? ForFormat(SampleFormat format, int bits)
            {
                switch (format)
                {
                    case SampleFormat.INT:
                        switch (bits)
                        {
                            case 8: return new SampleReader((b, i) => (sbyte)b[i]);
                            // The sample index is scaled by the byte width. BitConverter uses
                            // machine byte order, which matches what LibTiff returns after
                            // swapping.
                            case 16: return new SampleReader((b, i) => BitConverter.ToInt16(b, i * 2));
                            case 32: return new SampleReader((b, i) => BitConverter.ToInt32(b, i * 4));
                        }
                        break;
                    case SampleFormat.UINT:
                        switch (bits)
                        {
                            case 8: return new SampleReader((b, i) => b[i]);
                            case 16: return new SampleReader((b, i) => BitConverter.ToUInt16(b, i * 2));
                            case 32: return new SampleReader((b, i) => BitConverter.ToUInt32(b, i * 4));
                        }
                        break;
                    case SampleFormat.IEEEFP:
                        switch (bits)
                        {
                            case 32: return new SampleReader((b, i) => BitConverter.ToSingle(b, i * 4));
                            case 64: return new SampleReader((b, i) => BitConverter.ToDouble(b, i * 8));
                        }
                        break;
                }
                return null;
            }
        }

        /// <summary>GeoKeys: IDs de chave GeoTIFF do diretório (ModelType, códigos EPSG, unidades).</summary>
        private sealed class GeoKeys
        {
            private readonly System.Collections.Generic.Dictionary<int, int> _values = new();

            internal bool HasKeys => _values.Count > 0;

            internal bool TryGet(int key, out int value) => _values.TryGetValue(key, out value);

            /// <summary>Lê o GeoKeyDirectoryTag: [3] = nº de chaves; cada chave ocupa 4 entradas {ID, Location, Count, Value}; só as chaves com valor inline (Location = 0) são guardadas.</summary>
            internal static GeoKeys Load(Tiff tif)
            {
                var keys = new GeoKeys();
                FieldValue[]? geoFields = tif.GetField((TiffTag)TagGeoKeyDirectory);
                if (geoFields is null) return keys;

                ushort[]? directory = null;
                foreach (FieldValue f in geoFields)
                    if (f.Value is Array) directory = f.ToUShortArray();
                if (directory is null || directory.Length < 4) return keys;

                // directory[3] = NumberOfKeys; cada chave ocupa 4 entradas {ID, Location, Count, Value}.
                int count = directory[3];
                // The loop stops at the array end even if NumberOfKeys claims more keys, so a
                // truncated directory cannot index out of range.
                for (int i = 0; i < count && 4 + i * 4 + 3 < directory.Length; i++)
                {
                    int offset = 4 + i * 4;
                    int key = directory[offset];
                    ushort loc = directory[offset + 1];
                    int value = directory[offset + 3];
                    // Keys stored in other tags (Location ≠ 0) are skipped, so TryGet reports them
                    // as absent.
                    if (loc == 0) keys._values[key] = value; // valor inline
                }
                return keys;
            }
        }
    }
}
