/*
 * Manages one TcpClient connection. Open and OpenAsync create a client, connect it, and call the
 * virtual GetStream hook so a subclass can set up its own stream; sends and reads use the virtual
 * Stream property. AsyncRead passes 4096-byte chunks to ProduceAsync until the stream ends, then
 * completes Target and closes. IsOpen gates sending and closing, and Close shuts the socket down
 * in both directions before closing the client.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AndroidSupport.Transport;
using Utilities;
using Constants = AndroidSupport.Transport.Constants;

namespace Communication.Transport
{
	public class TcpTransport : TransportBase
	{
		protected TcpClient TcpClient;
		protected readonly string Address;
		private readonly int _port;
		private readonly string _logicalPort = string.Empty;
		private readonly string _password = string.Empty;
		/// <summary>
		/// Reused by every read, so each chunk is copied out before it is handed on.
		/// </summary>
		private readonly byte[] _buffer = new byte[4096];
		private bool _disposed;
		public bool Raw { get; set; }
		protected virtual Stream Stream
		{
			get { return TcpClient.GetStream(); }
		}
		public TcpTransport(string address, int port, string logicalPort, string password, bool raw)
		{
			Address = address;
			_port = port;
			_logicalPort = logicalPort;
			_password = password;
			Raw = raw;
		}
		public TcpTransport(TcpProperties properties) : this(properties.Address, properties.Port, properties.LogicalPort, properties.Password, properties.Raw) { }
		/// <summary>
		/// Takes an already connected client and marks the transport open without connecting or
		/// calling GetStream.
		/// </summary>
		public TcpTransport(TcpClient client)
		{
			TcpClient = client;
			IsOpen = true;
		}
		public override async Task<bool> OpenAsync()
		{
			TcpClient = new TcpClient {ExclusiveAddressUse = true};
			IsOpen = await OpenTcpPortAsync();
			return IsOpen;
		}
		public override bool Open()
		{ 
			TcpClient = new TcpClient { ExclusiveAddressUse = true };
			IsOpen = OpenTcpPort();
			return IsOpen;
		}
		public override void SendBytes(byte[] bytes)
		{ 
 			// Returns silently when closed. Unlike the serial transport, write exceptions reach
 			// the caller.
 			if (!IsOpen) {return;}
			Stream.Write(bytes, 0, bytes.Length);
		}
		public override void Login()
		{
			// With no logical port a bare newline is sent. Otherwise the logical port is sent
			// followed by a newline.
			if (string.IsNullOrEmpty(_logicalPort))
			{
				
				Send(System.Text.Encoding.ASCII.GetBytes("\n"));
				return;
			}

			Send(System.Text.Encoding.ASCII.GetBytes(_logicalPort + "\n"));
		}
		public override void Password()
		{
			Send(System.Text.Encoding.ASCII.GetBytes(_password + "\n"));
		}

		public override string ChannelInfo
		{
			get
			{
				// Trailing commas are trimmed, so an empty logical port turns "TCP host:23, " into
				// "TCP host:23".
				return string.Format(CultureInfo.CurrentCulture, "TCP {0}:{1}, {2}", Address, _port, _logicalPort).Trim().Trim(',');
			}
		}

		public override string RtChannelInfo
		{

			get
			{
				string addrStr;
				// IP literals and other non-DNS names are used as given. A DNS name is resolved to
				// its first address, and a failed lookup throws out of this getter.
				if (Uri.CheckHostName(Address) != UriHostNameType.Dns)
				{
					addrStr = Address;
				}
				else
				{
					IPHostEntry host = Dns.GetHostEntry(Address);
					addrStr = host.AddressList.Length != 0 ? host.AddressList[0].ToString() : Address;
				}
				return string.Format(
					CultureInfo.CurrentCulture, "TCP:{0}:{1}:{2}:{3}", addrStr, _port,
					LogicalPort == 0 ? string.Empty : LogicalPort.ToString(),
					_password).Trim().Trim(':');
			}
		}

		public bool OpenTcpPort()
		{
			// Every exception becomes false, and unlike the async version Error is left unchanged.
			try
			{
				TcpClient.Connect(Address, _port);
				GetStream();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool IsTcpRaw { get { return Raw; } }

		public override int ReadTimeout
		{
			get { return 30000; }
		}

		public async Task<bool> OpenTcpPortAsync()
		{
			try
			{
				await TcpClient.ConnectAsync(Address, _port);
				GetStream();
				return true;
			}
			catch (SocketException ex)
			{
				Logger.TraceError(ex);
				Error = ex.Message;
				return false;
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
				Error = ex.Message;
				return false;
			}
		}

		public override async Task AsyncRead()
		{
			try
			{
				// This early return still passes through finally, so Target is completed even when
				// nothing was read.
				if (_disposed || !IsOpen)
				{
					return;
				}
				while (IsOpen && Stream.CanRead)
				{
					int read = 0;
					read = await Stream.ReadAsync(_buffer, 0, 4096).ConfigureAwait(false);
					if (read == 0) { break; }
					var data = new byte[read];
					Buffer.BlockCopy(_buffer, 0, data, 0, read);
					await ProduceAsync(data);
				}
			}
			catch (SocketException e)
			{
				Logger.TraceError(e);
			}
			catch (ObjectDisposedException e)
			{
				Logger.TraceError(e);
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
			finally
			{
				Target.Complete();
				// Close returns at once if the transport is already closed or disposed.
				Close();
			}
		}

		protected virtual void GetStream(){}

		public override void Close()
		{
			if (_disposed || !IsOpen)
			{
				return;
			}
			Logger.TraceInfo("Tcp Close " + ChannelInfo);
			TcpClientClose();
			base.Close();
		}

		private void TcpClientClose()
		{
			if (!IsOpen)
			{
				return;
			}
			// IsOpen is cleared first, so a second Close, such as the one in AsyncRead's finally,
			// returns early.
			IsOpen = false;
			SocketClose();
			ClientClose();
		}

		private void SocketClose()
		{
			Logger.TraceInfo("SocketClose ");
			if (_disposed)
			{
				return;
			}
			try
			{
				if (TcpClient == null || TcpClient.Client == null)
				{
					return;
				}
				// Shutting down both directions ends any pending ReadAsync before the client is
				// closed.
				TcpClient.Client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		private void ClientClose()
		{
			if (_disposed)
			{
				return;
			}
			Logger.TraceInfo("ClientClose ");
			try
			{
				if (TcpClient == null)
				{
					return;
				}
				TcpClient.Close();
				IsOpen = false;
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		/// <summary>
		/// Disposal closes the connection once, and later calls return immediately.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}
			if (disposing)
			{
				Close();
			}
			_disposed = true;
			base.Dispose(disposing);
		}
	}
}
