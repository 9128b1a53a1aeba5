/*
 * Exposes a raw message's header, type, length and body, and unwraps it as a binary or NMEA
 * message.
 */
using DorvoTor.Messages;

namespace DorvoTor.Interfaces
{
    public interface IGnssMessage
    {
        string Header { get; }

        string MessType { get; }

        int Lenght { get; }

        byte[] Body { get; }

        GnssMessage GetWrappedMessage();

        NmeaMessage GetWrappedNmeaMessage();
    }
}
