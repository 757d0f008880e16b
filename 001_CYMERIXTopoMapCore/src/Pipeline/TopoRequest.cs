using System;
using System.Collections.Generic;
using CYMERIX.TopoMap.Core.Contours;
using CYMERIX.TopoMap.Core.Dem;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Pipeline
{
    /// <summary>Paramètres complets d'une génération.</summary>
    public sealed class TopoRequest
    {
        /// <summary>Rectangle WGS84 (mode rectangle).</summary>
        public GeoBounds Area { get; set; }

        /// <summary>Polygone WGS84 (sélection libre).</summary>
        public GeoPolygon Polygon { get; set; }

        /// <summary>Source MNT en ligne.</summary>
        public DemSource Source { get; set; }

        /// <summary>Chemin d'un fichier GeoTIFF déjà téléchargé (priorité sur le réseau).</summary>
        public string LocalFilePath { get; set; }

        /// <summary>Clé API éventuelle.</summary>
        public string ApiKey { get; set; }

        /// <summary>Zone UTM forcée (sinon dérivée du centre de la zone).</summary>
        public UtmZone? ForcedZone { get; set; }

        /// <summary>Taille de maille UTM de sortie en mètres (<c>null</c> = résolution source telle quelle).</summary>
        public double? CellSize { get; set; }

        /// <summary>Paramètres d'isohypses.</summary>
        public ContourOptions Contours { get; set; } = new ContourOptions();

        /// <summary>Générer les isohypses (sinon MNT seul exportable).</summary>
        public bool GenerateContours { get; set; } = true;

        /// <summary>Nombre maximal de points exportés.</summary>
        public int MaxPoints { get; set; } = GridEstimator.DefaultMaxPoints;

        /// <summary>Surface maximale du polygone en hectares ; <c>null</c> = pas de plafond.</summary>
        public double? MaxAreaHectares { get; set; }

        /// <summary>Le mode fichier local prime sur le réseau.</summary>
        public bool UsesLocalFile => !string.IsNullOrWhiteSpace(LocalFilePath);

        /// <summary>Validation avant démarrage ; liste vide = OK.</summary>
        public IReadOnlyList<string> Validate()
        {
            // Errors are collected rather than thrown, so one call reports every problem at once;
            // an empty list means the request may start.
            var errors = new List<string>();
            // When a local file is given, the area and source checks are skipped: the file alone
            // can drive the run, and network settings are ignored.
            if (UsesLocalFile)
            {
                if (!System.IO.File.Exists(LocalFilePath)) errors.Add(Resources.GeneratedResources.LocalFileNotFound() + LocalFilePath);
            }
            else
            {
                // Either a rectangle or a polygon is enough; both may be set, and each one present
                // is validated below.
                if (Area == null && Polygon == null)
                    errors.Add(Resources.GeneratedResources.AreaMissing());
                if (Source == null) errors.Add(Resources.GeneratedResources.SourceMissing());
            }

            // These geometry checks run in both modes, so an invalid area still fails even when a
            // local file is used.
            if (Area != null) errors.AddRange(Area.GetValidationErrors());
            if (Polygon != null) errors.AddRange(Polygon.GetValidationErrors());
            // Written as "not greater than zero" so that NaN is also rejected; a null cell size
            // keeps the source resolution.
            if (CellSize != null && !(CellSize.Value > 0)) errors.Add(Resources.GeneratedResources.CellSizeInvalid());
            // Contour options are only required when contours are requested; with contours off, a
            // null Contours value is accepted.
            if (GenerateContours)
            {
                if (Contours == null) errors.Add(Resources.GeneratedResources.ContourOptionsMissing());
                else errors.AddRange(Contours.Validate());
            }
            // The same list instance is returned as read-only; callers should not cast it back and
            // add to it.
            return errors;
        }
    }

    /// <summary>Exception de validation d'une demande.</summary>
    public sealed class TopoValidationException : Exception
    {
        /// <summary>
        /// Carries a single message, typically built from the list returned by Validate.
        /// </summary>
        public TopoValidationException(string message) : base(message) { }
        public TopoValidationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Statistiques de contrôle d'une génération.</summary>
    public sealed class TopoStatistics
    {
        /// <summary>Altitude minimale du MNT UTM (m).</summary>
        public double MinElevation { get; set; }

        /// <summary>Altitude maximale du MNT UTM (m).</summary>
        public double MaxElevation { get; set; }

        /// <summary>Dénivelé max − min (m).</summary>
        public double Relief => MaxElevation - MinElevation;

        /// <summary>Nombre de nœuds valides.</summary>
        public long PointCount { get; set; }

        /// <summary>Colonnes de la maille UTM.</summary>
        public long Columns { get; set; }

        /// <summary>Lignes de la maille UTM.</summary>
        public long Rows { get; set; }

        /// <summary>Taille de maille (m).</summary>
        public double CellSize { get; set; }

        /// <summary>Nombre de segments d'isohypses.</summary>
        public int ContourCount { get; set; }

        /// <summary>Nombre d'isohypses maîtresses.</summary>
        public int MasterContourCount { get; set; }

        /// <summary>Nombre de paliers.</summary>
        public int LevelCount { get; set; }
    }

    /// <summary>Résultat complet d'une génération (aperçu / export).</summary>
    public sealed class TopoResult
    {
        /// <summary>Emprise WGS84 demandée.</summary>
        public GeoBounds Area { get; set; }

        /// <summary>Zone UTM utilisée.</summary>
        public UtmZone Zone { get; set; }

        /// <summary>Source MNT utilisée.</summary>
        public DemSource Source { get; set; }

        /// <summary>Fichier MNT source (taille / résolution réelles).</summary>
        public DemFile DemFile { get; set; }

        /// <summary>Chemin du fichier source sur disque.</summary>
        public string SourceFilePath { get; set; }

        /// <summary>Grille source décodée.</summary>
        public ElevationGrid SourceGrid { get; set; }

        /// <summary>Grille UTM recalée et alignée.</summary>
        public ElevationGrid UtmGrid { get; set; }

        /// <summary>Mise en forme UTM (rectangle, mailles).</summary>
        public UtmGridLayout Layout { get; set; }

        /// <summary>Polygone d'utilisateur en WGS84 (null hors mode polygone).</summary>
        public GeoPolygon Polygon { get; set; }

        /// <summary>Polygone en UTM ou null.</summary>
        public IReadOnlyList<Point2D> PolygonUtm { get; set; }

        /// <summary>Isohypses générées.</summary>
        public IReadOnlyList<ContourLine> Contours { get; set; }

        /// <summary>Paramètres d'isohypses utilisés.</summary>
        public ContourOptions ContourOptions { get; set; }

        /// <summary>Statistiques de contrôle.</summary>
        public TopoStatistics Statistics { get; set; }

        /// <summary>Avertissements non bloquants.</summary>
        public IReadOnlyList<string> Warnings { get; set; }
    }
}
