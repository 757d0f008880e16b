using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using CYMERIX.TopoMap.Core.Diagnostics;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>
    /// DEM tile metadata.
    /// </summary>
    [DataContract]
    public sealed class DemCacheEntry
    {
        [DataMember(Name = "demType")]
        public string DemType { get; set; }

        [DataMember(Name = "south")]
        public double South { get; set; }

        [DataMember(Name = "west")]
        public double West { get; set; }

        [DataMember(Name = "north")]
        public double North { get; set; }

        [DataMember(Name = "east")]
        public double East { get; set; }

        [DataMember(Name = "downloadedUtc")]
        public string DownloadedUtc { get; set; }

        [DataMember(Name = "sizeBytes")]
        public long SizeBytes { get; set; }

        [DataMember(Name = "provider")]
        public string Provider { get; set; }
    }

    /// <summary>
    /// DEM tile cache manager.
    /// </summary>
    public sealed class DemCache
    {
		/// <summary>
		/// Entries are patterns for DirectoryInfo.EnumerateFiles.
		/// </summary>
		private static readonly string[] TileExtensions = { "*.tif", "*.dt1", "*.dt2" };

		private readonly string _folder;

        public DemCache() : this(AppPaths.CacheFolder)
        {
        }

        public DemCache(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                throw new ArgumentException("Cache klasörü belirtilmemiş.", nameof(folder));
            }
            _folder = folder;
        }

        public string Folder
        {
            get { return _folder; }
        }

        /// <summary>
        /// The standard file path for a DEM tile corresponding to a tile code and a combined area (hashed to avoid path problems).
        /// </summary>
        public string GetFilePath(string demType, GeoBounds requestBounds)
        {
            if (string.IsNullOrWhiteSpace(demType))
            {
                throw new ArgumentException("demType boş olamaz.", nameof(demType));
            }
            if (requestBounds == null)
            {
                throw new ArgumentNullException(nameof(requestBounds));
            }

            CultureInfo inv = CultureInfo.InvariantCulture;
            // Round-trip ("R") formatting with the invariant culture keeps the key identical
            // across locales and distinguishes bounds that differ in the last bit.
            string bboxText = string.Join("|", new string[]
            {
                demType.ToUpperInvariant(),
                requestBounds.South.ToString("R", inv),
                requestBounds.West.ToString("R", inv),
                requestBounds.North.ToString("R", inv),
                requestBounds.East.ToString("R", inv)
            });
            using (SHA256 sha = SHA256.Create())
            {
                // Only the first 8 bytes of the SHA-256 are kept, giving a 16-character lowercase
                // hex name; the same type and bounds always map to the same file.
                string hash = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(bboxText)), 0, 8)
                                          .Replace("-", string.Empty)
                                          .ToLowerInvariant();
                // The type is upper-cased both in the hash input and the name, so "anadem" and
                // "ANADEM" share one cache file.
                return Path.Combine(Folder, demType.ToUpperInvariant() + "_" + hash + ".tif");
            }
        }

        /// <summary>
        /// The total size of the downloaded DEM data (excluding the OSM cache).
        /// </summary>
        public long DownloadsSize()
        {
			return Downloads().Sum(file => file.Length);
        }

        /// <summary>
        /// Cleans the downloaded DEM tiles and returns the size deleted in bytes.
        /// </summary>
        public long ClearDownloads()
        {
            long cleared = 0;
			// A file that cannot be deleted is skipped and not counted, so the return value is
			// only what was actually removed.
			foreach (FileInfo file in Downloads())
            {
                try
                {
                    long length = file.Length;
                    file.Delete();
                    cleared += length;
                }
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					// Kilitliyse (harita açık) burada kalır; bu turda temizlenmez
				}
            }
            return cleared;
        }

		/// <summary>
		/// The downloaded DEM tiles in the cache folder and in its 'offline-dem' folder;
		/// a file found more than once is listed once (by its full path).
		/// </summary>
		private List<FileInfo> Downloads()
		{
			var dir = new DirectoryInfo(Folder);
			if (!dir.Exists)
			{
				return new List<FileInfo>();
			}
			DirectoryInfo offline = new DirectoryInfo(Path.Combine(Folder, "offline-dem"));
			// The main folder is searched with every pattern, the 'offline-dem' subfolder only for
			// .tif files and not recursively.
			IEnumerable<FileInfo> all = TileExtensions
				.SelectMany(dir.EnumerateFiles)
				.Concat(offline.Exists ? offline.EnumerateFiles("*.tif") : Enumerable.Empty<FileInfo>());
			// Grouping by full path drops duplicates so sizes and deletions are not counted twice.
			return all.GroupBy(file => file.FullName)
				.Select(group => group.First())
				.ToList();
		}

		/// <summary>
		/// Is the standard file for a tile code and a combined area cached (with a non-zero size)?
		/// </summary>
		public bool TryGet(string demType, GeoBounds requestBounds, out string path)
        {
            path = GetFilePath(demType, requestBounds);
            // A zero-length file, such as one left by an interrupted download, is treated as a
            // miss and will be downloaded again.
            return File.Exists(path) && new FileInfo(path).Length > 0;
        }

        /// <summary>
        /// In the cache; all tiles with their metadata (if any).
        /// </summary>
        public List<KeyValuePair<string, DemCacheEntry>> List()
        {
            var list = new List<KeyValuePair<string, DemCacheEntry>>();
            if (!Directory.Exists(Folder))
            {
                return list;
            }
            FileInfo[] files = new DirectoryInfo(Folder).GetFiles("*.tif");
            // Newest first by last write time.
            Array.Sort(files, (a, b) => b.LastWriteTimeUtc.CompareTo(a.LastWriteTimeUtc));
            foreach (FileInfo file in files)
            {
                // Empty files are left out of the listing, matching TryGet.
                if (file.Length <= 0)
                {
                    continue;
                }
                list.Add(new KeyValuePair<string, DemCacheEntry>(file.FullName, LoadMetadata(file.FullName)));
            }
            return list;
        }

        /// <summary>
        /// Saves the tile metadata next to the GeoTIFF.
        /// </summary>
        public void SaveMetadata(string tifPath, DemCacheEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException(nameof(entry));
            }
            var serializer = new DataContractJsonSerializer(typeof(DemCacheEntry));
            // FileMode.Create overwrites an earlier sidecar for the same tile.
            using (var stream = new FileStream(tifPath + ".json", FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, entry);
            }
        }

        /// <summary>
        /// Reads the metadata JSON next to the GeoTIFF; null if there is none or it is unreadable.
        /// </summary>
        public DemCacheEntry LoadMetadata(string tifPath)
        {
            string jsonPath = tifPath + ".json";
            if (!File.Exists(jsonPath))
            {
                return null;
            }
            // Only malformed JSON is swallowed; I/O errors while opening the file still propagate.
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(DemCacheEntry));
                using (var stream = File.OpenRead(jsonPath))
                {
                    return serializer.ReadObject(stream) as DemCacheEntry;
                }
            }
            catch (SerializationException)
            {
                return null;
            }
        }
    }
}
