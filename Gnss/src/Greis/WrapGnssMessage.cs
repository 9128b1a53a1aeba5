/*
 * Unwraps a receiver message whose body carries another message behind a one-byte id. Byte 0 is
 * the id. The rest is read either as a GNSS message (a 5-byte header, then the body) or as NMEA
 * text.
 */
using DorvoTor;
using System.Linq;
using System.Text;

namespace Gnss.Greis
{
    public class WrapGnssMessage : GnssMessage
    {
        public WrapGnssMessage(string header, byte[] body) : base(header, body)
        {
        }

        public byte Id { get { return (Body != null && Body.Length > 0) ? Body[0] : (byte) 0; } }

        public override GnssMessage GetWrappedMessage()
        {
            // Example: a 10-byte body gives a header from bytes 1 to 5 and a 4-byte body from
            // bytes 6 to 9. Exactly 6 bytes gives an empty inner body.
            if (Body == null || Body.Length < 6) return null;

            return new GnssMessage(
                Encoding.UTF8.GetString(Body.Skip(1).Take(5).ToArray()),
                Body.Skip(6).ToArray());
        }

        public override NmeaMessage GetWrappedNmeaMessage()
        {
            if(Body==null || Body.Length<1 )
            {
                return null;
            }
            // A body holding only the id byte gives empty text.
            return new NmeaMessage { Text = Encoding.UTF8.GetString( Body.Skip(1).ToArray() ) };
        }
    }
}
