using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace CYMERIX.TopoMap.Core.Updates
{
    /// <summary>
    /// Firma y lectura del manifiesto de actualizaciones de TopoMap.
    /// Nunca se acepta un manifiesto cuya firma no verifique.
    /// </summary>
    public static class UpdateFeed
    {
        /// <summary>Devuelve la página concreta que enseña esta actualización, o la de descargas si no trae una válida.</summary>
        public static string PageOf(UpdateManifest manifest)
        {
            // Only a page under BaseUrl is returned, so a manifest cannot send the user to an
            // arbitrary site; otherwise the download page is used.
            if (manifest == null ||
                string.IsNullOrWhiteSpace(manifest.Page) ||
                !manifest.Page.StartsWith(BaseUrl, StringComparison.OrdinalIgnoreCase))
                return DownloadPage;
            return manifest.Page;
        }

        /// <summary>Raíz web del producto: las direcciones del manifiesto deben colgar de aquí.</summary>
        public const string BaseUrl = "https://www.vendor.example/topomap/";

        /// <summary>Página de descargas que se abre cuando el manifiesto no trae una página válida.</summary>
        public const string DownloadPage = "https://www.vendor.example/";

        /// <summary>Con <c>false</c> la búsqueda de actualizaciones se omite por completo.</summary>
        public static bool IsConfigured => !string.IsNullOrWhiteSpace(Strings.Default.ConfiguredFeedUrl());

        /// <summary>
        /// Firma el manifiesto y devuelve el <c>update.json</c> listo para publicar.
        /// </summary>
        public static string Sign(UpdateManifest manifest, string publicX, string publicY, string privateD)
        {
            if (manifest == null) throw new ArgumentNullException(nameof(manifest));
            // The version is checked before signing, so a feed that Read would reject is never
            // published.
            if (!Version.TryParse(manifest.Version, out _))
                throw new ArgumentException(Strings.Default.InvalidVersionMessage() + manifest.Version);

            if (string.IsNullOrWhiteSpace(manifest.Url) || !manifest.Url.StartsWith(BaseUrl, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(Strings.Default.InvalidUrlMessage());

            // Se firman los bytes EXACTOS que se escriben.
            byte[] bytes = ToBytes(manifest);
            // The signature covers the serialized bytes, not the object, so the reader must verify
            // those same bytes before parsing them.
            byte[] signature = ManifestSignature.Sign(bytes, publicX, publicY, privateD);
            return Strings.Default.EnvelopeStart()
                + ManifestSignature.Encode(bytes)
                + Strings.Default.EnvelopeMiddle()
                + ManifestSignature.Encode(signature)
                + Strings.Default.EnvelopeEnd();
        }

        /// <summary>
        /// Lee un <c>update.json</c> y verifica su firma. Si el formato, la firma, <c>product</c> o
        /// <c>version</c> no cuadran, lanza <see cref="UpdateException"/>: no se aceptan sus datos.
        /// </summary>
        public static UpdateManifest Read(string text, string publicX = null, string publicY = null)
        {
            SignedEnvelope wire;
            try
            {
                // A null text becomes an empty stream, which the serializer rejects and which ends
                // up as an UpdateException.
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text ?? string.Empty)))
                    wire = new DataContractJsonSerializer(typeof(SignedEnvelope)).ReadObject(stream) as SignedEnvelope;
            }
            catch (SerializationException ex)
            {
                throw new UpdateException(Strings.Default.MalformedJsonMessage(), ex);
            }
            byte[] manifestBytes, signature;
            try
            {
                // A missing field decodes as empty, so an envelope without a manifest fails the
                // length check below instead of throwing a null error.
                manifestBytes = ManifestSignature.Decode(wire?.Manifest ?? string.Empty);
                signature = ManifestSignature.Decode(wire?.Signature ?? string.Empty);
            }
            catch (FormatException ex)
            {
                throw new UpdateException(Strings.Default.MalformedEncodingMessage(), ex);
            }
            // An empty manifest is rejected even if some signature would verify over it.
            if (manifestBytes.Length == 0 || !ManifestSignature.Verify(manifestBytes, signature, publicX, publicY))
                throw new UpdateException(Strings.Default.BadSignatureMessage());

            // Los datos se leen de los mismos bytes que se acaban de verificar.
            {
                UpdateManifest manifest;
                try
                {
                    // It parses the verified bytes themselves, never a second copy of the text, so
                    // what is checked is what is used.
                    using (MemoryStream stream = new MemoryStream(manifestBytes))
                        manifest = new DataContractJsonSerializer(typeof(UpdateManifest)).ReadObject(stream) as UpdateManifest;
                }
                catch (SerializationException ex)
                {
                    throw new UpdateException(Strings.Default.MalformedJsonMessage(), ex);
                }
                // A validly signed manifest is still refused if it names another product or
                // carries an unparseable version.
                if (manifest == null ||
                    manifest.Product != "TopoMap" ||
                    !Version.TryParse(manifest.Version, out _))
                    throw new UpdateException(Strings.Default.InvalidManifestMessage());

                return manifest;
            }
        }

        /// <summary>Dirección del <c>update.json</c> publicado.</summary>
        public static string FeedUrl => Strings.Default.FeedUrl();

        /// <summary>Versión de este ensamblado, en tres componentes.</summary>
        public static string CurrentVersion => typeof(UpdateFeed).Assembly.GetName().Version?.ToString(3) ?? Strings.Default.UnknownVersion();

        /// <summary>
        /// <c>true</c> si <paramref name="candidate"/> es estrictamente más reciente que
        /// <paramref name="current"/>.
        /// </summary>
        public static bool IsNewer(string candidate, string current)
        {
            Version candidateVersion, currentVersion;
            // Any unparseable version on either side counts as not newer, so a broken value never
            // offers an update.
            return Version.TryParse(candidate, out candidateVersion) && Version.TryParse(current, out currentVersion) && Stable(candidateVersion) > Stable(currentVersion);
        }

        /// <summary>
        /// Pone a 0 los componentes que faltan, para que 1.2 y 1.2.0.0 se comparen como iguales.
        /// </summary>
        private static Version Stable(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision));
        }

        /// <summary>SHA-256 de <paramref name="path"/>, en minúsculas y sin guiones.</summary>
        public static string Sha256Of(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace(Strings.Default.HexSeparator(), string.Empty).ToLowerInvariant();
        }

        /// <summary>LOS BYTES EXACTOS del manifiesto.</summary>
        internal static byte[] ToBytes(UpdateManifest manifest)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(UpdateManifest)).WriteObject(stream, manifest);
                // The signer and the reader must use the same serializer and contract, or the
                // signed bytes would not match what gets parsed.
                return stream.ToArray();
            }
        }

        [DataContract]
        private sealed class SignedEnvelope
        {
            [DataMember(Name = "manifest")] public string Manifest { get; set; }
            [DataMember(Name = "signature")] public string Signature { get; set; }
        }
    }
}
