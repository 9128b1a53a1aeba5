/*
 * Defines CAN channel settings and a CAN transport that TransportFactory selects when it is given
 * a CanProperties. ParseProperty returns a fresh CanProperties without reading the dictionary, and
 * both transport constructors leave the instance with only the TransportBase defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace Communication.Transport
{
    public class CanProperties : IChannelInfo
    {
        public string ChannelInfo
        {
            get { throw new NotImplementedException(); }
        }

        public string GetAddressString()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The keys in properties are left unread, so every call yields an equivalent empty
        /// settings object.
        /// </summary>
        public static CanProperties ParseProperty(Dictionary<string, string> properties)
        {
            return new CanProperties() { };
        }
    }

    public class CanTransport : TransportBase
    {
        public override string ChannelInfo
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The properties argument is not stored, and construction runs through the parameterless
        /// constructor.
        /// </summary>
        public CanTransport(CanProperties properties)
            : this()
        {
        }

        public CanTransport()
        {
        }
        
        public override void Close()
        {
            throw new NotImplementedException();
        }

        public override Task<bool> OpenAsync()
        {
            throw new NotImplementedException();
        }

        public override void SendBytes(byte[] bytes)
        {
            throw new NotImplementedException();
        }

        public override bool Open()
        {
            throw new NotImplementedException();
        }

        public override Task AsyncRead()
        {
            throw new NotImplementedException();
        }
   }
}
