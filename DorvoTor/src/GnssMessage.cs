/*
 * Wraps one message as a five-character text header plus a byte body whose length is read from the
 * header, and exposes the header's first two characters as the message type. The wrapped-message
 * accessors are virtual; in this class the message wraps only itself and returns no NMEA message.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Diagnostics;
using Utilities;
using DorvoTor.Interfaces;

namespace DorvoTor
{
    public class GnssMessage : IGnssMessage
    {
        public string Header { get; private set; }

        public int Lenght { get; private set; }

        public GnssMessage(string header, byte[] body)
        {
            
            // Characters 2 to 4 of the header are parsed as hex, so "00A" gives a Lenght of 10 and
            // keeps the first 10 body bytes. A header of any other length leaves Header null,
            // Lenght 0 and Body null; a failed parse keeps Header but leaves Lenght 0 and Body
            // null.
            if (header.Length == 5)
            {
                Header = header;

                ushort len;
                bool Result;
                Result = ushort.TryParse(Header.Substring(2,3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out len);

                if (Result == true)
                {
                    Lenght = len;
                    // A body shorter than Lenght leaves Body null, while a longer body is trimmed
                    // to Lenght bytes.
                    if(body.Length>=Lenght)
                          Body = body.Take(Lenght).ToArray();
                }

            }
               
        }
        

        public byte[] Body { get; private set; }

        public virtual string MessType
        {
            get
            {
                try
                {
                    // A null Header returns null. Otherwise Header has five characters, so the
                    // exception path only logs and rethrows as DravirixNetException.
                    return Header?.Substring(0, 2);
                }
                catch (Exception Ex)
                {
                    Debug.WriteLine("MessType Error "+ Header);
                    Logger.TraceInfo("MessType Error " + Header);
                    Logger.TraceError(Ex);
                    throw new DravirixNetException("MessType Error " + Header);
                }

            }
        }

        public virtual GnssMessage GetWrappedMessage()
        {
            return this;
        }

        public virtual NmeaMessage GetWrappedNmeaMessage()
        {
            return null;
        }
    }
}
