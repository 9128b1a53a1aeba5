/*
 * Read-only view of one framed message: header, type, length, body, and wrappers into GnssMessage
 * or NmeaMessage.
 */
namespace DorvoTor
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
