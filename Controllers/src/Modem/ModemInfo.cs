using Communication.Radio;
using Utilities;

namespace Controllers.Modem
{
    /// <summary>
    /// Modem details as read from the modem when its session opened (IModemModel.GetSessionInfo);
    /// details this modem does not report keep their defaults.
    /// </summary>
    public class ModemInfo : IModem
    {
        public ModemType Model { get; set; }

        public ModemStaticInfo McuInfo { get; }

        public ModemStaticInfo RadioInfo { get; set; }

        public string OwnAdrress { get; set; }

        public string ModemInfoTitle
        {
            get { return ModemDefaultName; }
        }

        public string McuExt { get; }

        public string AwMcuExt { get; }

        public bool McuAwUpdateAvailable { get; }

        public bool McuUpdateAvailable { get; }

        public bool FwUpdateAvailable { get; }

        public bool IsMcu { get; set; }

        public string Route { get; }

        public string CurPort { get; }

        public string Rs { get; }

        public string JRadioModemType { get; }

        public string McuVer { get; }

        public UUID McuUuid { get; }

        public bool IsSwitchedRadio { get; }

        public string SwitchType { get; }

        /// <summary>
        /// On when the modem's Bluetooth link points at some device, i.e. the modem is paired.
        /// </summary>
        public bool BltModeOn
        {
            get
            {
                return !string.IsNullOrEmpty(DestAddr) &&
                       DestAddr.Replace(":", string.Empty) != Communication.Radio.Constants.EmptyAddr;
            }
        }

        public string DestAddr { get; set; }

        public DataInterface DataInterface { get; set; }

        public string ModemDefaultName
        {
            get { return RadioInfo == null ? string.Empty : RadioInfo.DefaultName; }
        }
    }
}
