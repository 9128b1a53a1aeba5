/*
 * Omega model built on Triumph3. It reports Linux, AGC, the new spectrum style, internal radios
 * 'a' and 'b' and a calibration check of 1.0, and turns compass and levels off.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class OmegaGnssReceiver : Triumph3GnssReceiver
    {
        #region Overrides of SpecificModelBase

        /// <summary>
        /// Starts as true but keeps a setter, so it can be changed later.
        /// </summary>
        public override bool IsNewSpectrum { get; set; } = true;
        public override bool HasAgc { get; } = true;
        public override float CalibMatrixCheck { get; } = 1.0f;

        public override char[] InternalRadios { get; } = { 'a', 'b' };

        #endregion

        public OmegaGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Omega;

        #region Overrides of SpecificModelBase

        public override bool HasCompass => false;

        public override bool HasLevels => false;

        public override bool IsLinux => true;

        #endregion
    }
}
