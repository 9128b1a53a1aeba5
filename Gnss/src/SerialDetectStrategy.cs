using System.Globalization;
using System.Threading.Tasks;
using Gnss.Greis;
using Constants = Communication.Constants;

namespace Gnss
{
    /// <summary>
    /// Detection on a serial port. The local port opens without flow control, so the receiver's
    /// RTS/CTS is switched off first; once the receiver answers, both sides get the flow control
    /// the user chose. Restoring puts the port (both ends) back at the user's rate, which a scan
    /// for the receiver may have left elsewhere.
    /// </summary>
    public class SerialDetectStrategy : DetectStrategy
    {
        public SerialDetectStrategy(GnssSession session) : base(session)
        {
        }

        public override async Task<bool> DetectDevice()
        {
            Session.Send(Communication.Constants.RtsCtsCommand);
            if (!await ReadIdentity()) return false;
            return await SetHandshake();
        }

        public override async Task RestorePort()
        {
            await base.RestorePort();
            if (Session.PortMatch()) return;
            if (Transport.IsBaudRateChangable && Session.PortBaudRate != Transport.UserBaudRate)
            {
                // The receiver answers at the old rate, then both ends move.
                await Request(new GreisCommand(GreisCommandType.set, "rate", "/par/cur/term/rate",
                    Transport.UserBaudRate.ToString(CultureInfo.InvariantCulture)));
                if (!await Session.ConfigureBaudRate()) return;
            }
            await SetHandshake();
        }

        /// <summary>
        /// RTS/CTS on at the receiver, then at the local port, when the user wants it.
        /// </summary>
        private async Task<bool> SetHandshake()
        {
            if (!Transport.RtsEnable) return true;
            await Request(new GreisCommand(GreisCommandType.set, "rts", "/par/cur/term/rtscts", "on"));
            return await Session.ConfigureHandshake();
        }
    }
}
