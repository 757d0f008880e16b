/*
 * Holds user settings as a JSON data contract that is loaded from and saved to a settings file,
 * along with helpers for the stored API key and the licence key. Load falls back to a new instance
 * when the file is missing or unreadable, and OnDeserializing restores field defaults because the
 * serializer skips constructors and initializers. The API key is kept protected through Dpapi and
 * resolved against two environment variables. Licence checks go through LicenseToken and through
 * Now, which keeps LicenseClockTicks from moving backwards.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace CYMERIX.TopoMap.Core.Settings
{
    [DataContract]
    public sealed class TopoSettings
    {
        /// <summary>
        /// Name of the environment variable that GetApiKey reads, first for the process and then
        /// for the user, when no saved key is found.
        /// </summary>
        public const string ApiKeyEnvironmentVariable = "CYMERIX_OT_KEY";
        private string apiKeyProtected;
        /// <summary>
        /// EmitDefaultValue false leaves the member out of the JSON while it is null, so an unset
        /// key writes nothing.
        /// </summary>
        [DataMember(Name = "apiKeyProtected", EmitDefaultValue = false)]
        public string ApiKeyProtected { get => this.apiKeyProtected; set => this.apiKeyProtected = value; }

        private string source;
        [DataMember(Name = "source")]
        public string Source { get => this.source; set => this.source = value; }

        /// <summary>
        /// Initializers like this one apply only to new instances; deserialized instances get their
        /// defaults from OnDeserializing, which must be kept in step.
        /// </summary>
        private string shape = "Square";

        [DataMember(Name = "shape")]
        public string Shape { get => this.shape; set => this.shape = value; }

        /// <summary>
        /// Null means no cell size has been chosen, and it is written as null in the JSON.
        /// </summary>
        private double? cell;

        [DataMember(Name = "cell")]
        public double? Cell { get => this.cell; set => this.cell = value; }

        private double interval = 1.0;

        [DataMember(Name = "interval")]
        public double Interval { get => this.interval; set => this.interval = value; }

        private int masterEvery = 5;

        [DataMember(Name = "masterEvery")]
        public int MasterEvery { get => this.masterEvery; set => this.masterEvery = value; }

        private bool nativeContours = true;

        [DataMember(Name = "nativeContours")]
        public bool NativeContours { get => this.nativeContours; set => this.nativeContours = value; }

        private bool modelLines;

        [DataMember(Name = "modelLines")]
        public bool ModelLines { get => this.modelLines; set => this.modelLines = value; }

        private bool polyline = true;

        [DataMember(Name = "polyline")]
        public bool Polyline { get => this.polyline; set => this.polyline = value; }

        private bool groupLines = true;

        [DataMember(Name = "groupLines")]
        public bool GroupLines { get => this.groupLines; set => this.groupLines = value; }

        private bool sectorize;

        [DataMember(Name = "sectorize")]
        public bool Sectorize { get => this.sectorize; set => this.sectorize = value; }

        private int sectorCount;

        [DataMember(Name = "sectorCount")]
        public int SectorCount { get => this.sectorCount; set => this.sectorCount = value; }

        private int smoothing;

        [DataMember(Name = "smoothing")]
        public int Smoothing { get => this.smoothing; set => this.smoothing = value; }

        private double simplify;

        [DataMember(Name = "simplify")]
        public double Simplify { get => this.simplify; set => this.simplify = value; }

        private double minLength;

        [DataMember(Name = "minLength")]
        public double MinLength { get => this.minLength; set => this.minLength = value; }

        private string elevationMode = "SubtractMinimum";

        [DataMember(Name = "elevationMode")]
        public string ElevationMode { get => this.elevationMode; set => this.elevationMode = value; }

        private string referencePoint = "Center";

        [DataMember(Name = "referencePoint")]
        public string ReferencePoint { get => this.referencePoint; set => this.referencePoint = value; }

        private string placement = "BoundsCenter";

        [DataMember(Name = "placement")]
        public string Placement { get => this.placement; set => this.placement = value; }

        private string toposolidType;

        [DataMember(Name = "toposolidType")]
        public string ToposolidType { get => this.toposolidType; set => this.toposolidType = value; }

        private string level;

        [DataMember(Name = "level")]
        public string Level { get => this.level; set => this.level = value; }

        private bool keepDownloads;

        [DataMember(Name = "keepDownloads")]
        public bool KeepDownloads { get => this.keepDownloads; set => this.keepDownloads = value; }

        private bool onboardingDone;

        [DataMember(Name = "onboardingDone")]
        public bool OnboardingDone { get => this.onboardingDone; set => this.onboardingDone = value; }

        private string licenseKey;
        [DataMember(Name = "licenseKey", EmitDefaultValue = false)]
        public string LicenseKey { get => this.licenseKey; set => this.licenseKey = value; }

        private long licenseClockTicks;
        /// <summary>
        /// Stored under the JSON name licenseClock and, like the licence key, omitted while it is
        /// 0.
        /// </summary>
        [DataMember(Name = "licenseClock", EmitDefaultValue = false)]
        public long LicenseClockTicks { get => this.licenseClockTicks; set => this.licenseClockTicks = value; }
        /// <summary>
        /// Passes whatever LicenseClock.Override returns; a null there makes Now use the system
        /// clock.
        /// </summary>
        internal DateTime Now() => this.Now(CYMERIX.TopoMap.Core.Entitlement.LicenseClock.Override());
        /// <summary>
        /// Returns UTC time and updates LicenseClockTicks, which Save persists. A fixed time always
        /// overwrites the stored ticks, even if it is earlier. Otherwise the stored ticks only move
        /// forward: if the system clock reads earlier than the last stored value, that value is
        /// returned instead, so the result never falls below the latest time already seen.
        /// </summary>
        internal DateTime Now(DateTime? fixedNow)
        {
            if (fixedNow.HasValue)
            {
                this.LicenseClockTicks = fixedNow.Value.Ticks;
                return DateTime.SpecifyKind(fixedNow.Value, DateTimeKind.Utc);
            }
            DateTime utcNow = DateTime.UtcNow;
            if (utcNow.Ticks > this.LicenseClockTicks)
            {
                this.LicenseClockTicks = utcNow.Ticks;
            }
            return new DateTime(this.LicenseClockTicks, DateTimeKind.Utc);
        }
        internal CYMERIX.TopoMap.Core.Entitlement.LicenseState CommercialLicense()
        {
            // A blank key, or an unlocked token that is already present, means no commercial
            // licence comes from settings. Only a state whose Commercial flag is set is passed
            // through.
            if (string.IsNullOrWhiteSpace(this.LicenseKey) || CYMERIX.TopoMap.Core.Entitlement.LicenseToken.Unlocked != null)
            {
                return CYMERIX.TopoMap.Core.Entitlement.LicenseState.Unavailable();
            }
            CYMERIX.TopoMap.Core.Entitlement.LicenseState state = CYMERIX.TopoMap.Core.Entitlement.LicenseToken.Inspect(this.LicenseKey, this.Now());
            return state.Commercial ? state : CYMERIX.TopoMap.Core.Entitlement.LicenseState.Unavailable();
        }
        internal string EffectiveLicenseKey()
        {
            // An unlocked token takes precedence over the key stored in settings.
            if (CYMERIX.TopoMap.Core.Entitlement.LicenseToken.Unlocked != null)
            {
                return CYMERIX.TopoMap.Core.Entitlement.LicenseToken.Unlocked;
            }
            // The stored key is returned in the normalized form reported by LicenseToken.Inspect,
            // and the call also advances the licence clock through Now.
            return string.IsNullOrWhiteSpace(this.LicenseKey) ? null : CYMERIX.TopoMap.Core.Entitlement.LicenseToken.Inspect(this.LicenseKey, this.Now()).NormalizedKey;
        }

        /// <summary>
        /// The JSON name ctxBuildings differs from the property name, and renaming any DataMember
        /// Name makes existing settings files lose that value.
        /// </summary>
        [DataMember(Name = "ctxBuildings")]
        public bool Buildings { get => this.buildings; set => this.buildings = value; }
        private bool buildings = true;

        [DataMember(Name = "buildingsEstimated")]
        public bool IncludeEstimatedBuildings { get => this.includeEstimatedBuildings; set => this.includeEstimatedBuildings = value; }
        private bool includeEstimatedBuildings = true;

        [DataMember(Name = "buildingHeight")]
        public double EstimatedBuildingHeight { get => this.estimatedBuildingHeight; set => this.estimatedBuildingHeight = value; }
        private double estimatedBuildingHeight = 6.0;

        [DataMember(Name = "roads")]
        public bool Roads { get => this.roads; set => this.roads = value; }
        private bool roads = true;

        [DataMember(Name = "sidewalks")]
        public bool Sidewalks { get => this.sidewalks; set => this.sidewalks = value; }
        private bool sidewalks = true;

        [DataMember(Name = "sidewalkWidth")]
        public double SidewalkWidth { get => this.sidewalkWidth; set => this.sidewalkWidth = value; }
        private double sidewalkWidth = 2.0;

        [DataMember(Name = "terrainTolerance")]
        public double TerrainTolerance { get => this.terrainTolerance; set => this.terrainTolerance = value; }
        private double terrainTolerance = 0.05;

        /// <summary>Резолв ключа ОТ: DPAPI → env-переменная процесса → env-переменная пользователя.</summary>
        public string GetApiKey()
        {
            // A decrypted saved key wins when it is not blank. Only then are the process variable
            // and, if that is unset, the user variable consulted, and the result may be null.
            string key = Dpapi.Unprotect(this.ApiKeyProtected);
            return !string.IsNullOrWhiteSpace(key)
                ? key
                : System.Environment.GetEnvironmentVariable(ApiKeyEnvironmentVariable)
                    ?? System.Environment.GetEnvironmentVariable(ApiKeyEnvironmentVariable, System.EnvironmentVariableTarget.User);
        }

        public bool HasSavedApiKey => !string.IsNullOrEmpty(Dpapi.Unprotect(this.ApiKeyProtected));

        /// <summary>Сохранить ключ ОТ (DPAPI); null/пусто — сбросить на env-переменную.</summary>
        public void SetApiKey(string key)
        {
            // Blank input clears the saved key so that GetApiKey falls through to the environment
            // variables; any other input is trimmed before protection.
            this.ApiKeyProtected = string.IsNullOrWhiteSpace(key) ? null : Dpapi.Protect(key.Trim());
        }

        public static TopoSettings Load() => TopoSettings.Load(AppPaths.SettingsFile);

        public static TopoSettings Load(string path)
        {
            try
            {
                // A missing file, content that does not deserialize to TopoSettings, or an IO,
                // serialization or access error all yield new default settings, while other
                // exceptions propagate.
                if (File.Exists(path))
                {
                    var serializer = new DataContractJsonSerializer(typeof(TopoSettings));
                    using (FileStream stream = File.OpenRead(path))
                    {
                        if (serializer.ReadObject(stream) is TopoSettings loaded)
                        {
                            return loaded;
                        }
                    }
                }
            }
            catch (Exception error) when (error is IOException || error is SerializationException || error is UnauthorizedAccessException)
            {
                // Поврежденный файл настроек не должен мешать запуску; используются безопасные значения по умолчанию.
            }
            return new TopoSettings();
        }

        public void Save() => this.Save(AppPaths.SettingsFile);

        public void Save(string path)
        {
            // Creates the settings folder if needed so that the first save can succeed.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var serializer = new DataContractJsonSerializer(typeof(TopoSettings));
            // Content goes to a side file first, so the existing settings file is deleted only
            // after the new content has been written completely.
            string temporaryPath = path + ".writing";
            using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, this);
            }

            // The two-argument File.Move throws when the target exists, so the old file is removed
            // first.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temporaryPath, path);
        }

        /// <summary>
        /// The data contract serializer creates the object without running the constructor or field
        /// initializers, so every field with a non-default initializer is reset here, and members
        /// absent from the JSON keep these values.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Shape = "Square";
            Interval = 1.0;
            MasterEvery = 5;
            NativeContours = true;
            Polyline = true;
            GroupLines = true;
            ElevationMode = "SubtractMinimum";
            ReferencePoint = "Center";
            Placement = "BoundsCenter";
            Buildings = true;
            IncludeEstimatedBuildings = true;
            EstimatedBuildingHeight = 6.0;
            Roads = true;
            Sidewalks = true;
            SidewalkWidth = 2.0;
            TerrainTolerance = 0.05;
        }
    }
}
