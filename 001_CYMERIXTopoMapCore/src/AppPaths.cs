using System;
using System.Globalization;
using System.IO;
using System.Security;

namespace CYMERIX.TopoMap.Core
{
    /// <summary>
    /// Carpetas donde la app escribe en tiempo de ejecución.
    ///
    /// Existen para no tener que escribir nada junto al .exe. La app se instala en Program
    /// Files, que es de solo lectura para un usuario estándar: todo lo que antes sobrescribía
    /// <c>settings.json</c>, <c>cache\</c> o <c>logs\</c> JUNTO AL EJECUTABLE fallaba en
    /// silencio un PC instalado normalmente.
    ///
    /// Convención de Windows:
    /// • lo que VIAJA con el usuario (ajustes) → Roaming\CYMERIX\TopoMap
    /// • lo que es de esta máquina (caché, registros) → Local\CYMERIX\TopoMap
    ///
    /// Las carpetas llevan el nombre del fabricante y después el del producto, con nombre de
    /// PRODUCTO —no código interno— porque la ruta acaba en pantalla.
    /// </summary>
    public static class AppPaths
    {
        /// <summary>Carpeta del fabricante.</summary>
        public const string VendorFolder = "CYMERIX";

        /// <summary>Carpeta del producto y, también, el nombre de la identidad de la ventana.</summary>
        public const string ProductFolder = "TopoMap";

        /// <summary>Nombre del producto antes del cambio de nombre. Solo sirve para migrar sus carpetas.</summary>
        public const string LegacyProductFolder = "TopoDEM";
        /// <summary>
        /// Serializes the one-time migration check so two threads reading a root at once cannot
        /// both copy the legacy folders.
        /// </summary>
        private static readonly object MigrationLock = new object();
        private static bool migrationChecked;
        internal const string MigrationMarkerFile = "migrado-de-TopoDEM.txt";

        public static string RoamingRoot
        {
            get
            {
                // Every path getter goes through this first, so the legacy data is copied before
                // any caller can read or write the new folder.
                EnsureMigrated();
                return RootUnder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }

        public static string LocalRoot
        {
            get
            {
                EnsureMigrated();
                return RootUnder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            }
        }

        private static string RootUnder(string baseFolder)
        {
            return Path.Combine(baseFolder, VendorFolder, ProductFolder);
        }

        private static void EnsureMigrated()
        {
            // Unlocked fast path; the flag is re-checked inside the lock because another thread
            // may have set it while this one waited.
            if (migrationChecked) return; // casi siempre gratis: una bandera, cero E/S

            lock (MigrationLock)
            {
                if (migrationChecked) return;

                // Los nombres viejos salieron al mundo con esta forma de organizar las carpetas
                // (%LocalAppData%\CYMERIX\TopoDEM\logs). Al cambiarlos, los ajustes y el historial de
                // errores de un usuario existente desaparecerían, que no es amable.
                Migrate(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                // Roaming and Local are migrated separately; each has its own marker, so one can
                // succeed while the other does not.
                Migrate(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                // Set only once both are migrated, so the unlocked fast path never runs ahead of the
                // copy. Migrate swallows its I/O and access failures, so those are not retried on every access.
                migrationChecked = true;
            }
        }

        /// <summary>
        /// Copia el contenido de la carpeta anterior a la nueva, una sola vez.
        /// Un fallo se traga: si no se puede migrar, la app arranca igual, con ajustes por defecto.
        /// </summary>
        internal static void Migrate(string baseFolder)
        {
            try
            {
                string legacy = Path.Combine(baseFolder, VendorFolder, LegacyProductFolder);
                string current = RootUnder(baseFolder); // la nueva

                // El marcador de "ya migré" vive en la carpeta NUEVA: una vez escrito, no se vuelve a copiar.
                // No sobrescribe nada: si ya hay `settings.json`, gana el que ya estaba.
                string marker = Path.Combine(current, MigrationMarkerFile);
                // No legacy folder means nothing to move; an existing marker means this base
                // folder was already handled.
                if (!Directory.Exists(legacy) || File.Exists(marker)) return;

                // The copy runs before the marker is written, so a crash in between only repeats
                // the copy, which skips files that already exist.
                CopyMissing(legacy, current);

                string[] note = new string[6];
                note[0] = Strings.Default.MigrationNoteHead();
                note[1] = legacy;
                note[2] = Strings.Default.MigrationNoteMiddle();
                note[3] = DateTime.Now.ToString(Strings.Default.MigrationDateFormat(), CultureInfo.InvariantCulture);
                note[4] = Strings.Default.MigrationNoteTail();
                note[5] = Environment.NewLine;
                // The marker is written only after a complete copy; if writing it fails, the next
                // start tries again.
                File.WriteAllText(marker, string.Concat(note));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is SecurityException)
            {
            }
        }

        private static void CopyMissing(string source, string target)
        {
            Directory.CreateDirectory(target);

            foreach (string file in Directory.GetFiles(source))
            {
                string destination = Path.Combine(target, Path.GetFileName(file));
                // Existing files win, so settings written under the new name are never replaced by
                // older ones.
                if (!File.Exists(destination)) File.Copy(file, destination); // nunca pisa encima
            }

            // Recurses into every subfolder except the embedded-browser data, which is skipped by
            // name without regard to case.
            foreach (string folder in Directory.GetDirectories(source))
            {
                // Los datos del navegador embebido no se copian.
                if (string.Equals(Path.GetFileName(folder), Strings.Default.BrowserDataFolder(), StringComparison.OrdinalIgnoreCase))
                    continue;

                CopyMissing(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        /// <summary>Todos los ajustes de la app, en un solo fichero en Roaming.</summary>
        public static string SettingsFile => Path.Combine(RoamingRoot, "settings.json");

        /// <summary>Caché de datos descargados (tiles de mapa). Local: no pesa en un dominio y cada máquina vuelve a pedirlos.</summary>
        public static string CacheFolder => Path.Combine(LocalRoot, "cache");

        /// <summary>Registros de errores.</summary>
        public static string LogsFolder => Path.Combine(LocalRoot, "logs");

        /// <summary>
        /// Datos del navegador embebido (WebView2), dentro de la carpeta local del producto.
        /// </summary>
        public static string WebView2DataFolder => Path.Combine(LocalRoot, Strings.Default.BrowserDataFolder());

        /// <summary>
        /// Devuelve <paramref name="folder"/> tras crearla si no existía.
        ///
        /// Hay que escribir con la carpeta ya existente: jamás partir del ejecutable, que en
        /// un equipo instalado está en una ruta de solo lectura.
        /// </summary>
        public static string Ensure(string folder)
        {
            // Rejects null, empty and whitespace-only paths before anything touches the file
            // system.
            if (string.IsNullOrWhiteSpace(folder)) throw new ArgumentException(Strings.Default.EmptyFolderMessage(), Strings.Default.FolderParameterName());

            // CreateDirectory does nothing if the folder already exists, so calling this
            // repeatedly is harmless.
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
