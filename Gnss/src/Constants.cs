namespace Gnss
{
    /// <summary>
    /// Model lists and output-set texts of the receiver settings screens.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Models whose modem has a driver but is not built in, so it is reached over the
        /// receiver's Bluetooth link (upper-case model names).
        /// </summary>
        public static readonly string[] ModemViaBluetooth = { "DELTA" };

        /// <summary>
        /// Models with a compass or an IMU on board (upper-case model names).
        /// </summary>
        public static readonly string[] SensorModels = { "TRIUMPH3", "SIGMA_DMI", "DELTA_DMI", "TRE_DUO_IMU" };

        /// <summary>
        /// Tooltip of a port output picker; the port name is appended.
        /// </summary>
        public const string OutputTooltip = "Messages output to port ";

        /// <summary>
        /// Name of the empty output set (OutMsgSet of SetType.none).
        /// </summary>
        public const string OutputNone = "NONE";

        /// <summary>
        /// Shown as the output set when the port outputs a list that matches no known set.
        /// </summary>
        public const string UserDefined = "USER DEFINED";
    }
}
