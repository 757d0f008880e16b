using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>Error de la descarga de OpenTopography, con su tipo y el estado HTTP si lo hubo.</summary>
public sealed class OpenTopographyException : Exception
{
    private readonly OpenTopographyErrorKind kind;
    private readonly int? httpStatus;

    public OpenTopographyException(
        OpenTopographyErrorKind kind, string message, int? httpStatus = null, Exception? inner = null)
        : base(message, inner)
    {
        this.kind = kind;
        this.httpStatus = httpStatus;
    }

    public OpenTopographyErrorKind Kind => kind;

    public int? HttpStatus => httpStatus;
}

/// <summary>
/// Cliente de la API de DEMs de OpenTopography (globaldem). La clave es obligatoria y se
/// recibe por parámetro: este cliente no conoce dónde se guarda ni cómo se introduce, y no
/// muestra diálogos modales.
/// </summary>
public sealed class OpenTopographyClient : IDisposable
{
    /// <summary>
    /// Takes the first "error" or "message" string value from a JSON body. Singleline lets the
    /// detail span line breaks.
    /// </summary>
    private static readonly Regex ErrorDetailRegex = new(
        "\"(?:error|message)\"\\s*:\\s*\"(?<detail>.*?)\"",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    public const string GlobalDemUrl = "https://portal.opentopography.org/API/globaldem";

    // Un único HttpClient por proceso (reutilizarlo evita agotar los sockets), creado al
    // primer uso: construirlo en el tipo estático hacía que cargar cualquier runtime —hasta
    // en pruebas que no hacen ninguna petición— abriera un pool y un descubrimiento de
    // proxy del sistema para nada.
    private static readonly Lazy<HttpClient> SharedHttp = new(CreateHttpClient);

    private readonly HttpClient http;
    private readonly bool ownsHttp;
    internal const string MissingApiKeyMessage =
        "Falta la API key de OpenTopography. Consíguela gratis en https://portal.opentopography.org " +
        "(myOpenTopo → Request API key).";

    /// <summary>
    /// Every default instance shares one process-wide client, which is created lazily on first use.
    /// </summary>
    public OpenTopographyClient()
        : this(SharedHttp.Value, ownsHttp: false)
    {
    }

    /// <summary>Para pruebas: inyecta el cliente HTTP (por ejemplo uno simulado).</summary>
    public OpenTopographyClient(HttpClient http) : this(http, ownsHttp: false)
    {
    }

    private OpenTopographyClient(HttpClient http, bool ownsHttp)
    {
        this.http = http ?? throw new ArgumentNullException(nameof(http));
        this.ownsHttp = ownsHttp;
    }

    /// <summary>Construye la URL de OpenTopography para la caja ya publicada (sin llamar a la red).</summary>
    public static Uri BuildRequestUri(string demType, GeoBounds bounds, string apiKey)
    {
        if (string.IsNullOrWhiteSpace(demType))
        {
            throw new ArgumentException("Se requiere el tipo de DEM.", nameof(demType));
        }

        if (bounds is null)
        {
            throw new ArgumentNullException(nameof(bounds));
        }

        var invariant = System.Globalization.CultureInfo.InvariantCulture;
        var url = new System.Text.StringBuilder(192);
        url.Append(GlobalDemUrl)
            .Append("?demtype=").Append(Uri.EscapeDataString(demType))
            .Append("&south=").Append(bounds.South.ToString("R", invariant))
            .Append("&north=").Append(bounds.North.ToString("R", invariant))
            .Append("&west=").Append(bounds.West.ToString("R", invariant))
            .Append("&east=").Append(bounds.East.ToString("R", invariant))
            .Append("&outputFormat=GTiff")
            .Append("&API_Key=").Append(Uri.EscapeDataString(apiKey ?? string.Empty));

        return new Uri(url.ToString());
    }

    /// <summary>
    /// Descarga la caja ya publicada. <paramref name="progress"/> informa de los bytes recibidos
    /// (y del total cuando el servidor manda Content-Length). Una cancelación deja el error
    /// visible del usuario y limpia el archivo temporal junto a <paramref name="destinationPath"/>.
    /// </summary>
    public async Task DownloadAsync(
        string demType,
        GeoBounds bounds,
        string apiKey,
        string destinationPath,
        IProgress<DownloadProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            throw new OpenTopographyException(OpenTopographyErrorKind.MissingApiKey, MissingApiKeyMessage);
        }

        if (string.IsNullOrWhiteSpace(destinationPath))
        {
            throw new ArgumentException("Hay que indicar el archivo de destino.", nameof(destinationPath));
        }

        // The trimmed key is used for both the request and every sanitisation. This keeps the text
        // that gets redacted identical to the key that was sent.
        Uri requestUri = BuildRequestUri(demType, bounds, apiKey.Trim());
        // The download goes to a sibling .part file, so destinationPath only ever receives a body
        // that passed the GeoTIFF check.
        string temporaryPath = destinationPath + ".part";
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationPath))!);

        try
        {
            // ResponseHeadersRead streams the body straight to disk instead of buffering the whole
            // DEM in memory first.
            using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri))
            using (HttpResponseMessage response = await http
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false))
            {
                int status = (int)response.StatusCode;
                // OpenTopography answers 204 when the box has no coverage. This is checked before
                // the success test, because 204 counts as a success status.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    throw new OpenTopographyException(
                        OpenTopographyErrorKind.NoData,
                        $"OpenTopography no tiene datos {demType} sobre el área indicada.",
                        status);
                }

                if (!response.IsSuccessStatusCode)
                {
                    // La respuesta de OpenTopography trae normalmente un JSON con la descripción del
                    // fallo (por ejemplo «Access to RESTful API now requires an API key…»), y sin
                    // leerla el mensaje era el genérico de estado sin más detalle.
                    string body = await ReadResponseBodyAsync(response).ConfigureAwait(false);
                    throw CreateHttpError(status, SummarizeErrorBody(body), apiKey.Trim());
                }

                // Content-Length may be missing, so the progress total may be null and consumers
                // must accept that.
                long? total = response.Content.Headers.ContentLength;
                using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var target = new FileStream(
                    temporaryPath, FileMode.Create, FileAccess.Write, FileShare.None,
                    bufferSize: 81_920, useAsync: true))
                {
                    var buffer = new byte[81_920];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)
                               .ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                        received += read;
                        progress?.Report(new DownloadProgress(received, total));
                    }
                }
            }

            // OpenTopography devuelve errores HTTP 200 con un JSON dentro; sin esta comprobación
            // la aplicación acababa pasándole una página de error al lector y culpándolo de ello.
            VerifyGeoTiffContent(temporaryPath, apiKey.Trim());

            // File.Move fails when the target exists on .NET Standard 2.0, so the old file is
            // deleted first.
            if (File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }
            File.Move(temporaryPath, destinationPath);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            CleanUpTemporary(temporaryPath);
            throw;
        }
        catch (OperationCanceledException cancellation)
        {
            CleanUpTemporary(temporaryPath);
            throw new OpenTopographyException(
                OpenTopographyErrorKind.Timeout, "La descarga ha superado el tiempo de espera.", inner: cancellation);
        }
        catch (HttpRequestException network)
        {
            CleanUpTemporary(temporaryPath);
            throw new OpenTopographyException(
                OpenTopographyErrorKind.Network, "No se ha podido contactar con OpenTopography.", inner: network);
        }
        catch
        {
            CleanUpTemporary(temporaryPath);
            throw;
        }
    }

    /// <summary>
    /// Traduce una respuesta HTTP fallida al tipo de error correspondiente, con el detalle del
    /// servidor ya sin la clave.
    /// </summary>
    internal static OpenTopographyException CreateHttpError(int status, string? detail, string? apiKey)
    {
        // The key is removed before any matching or message building, so no branch below can echo
        // it.
        string? sanitized = Sanitize(detail, apiKey);
        string lower = (sanitized ?? string.Empty).ToLowerInvariant();
        // Order matters: the message text is tested before the status code. A rate-limit or
        // missing-key detail wins over the generic 401/403/4xx classification.
        if (lower.Contains("rate limit"))
        {
            return new OpenTopographyException(
                OpenTopographyErrorKind.RateLimitReached,
                "OpenTopography ha rechazado la petición por el límite de uso (" + sanitized +
                "). Vuelve a intentarlo más tarde.",
                status);
        }

        if (lower.Contains("requires an api key"))
        {
            return new OpenTopographyException(OpenTopographyErrorKind.MissingApiKey, MissingApiKeyMessage, status);
        }

        if (status == 401 && lower.Contains("invalid"))
        {
            return new OpenTopographyException(
                OpenTopographyErrorKind.InvalidApiKey, "La API key de OpenTopography no es válida.", status);
        }

        if (status == 401 || status == 403)
        {
            return new OpenTopographyException(
                OpenTopographyErrorKind.Unauthorized,
                "OpenTopography ha denegado el acceso: " + DetailOrStatus(sanitized, status),
                status);
        }

        if (status >= 400 && status < 500)
        {
            return new OpenTopographyException(
                OpenTopographyErrorKind.BadRequest,
                "OpenTopography ha rechazado la petición: " + DetailOrStatus(sanitized, status),
                status);
        }

        return new OpenTopographyException(
            OpenTopographyErrorKind.ServerError,
            "El servidor de OpenTopography ha respondido " + status.ToString() + "." +
            (string.IsNullOrEmpty(sanitized) ? string.Empty : " " + sanitized),
            status);
    }

    /// <summary>
    /// La respuesta debe ser un GeoTIFF real: un TIFF puro (II*.\0 o MM.\0\*) o uno con Cloud
    /// Optimized GeoTIFF (BigTIFF, II+.\0 o MM.\0+). Cualquier otra cosa —normalmente el JSON
    /// de error de OpenTopography servido con HTTP 200— se rechaza antes de dejarla en su sitio.
    /// </summary>
    private static void VerifyGeoTiffContent(string path, string? apiKey)
    {
        // Only the first four bytes are examined. A file shorter than four bytes fails the check.
        byte[] magic = new byte[4];
        int read;
        using (FileStream stream = File.OpenRead(path))
        {
            read = stream.Read(magic, 0, magic.Length);
        }

        // Byte order mark II or MM, followed by version 42 (classic TIFF) or 43 (BigTIFF) in the
        // matching byte order.
        bool tiff = read == 4 && (
            magic[0] == (byte)'I' && magic[1] == (byte)'I' && (magic[2] == 42 || magic[2] == 43) && magic[3] == 0 ||
            magic[0] == (byte)'M' && magic[1] == (byte)'M' && magic[2] == 0 && (magic[3] == 42 || magic[3] == 43));
        if (tiff)
        {
            return;
        }

        // No es un TIFF: la descarga ha traído un documento de error. OpenTopography suele
        // servirlo como JSON, aunque sea con código 200 («Access to RESTful API now requires
        // an API key…»), y también puede ser HTML o texto plano. Se muestra y no se guarda.
        string preview;
        // At most 2000 characters are decoded, which is enough for an error document without
        // reading a large body into memory.
        using (var reader = new StreamReader(path))
        {
            var text = new char[2000];
            int count = reader.Read(text, 0, text.Length);
            preview = new string(text, 0, count);
        }

        string? detail = Sanitize(SummarizeErrorBody(preview), apiKey);
        string suffix = string.IsNullOrEmpty(detail) ? string.Empty : $": {detail}";
        throw new OpenTopographyException(
            OpenTopographyErrorKind.InvalidResponse,
            $"La descarga de OpenTopography no es un GeoTIFF{suffix}");
    }

    /// <summary>
    /// Read failures yield an empty string, so the HTTP error is still reported with its status
    /// rather than masked by a read exception.
    /// </summary>
    private static async Task<string> ReadResponseBodyAsync(HttpResponseMessage response)
    {
        try
        {
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false) ?? string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// OpenTopography devuelve sus errores como un JSON (o, según el caso, HTML), y sin esto
    /// el técnico solo veía «El servidor ha respondido 401», que no le dice absolutamente
    /// nada. El mensaje que manda el propio servidor da para distinguir un problema de clave
    /// de uno de pago.
    /// </summary>
    internal static string SummarizeErrorBody(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return string.Empty;
        }

        Match match = ErrorDetailRegex.Match(body);
        // Without a JSON match, the whole body (for example HTML or plain text) is used as the
        // detail.
        string text = match.Success ? match.Groups["detail"].Value : body!;
        text = WebUtility.HtmlDecode(text).Trim();
        if (text.StartsWith("Error:", StringComparison.OrdinalIgnoreCase))
        {
            // 6 is the length of "Error:".
            text = text.Substring(6).Trim();
        }

        // Detail is capped at 300 characters plus an ellipsis, to keep messages readable.
        return text.Length <= 300 ? text : text.Substring(0, 300) + "…";
    }

    /// <summary>Quita la clave del texto antes de mostrarlo: nada debe terminar impreso.</summary>
    internal static string? Sanitize(string? text, string? apiKey)
    {
        // Null or empty text, or an empty key, is returned as is. Replace would throw on an empty
        // key.
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(apiKey))
        {
            return text;
        }

        return text!.Replace(apiKey, "[API key]");
    }

    private static string DetailOrStatus(string? detail, int status)
    {
        return !string.IsNullOrEmpty(detail) ? detail! : "HTTP " + status.ToString();
    }

    private static void CleanUpTemporary(string temporaryPath)
    {
        try
        {
            if (File.Exists(temporaryPath))
            {
                File.Delete(temporaryPath);
            }
        }
        catch (IOException)
        {
            // Un temporal que no se borra no debe tapar el error original de la descarga.
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    private static HttpClient CreateHttpClient()
    {
        var client = new HttpClient(new ServiceRedirect())
        {
            // Las descargas LIDAR de un proyecto caben sobradamente en cinco minutos.
            Timeout = TimeSpan.FromMinutes(5)
        };
        // The version is reduced to three parts, or "0" if the assembly has none, to build the
        // User-Agent.
        string version = typeof(OpenTopographyClient).Assembly.GetName().Version?.ToString(3) ?? "0";
        client.DefaultRequestHeaders.UserAgent.ParseAdd("CYMERIX-TopoMap-Core/" + version);
        return client;
    }

    /// <summary>
    /// The client is disposed only when this instance owns it. Both public constructors pass false,
    /// so the shared or injected client is never disposed here.
    /// </summary>
    public void Dispose()
    {
        if (ownsHttp)
        {
            http.Dispose();
        }
    }
}

/// <summary>Avance de una descarga: bytes ya recibidos y total cuando el servidor lo anuncia.</summary>
public readonly struct DownloadProgress
{
    public DownloadProgress(long bytesReceived, long? totalBytes)
    {
        BytesReceived = bytesReceived;
        TotalBytes = totalBytes;
    }

    public long BytesReceived { get; }

    public long? TotalBytes { get; }
}
