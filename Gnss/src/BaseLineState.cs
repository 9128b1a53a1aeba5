namespace Gnss
{
    /// <summary>
    /// Dual-antenna baseline settings read by IRcModel.GetDuoBaselineState.
    /// </summary>
    public class BaseLineState
    {
        /// <summary>
        /// Length found by the last calibration, in metres; NaN when there is none.
        /// </summary>
        public float CalibLen { get; set; } = float.NaN;

        /// <summary>
        /// Fixed length set by the user, in metres.
        /// </summary>
        public float FixedLen { get; set; }

        /// <summary>
        /// Whether the fixed length is used.
        /// </summary>
        public bool UserUse { get; set; }

        /// <summary>
        /// Empty when the state was read without error.
        /// </summary>
        public string Error { get; set; }
    }
}
