/*
 * An immutable rectangle in UTM metres tagged with one zone. The constructor checks the bound
 * order, and Width, Height and ToString are derived from the four stored bounds.
 */
using System;
using System.Globalization;

namespace CYMERIX.TopoMap.Core.Geo
{
    /// <summary>
    /// A rectangular extent in UTM metres, within one zone.
    /// </summary>
    public sealed class UtmEnvelope
    {
        public UtmEnvelope(double minEasting, double minNorthing, double maxEasting, double maxNorthing, UtmZone zone)
        {
            // Negating the comparisons makes a NaN bound fail too. Equal minimum and maximum are
            // allowed and give zero width or height.
            if (!(minEasting <= maxEasting) || !(minNorthing <= maxNorthing))
            {
                throw new ArgumentException("The envelope minimum must not exceed its maximum.");
            }

            MinEasting = minEasting;
            MinNorthing = minNorthing;
            MaxEasting = maxEasting;
            MaxNorthing = maxNorthing;
            Zone = zone;
        }

        public double MinEasting
        {
            get;
        }

        public double MinNorthing
        {
            get;
        }

        public double MaxEasting
        {
            get;
        }

        public double MaxNorthing
        {
            get;
        }

        public UtmZone Zone
        {
            get;
        }

        public double Width =>
            MaxEasting - MinEasting;

        public double Height =>
            MaxNorthing - MinNorthing;

        /// <summary>
        /// F0 rounds each bound to whole metres, eastings before northings, followed by the zone as
        /// in "17N".
        /// </summary>
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture,
                          "E[{0:F0}..{1:F0}] N[{2:F0}..{3:F0}] {4}",
                          MinEasting,
                          MaxEasting,
                          MinNorthing,
                          MaxNorthing,
                          Zone);
    }
}
