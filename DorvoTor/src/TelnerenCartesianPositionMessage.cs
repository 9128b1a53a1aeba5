using System.Diagnostics.CodeAnalysis;

namespace DorvoTor
{
    /// <summary>
    /// Bare ECEF point with no sigma or solution type, used for each rover entry in PuMessage.
    /// </summary>
    public struct CartesianPos
    {
        /// <summary>
        /// X coordinate of antenna phase center in ECEF
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Y coordinate of antenna phase center in ECEF
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// Z coordinate of antenna phase center in ECEF
        /// </summary>
        public double Z { get; set; }
    }

    /// <summary>
    /// ECEF antenna position carrying the solution type inherited from TelnerenMessageSol.
    /// </summary>
    public class CartesianPositionMessage : TelnerenMessageSol
    {
        /// <summary>
        /// The suppression is for the analyzer only and has no effect at run time.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        public CartesianPositionMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// X coordinate of antenna phase center in ECEF
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y coordinate of antenna phase center in ECEF
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Z coordinate of antenna phase center in ECEF
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// STD of position, m
        /// </summary>
        public float pSigma { get; set; }
    }
}
