using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Buildings
{
    /// <summary>Un edificio come letto dai dati: perimetro in coordinate geografiche e altezza.</summary>
    public sealed class BuildingFootprint
    {
        /// <summary>Identificativo dell'edificio.</summary>
        public string Id { get; set; }
        /// <summary>Nome dell'edificio, se presente.</summary>
        public string Name { get; set; }
        /// <summary>Anello esterno dell'edificio.</summary>
        public IReadOnlyList<GeoPoint> Outer { get; set; }
        /// <summary>Buchi interni (cortili).</summary>
        public IReadOnlyList<IReadOnlyList<GeoPoint>> Holes { get; set; } = new List<IReadOnlyList<GeoPoint>>();
        /// <summary>Altezza in metri.</summary>
        public double Height { get; set; }
        /// <summary>Fonte dell'altezza.</summary>
        public HeightSource Source { get; set; }
        /// <summary>Numero di piani, se presente.</summary>
        public int? Levels { get; set; }
        /// <summary>Vero se l'altezza è stimata.</summary>
        public bool IsEstimated => Source == HeightSource.Estimated;
    }

    /// <summary>Altezze dai tag: altezza dichiarata, altrimenti piani per tre metri, altrimenti
    /// una stima predefinita.</summary>
    public static class BuildingHeights
    {
        /// <summary>Altezza per piano.</summary>
        public const double LevelHeight = 3.0;
        /// <summary>Altezza stimata quando i dati non dicono nulla.</summary>
        public const double DefaultEstimatedHeight = 6.0;
        /// <summary>Altezza minima.</summary>
        public const double MinHeight = 2.0;
        /// <summary>Altezza massima.</summary>
        public const double MaxHeight = 600.0;

        /// <summary>Altezza di un edificio dai suoi tag: altezza dichiarata, poi piani (compresi
        /// quelli interrati), infine la stima.</summary>
        public static (double meters, HeightSource source, int? levels) FromTags(
            IDictionary<string, string> tags, double estimated = DefaultEstimatedHeight)
        {
            int? levels = null;
            if (tags != null)
            {
                // The number of levels is read even when a height is declared, so it is still
                // returned with the Tagged source.
                if (TryPositiveInt(Get(tags, "building:levels"), out var l)) levels = l;
                // "height" takes priority, and "building:height" is used only when it is missing
                // or cannot be read.
                if (TryHeight(Get(tags, "height"), out var h) || TryHeight(Get(tags, "building:height"), out h))
                    return (Clamp(h), HeightSource.Tagged, levels);
                if (levels.HasValue)
                {
                    // Underground levels are added only when above-ground levels exist; for
                    // example 4 levels and 1 underground give (4+1)×3 = 15 m.
                    var under = TryPositiveInt(Get(tags, "building:levels:underground"), out var u) ? u : 0;
                    return (Clamp((levels.Value + under) * LevelHeight), HeightSource.Levels, levels);
                }
            }
            // The estimate is clamped too; for example an estimate of 1 m becomes 2 m.
            return (Clamp(estimated), HeightSource.Estimated, levels);
        }

        /// <summary>Altezza in metri da un testo come "8.5", "8,5 m" o "30 ft".</summary>
        public static bool TryHeight(string text, out double meters)
        {
            meters = 0;
            if (string.IsNullOrWhiteSpace(text)) return false;
            var m = HeightPattern.Match(text);
            // A comma is accepted as the decimal separator, so "8,5" reads as 8.5.
            if (!m.Success || !double.TryParse(m.Groups["v"].Value.Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return false;
            var unit = m.Groups["u"].Value.ToLowerInvariant();
            // Feet are converted to metres; for example 30 ft becomes 9.144 m. Without a unit, or
            // with m/metres/meters, the value is taken as metres.
            if (unit == "ft" || unit == "feet" || unit == "foot") v *= 0.3048;
            // Values under 0.5 m after conversion are treated as unreadable, so the next source is
            // tried.
            if (v < 0.5) return false;
            meters = v;
            return true;
        }

        private static bool TryPositiveInt(string text, out int value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text)) return false;
            // The height pattern is reused, so a unit suffix such as "3 m" is also accepted as a
            // count.
            var m = HeightPattern.Match(text);
            if (!m.Success || !double.TryParse(m.Groups["v"].Value.Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out var v) || v < 1 || v > 200) return false;
            value = (int)Math.Round(v);
            return true;
        }

        /// <summary>
        /// Keeps heights between 2 and 600 m.
        /// </summary>
        private static double Clamp(double meters) => Math.Max(MinHeight, Math.Min(MaxHeight, meters));

        private static string Get(IDictionary<string, string> tags, string key) =>
            tags.TryGetValue(key, out var v) ? v : null;

        /// <summary>
        /// Only one unsigned number with an optional unit is accepted; ranges, lists and negative
        /// values fail to match.
        /// </summary>
        private static readonly Regex HeightPattern = new Regex(@"^\s*(?<v>\d+(?:[.,]\d+)?)\s*(?<u>ft|feet|foot|m|metres|meters)?\s*$",
            RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
    }

    /// <summary>Prisma dell'edificio: impronta in metri, quota di base e di sommità.</summary>
    public sealed class BuildingPrism
    {
        /// <summary>Identificativo dell'edificio.</summary>
        public string Id { get; set; }
        /// <summary>Nome dell'edificio, se presente.</summary>
        public string Name { get; set; }
        /// <summary>Perimetro esterno.</summary>
        public List<Point2D> Outer { get; set; } = new List<Point2D>();
        /// <summary>Buchi interni (cortili).</summary>
        public List<List<Point2D>> Holes { get; set; } = new List<List<Point2D>>();
        /// <summary>Quota della base.</summary>
        public double Base { get; set; }
        /// <summary>Quota della sommità.</summary>
        public double Top { get; set; }
        /// <summary>Altezza dell'edificio.</summary>
        public double Height { get; set; }
        /// <summary>Fonte dell'altezza (tagged/levels/stimata).</summary>
        public HeightSource Source { get; set; }
        /// <summary>Numero di piani, se presente.</summary>
        public int? Levels { get; set; }
        /// <summary>Area dell'impronta in metri quadri.</summary>
        public double FootprintArea { get; set; }

        /// <summary>Descrizione dell'edificio con nome, altezza, origine dell'altezza e
        /// identificativo; le stime iniziano con STIM.</summary>
        public string Comment =>
            string.Format(CultureInfo.InvariantCulture, "{0}{1} - {2}, {3}, osm {4} [{5}]",
                Source == HeightSource.Estimated ? "STIM " : string.Empty,
                string.IsNullOrWhiteSpace(Name) ? "Edificio" : Name, Height,
                Source == HeightSource.Tagged ? "dichiarata"
                    : Source == HeightSource.Levels ? Levels + " piani x " + BuildingHeights.LevelHeight.ToString("0.##", CultureInfo.InvariantCulture) + " m" : "media del dato",
                Id, Generator.AppName);
    }
}
