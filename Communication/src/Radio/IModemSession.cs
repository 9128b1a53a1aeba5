using System.Threading.Tasks;

namespace Communication.Radio
{
    /// <summary>
    /// Command link to a radio modem: command mode, Bluetooth state, reboot waits and the
    /// command/answer exchange the modem state processors run on.
    /// </summary>
    public interface IModemSession
    {
        /// <summary>Bluetooth address of the modem.</summary>
        string OwnAddress { get; }

        ModemStaticInfo Info { get; }

        ModemType Model { get; }

        bool IsMcu { get; }

        bool IsWaitingReconnect { get; }

        Task<bool> CmdModeOn();

        Task<bool> CmdModeOff();

        /// <summary>Marks that a USB Bluetooth modem is about to reboot and reconnect.</summary>
        void SetWaitUsbBltReboot();

        Task WaitJLinkRebootProcess();

        Task<bool> GetBltInfo();

        /// <summary>
        /// Sends the command text and gathers the reply until it matches ValidAnswer or Timeout
        /// passes.
        /// </summary>
        Task<ModemAnswer> SendCommand(ModemCommand command);
    }
}
