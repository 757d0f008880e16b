/*
 * Appends timestamped lines to one file per day and deletes all but the newest files, and turns
 * exceptions into short Spanish messages for the user. Every write goes through Write, which holds
 * one lock while it creates the folder, appends a line and prunes, so appends and deletions from
 * different threads never interleave. Only I/O, access and security failures are swallowed there;
 * any other exception reaches the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace CYMERIX.TopoMap.Core.Diagnostics
{
    /// <summary>
    /// Minimal file log: one file per day, the three most recent kept.
    /// Never throws into the caller on I/O trouble: failing to log must never break the thing being logged.
    /// </summary>
    public static class Log
    {
        /// <summary>The three most recent log files are kept.</summary>
        private const int RecentFilesToKeep = 3;

        private static readonly object Gate = new object();

        /// <summary>
        /// When non-null, this folder replaces the default one for writing, pruning, CurrentFile
        /// and Tail alike.
        /// </summary>
        internal static string FolderOverride
        {
            get;
            set;
        }

        private static string Folder =>
            FolderOverride ?? AppPaths.LogsFolder;

        /// <summary>Today's log file.</summary>
        public static string CurrentFile =>
            Path.Combine(Folder, "MAZARQTOPOMAP-" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");

        public static void Info(string message) =>
            Write("INFO", message);

        /// <summary>
        /// Concatenating the exception calls its ToString, so the line carries the type, the
        /// message and the stack trace.
        /// </summary>
        public static void Error(string where, Exception ex) =>
            Write("ERROR", where + @" — " + ex);

        private static void Write(string level, string text)
        {
            try
            {
                lock (Gate)
                {
                    Directory.CreateDirectory(Folder);
                    // The name is computed once so the append and the caller's later reads agree
                    // on one file, even if midnight passes during the call.
                    string file = CurrentFile;
                    File.AppendAllText(file,
                                       DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                                       + " " + level + " " + text + System.Environment.NewLine,
                                       Encoding.UTF8);
                    // Pruning runs after every append, so once a write succeeds the folder holds
                    // at most RecentFilesToKeep matching files.
                    Prune();
                }
            }
            catch (Exception ex) when (ex is IOException
                                           || ex is UnauthorizedAccessException
                                           || ex is SecurityException)
            {
            }
        }

        private static void Prune()
        {
            // The names embed a fixed-width yyyyMMdd date, so descending ordinal order is newest
            // first: with five log files, the two oldest are deleted.
            string[] Files = Directory.GetFiles(Folder, "MAZARQTOPOMAP-*.log");
            // StringComparer.Ordinal, not the default comparer of strings
            foreach (var excess in System.Linq.Enumerable.OrderByDescending(Files,
                                                                            f => f,
                                                                            System.StringComparer.Ordinal).Skip(RecentFilesToKeep))
            {
                File.Delete(excess);
            }
        }

        /// <summary>
        /// Last ~<paramref name="lines"/> lines of today's log.
        /// </summary>
        public static string Tail(int lines)
        {
            try
            {
                if (!File.Exists(CurrentFile))
                {
                    return string.Empty;
                }
                var all = File.ReadAllLines(CurrentFile, Encoding.UTF8);
                // With 10 lines in the file, asking for 3 skips 7; asking for 50 skips 0 and
                // returns every line.
                return string.Join(System.Environment.NewLine, all.Skip(Math.Max(0, all.Length - lines)));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Humane message for the UI — the detail goes to the log.
        /// </summary>
        public static string UserMessage(string action, Exception ex)
        {
            // This writes nothing to the log. Only out-of-memory and I/O or access errors get
            // their own text, and every other exception gets the generic message.
            if (ex is OutOfMemoryException)
            {
                return @"No hay memoria suficiente al " + action
                       + @". Cierre otros programas y vuelva a intentarlo; si persiste, reinicie el Equipo.";
            }

            if (ex is IOException || ex is UnauthorizedAccessException)
            {
                return @"No se pudo " + action + @": " + ex.Message + @" Revise la carpeta de destino y vuelva a intentarlo.";
            }

            return @"Ocurrió un error al " + action
                   + @". El detalle quedó registrado en el log; compártalo con el técnico quien realizó la instalación.";
        }
    }
}
