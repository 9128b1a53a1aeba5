/*
 * Extends the TCP transport by wrapping the connected socket stream in an SslStream. The base open
 * methods call GetStream right after connecting, and all reads and writes then go through the
 * overridden Stream property.
 */
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Communication.Transport
{
	public class TcpSslTransport : TcpTransport
	{
		private SslStream _stream;
		private bool _disposed;
		protected override Stream Stream { get { return _stream; } }

		public TcpSslTransport(string address, int port, string logicalPort, string password, bool raw) : base(address, port, logicalPort, password, raw)
		{}
		public TcpSslTransport(TcpProperties properties) : base(properties)
		{}
		public TcpSslTransport(TcpClient client) : base(client) { }
		protected override void GetStream()
		{
			// Passing false means closing the SslStream also closes the underlying network stream.
			var sslStream = new SslStream(TcpClient.GetStream(), false, ValidateServerCertificate, null);
			SslProtocols sslProto = SslProtocols.Tls| SslProtocols.Tls11 | SslProtocols.Tls12;
			// Authenticates against Address as the host name, allows TLS 1.0 to 1.2 and checks
			// revocation. A failure here throws into the base open methods, which then report the
			// open as failed.
			sslStream.AuthenticateAsClient(Address, null, sslProto, true);
			_stream = sslStream;
		}

		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// The certificate is accepted only when the policy check found no errors.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public override string ChannelInfo
		{
			get
			{
				return base.ChannelInfo + ", " + AndroidSupport.Transport.Constants.SslProperty;
			}
		}

		/// <summary>
		/// The SSL stream is closed before the base class closes the client.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(_disposed){return;}
			if (disposing)
			{
				if (_stream != null)
				{
					Stream.Close();
				}
			}
			_disposed = true;
			base.Dispose(disposing);
		}
	}
}
