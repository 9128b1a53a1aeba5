/*
 * Local-plane solution with N, E, U and Sep doubles, Grid and Geoid bytes and projection fields.
 * Derived properties give enum views and a height difference.
 */
using DorvoTor.Enums;

namespace DorvoTor.Messages
{
    public class PositionInLocalPlaneMessage : TelnerenMessageSol
    {
        public PositionInLocalPlaneMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public double N { get; set; }
        public double E { get; set; }
        public double U { get; set; }
        public double Sep { get; set; }
        public float PSigma { get; set; }
        public byte Grid { get; set; }
        public byte Geoid { get; set; }
        public ushort Prj { get; set; }
        public byte GridZone { get; set; }
        public ushort ChIssue { get; set; }
        /// <summary>
        /// These are plain enum casts, so a byte with no matching member passes through as an
        /// unnamed enum value.
        /// </summary>
        public Grid GridEnum { get { return (Grid)Grid; } }
        public Geoid GeoidEnum { get { return (Geoid)Geoid; } }
        /// <summary>
        /// U minus Sep: a U of 120.5 and a Sep of 30.2 give 90.3.
        /// </summary>
        public double Ho { get { return U - Sep; } }
    }
}
