/*
 * Covers where settings and cache files live, and how TopoSettings saves, loads and falls back to
 * defaults. It also covers where the API key comes from and the one-time copy of the legacy
 * folder. These tests change process-wide environment variables, so they join a collection with
 * parallel runs disabled. WithEnvironment puts back each variable's earlier value afterwards,
 * including unsetting variables that were unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYMERIX.TopoMap.Core.Settings;
using Xunit;

namespace CYMERIX.TopoMap.Core.Tests
{
    /// <summary>Tests that change environment variables run alone.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class EnvironmentCollection
    {
        /// <summary>
        /// Links the collection definition to each test class that names it in a Collection
        /// attribute.
        /// </summary>
        public const string Name = "Environment";
    }

    [Collection(EnvironmentCollection.Name)]
    public class SettingsTests
    {
        /// <summary>Sets the variables for the duration of <paramref name="body"/>, then restores them.</summary>
        internal static void WithEnvironment(Dictionary<string, string> variables, Action body)
        {
            // Values are captured before any change. A variable that was unset is saved as null,
            // and setting it to null later removes it again.
            var saved = variables.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
            try
            {
                // A null value removes the variable, which the second block of the first test uses
                // to clear the API key.
                foreach (var pair in variables) Environment.SetEnvironmentVariable(pair.Key, pair.Value);
                body();
            }
            finally
            {
                foreach (var pair in saved) Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedUnderTheUserFoldersWithTheKeyFromTheEnvironment()
        {
            string home = PipelineTests.TempFolder();
            // GetFolderPath gives "" for a folder that does not exist.
            string config = Directory.CreateDirectory(Path.Combine(home, "config")).FullName, data = Directory.CreateDirectory(Path.Combine(home, "data")).FullName;
            // On Unix, .NET maps the roaming and local application-data folders to XDG_CONFIG_HOME
            // and XDG_DATA_HOME, so the settings file and cache move into the test folder.
            WithEnvironment(new Dictionary<string, string> { ["XDG_CONFIG_HOME"] = config, ["XDG_DATA_HOME"] = data, [TopoSettings.ApiKeyEnvironmentVariable] = "ot-key-1" }, () =>
            {
                Assert.Equal(Path.Combine(config, AppPaths.VendorFolder, AppPaths.ProductFolder, "settings.json"), AppPaths.SettingsFile);
                Assert.Equal(Path.Combine(data, AppPaths.VendorFolder, AppPaths.ProductFolder, "cache"), AppPaths.CacheFolder);

                new TopoSettings { Interval = 2.5, MasterEvery = 4, Source = "COP30", Cell = 5, Sidewalks = false }.Save();
                TopoSettings loaded = TopoSettings.Load();
                Assert.Equal((2.5, 4, "COP30", (double?)5, false), (loaded.Interval, loaded.MasterEvery, loaded.Source, loaded.Cell, loaded.Sidewalks));
                // The key comes from the environment variable and none is saved in the file, so
                // HasSavedApiKey stays false.
                Assert.Equal("ot-key-1", loaded.GetApiKey());
                Assert.False(loaded.HasSavedApiKey);

                // Members missing from the file keep their defaults; a broken file gives the defaults.
                File.WriteAllText(AppPaths.SettingsFile, "{\"interval\":10}");
                TopoSettings partial = TopoSettings.Load();
                // Only interval is in the file, so MasterEvery 5, Roads true, SidewalkWidth 2.0
                // and Shape "Square" must be the defaults.
                Assert.Equal((10.0, 5, true, 2.0, "Square"), (partial.Interval, partial.MasterEvery, partial.Roads, partial.SidewalkWidth, partial.Shape));
                // Truncated JSON makes Load return default values instead of throwing.
                File.WriteAllText(AppPaths.SettingsFile, "{\"interval\":");
                Assert.Equal(new TopoSettings().Interval, TopoSettings.Load().Interval);
            });
            // With the variable removed, a fresh instance with no saved key has no API key.
            WithEnvironment(new Dictionary<string, string> { [TopoSettings.ApiKeyEnvironmentVariable] = null },
                () => Assert.Null(new TopoSettings().GetApiKey()));
        }

        [Fact]
        public void LegacyFolderIsCopiedOnceWithoutReplacingNewerFiles()
        {
            string root = PipelineTests.TempFolder();
            // Both folders sit under the same vendor folder in root. Only the product folder name
            // differs.
            string legacy = Path.Combine(root, AppPaths.VendorFolder, AppPaths.LegacyProductFolder);
            string current = Path.Combine(root, AppPaths.VendorFolder, AppPaths.ProductFolder);
            void Put(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); }
            Put(Path.Combine(legacy, "settings.json"), "old");
            Put(Path.Combine(legacy, "logs", "a.log"), "log");
            // The browser data folder is one the migration must leave behind.
            Put(Path.Combine(legacy, Strings.Default.BrowserDataFolder(), "state"), "browser");
            Put(Path.Combine(current, "settings.json"), "new");

            // Migrate copies files missing from the current folder, keeps ones already there such
            // as the newer settings.json, skips the browser folder and writes a marker file.
            AppPaths.Migrate(root);

            Assert.Equal("new", File.ReadAllText(Path.Combine(current, "settings.json")));
            Assert.Equal("log", File.ReadAllText(Path.Combine(current, "logs", "a.log")));
            Assert.False(Directory.Exists(Path.Combine(current, Strings.Default.BrowserDataFolder())));
            Assert.True(File.Exists(Path.Combine(current, AppPaths.MigrationMarkerFile)));

            File.Delete(Path.Combine(current, "logs", "a.log"));
            // The marker makes this second run do nothing, so the deleted log is not copied back.
            AppPaths.Migrate(root);
            Assert.False(File.Exists(Path.Combine(current, "logs", "a.log")));
        }
    }
}
