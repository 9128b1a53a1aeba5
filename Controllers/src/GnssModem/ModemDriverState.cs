/*
 * Snapshot of a modem driver's state that derives port names from the raw port string; the state
 * counts as valid only when that string is non-empty.
 */
using Gnss.RcModels;

namespace Controllers.GnssModem
{
    /// <summary> Состояние драйвера модема. </summary>
    public struct ModemDriverState
    {
        #region Properties

        public char Driver { get; set; }
        public RcModel Model { get; set; }
        public string ModemMode { get; set; }
        public string ModemPortRaw { get; set; }
        public string ModemState { get; set; }

        public string ModemPort
        {
            get
            {
                // A null or empty raw port yields an empty string; otherwise all leading slashes
                // are removed, so "/dev/x" becomes "dev/x".
                return IsValid ? ModemPortRaw.TrimStart('/') : string.Empty;
            }
        }

        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(ModemPortRaw);
            }
        }

        public string ModemDaisyChainPort
        {
            get
            {
                return (Model == RcModel.Modem6Ardu || Model == RcModel.ArduRTK) && Driver == 'c' ? "dev/ser/d" : ModemPort;
            }
        }

        #endregion
    }
}
