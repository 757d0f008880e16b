using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CYMERIX.TopoMap.Core.Licensing {
    /// <summary>
    /// Verifica que los assemblies del paquete sigan coincidiendo con el manifiesto firmado.
    /// Si algo fue modificado, el add-in funciona como Free (Ley 2).
    /// </summary>
    static class PackageIntegrity {
        public const string ManifestFileName = "integridad.json";
        public const string TamperedMessage = "Los archivos de TopoMap fueron modificados, así que funciona como Free. Reinstálalo desde https://www.topomap.example/.";
        /// <summary>
        /// Verification runs once, lazily, against the folder of this assembly, and without licence
        /// data, so email and machine are null.
        /// </summary>
        readonly static Lazy<string> _status = new Lazy<string>(() => Verify(Path.GetDirectoryName(typeof(PackageIntegrity).Assembly.Location)));
        public static string Status
      => _status.Value;

        /// <summary>Los tres assemblies que componen el paquete.</summary>
        public static readonly string[] AssemblyNames = new[] { fh.gu.al(), fh.gu.aM(), fh.gu.am() };
        private const bool CheckEnabled = true;

        /// <summary>
        /// Calcula los SHA-256 de los assemblies y escribe el manifiesto firmado en la
        /// carpeta indicada.
        /// </summary>
        public static void WriteManifest(string folder, string email, string machine, string at)
        {
            // The signed content is the fingerprint text itself. Verify compares that text against
            // a fingerprint it recomputes.
            var integrity = Encoding.UTF8.GetBytes(ComputeFingerprint(folder));
            byte[] tag = D.A(integrity, email, machine, at);
            File.WriteAllText(Path.Combine(folder, fh.gu.aI()), fh.gu.L()
                + D.A(integrity) + fh.gu.l() + D.A(tag) + fh.gu.M());
        }

        /// <summary>
        /// Devuelve <c>null</c> si el paquete es autentico, o el motivo si no lo es o si falta
        /// el manifiesto. <paramref name="email"/> y <paramref name="machine"/> son la licencia
        /// activa con la que se comprueba la firma.
        /// </summary>
        public static string Verify(string folder, string email = null, string machine = null)
        {
            try {
                // A null folder becomes an empty string so that Combine does not throw.
                string path = Path.Combine(folder ?? string.Empty, fh.gu.aI());
                if (!File.Exists(path)) return fh.gu.ai();

                string text = File.ReadAllText(path);
                var integrity = D.a(ReadField(text, fh.gu.j()));
                byte[] tag = D.a(ReadField(text, fh.gu.aJ()));
                // An empty fingerprint or a tag that does not match fails before any hashing is
                // done.
                if (integrity.Length == 0 || !D.A(integrity, tag, email, machine))
                    return fh.gu.ai();
                // Every failure gives the same reason, so a missing manifest and a mismatch look
                // alike to the caller.
                return Encoding.UTF8.GetString(integrity) == ComputeFingerprint(folder) ? null : fh.gu.ai();
            } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException
                || ex is FormatException || ex is CryptographicException)
            {
                return fh.gu.ai();
            }
        }

        /// <summary>Huellas de los assemblies del paquete, ordenadas para que sean deterministas.</summary>
        private static string ComputeFingerprint(string folder)
            => string.Join(fh.gu.aK(), AssemblyNames.Select(name => {
                // If an assembly is missing, OpenRead throws inside the join. Under Verify that
                // exception is caught as an IOException.
                string path = Path.Combine(folder, name);
                using (var sha = SHA256.Create())
                using (var stream = File.OpenRead(path))
                    return name + fh.gu.aj()
                        + BitConverter.ToString(sha.ComputeHash(stream))
                            .Replace(fh.gu.o(), string.Empty).ToLowerInvariant();
            }).OrderBy(entry => entry, StringComparer.Ordinal));

        /// <summary>
        /// Extrae un campo textual del manifiesto. Solo lee lo que va entre la comilla de
        /// apertura y la de cierre: asi los espacios de dentro se conservan y no alteran la
        /// firma.
        /// </summary>
        private static string ReadField(string txt, string key)
        {
            string marker = fh.gu.ak() + key + fh.gu.aL();
            int start = txt.IndexOf(marker, StringComparison.Ordinal);
            // A missing key throws FormatException, which Verify turns into its failure reason.
            if (start < 0) throw new FormatException();

            start += marker.Length;
            // Values containing an escaped quote would be cut short at that quote.
            int end = txt.IndexOf('"', start);
            if (end < 0) throw new FormatException();

            return txt.Substring(start, end - start);
        }
    }
}
