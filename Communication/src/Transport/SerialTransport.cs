/*
 * Wraps a SerialPort built from fixed constructor settings and exposes it as a transport.
 * OpenComPort closes any earlier port, builds and opens a new one, then sizes the read buffer from
 * the block size. AsyncRead then reads chunks in a loop and hands a copy of each to ProduceAsync
 * until the stream ends or fails, and then completes Target. Open failures come back through Error
 * rather than as exceptions. The driver kind sets the block size, the info strings and the
 * capability flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using AndroidSupport.Transport;
using Utilities;
using Constants = AndroidSupport.Transport.Constants;

namespace Communication.Transport
{
	public class SerialTransport : TransportBase
	{
		/// <summary>
		/// Assigned only after a port opens successfully, so it stays null until the first
		/// successful OpenComPort.
		/// </summary>
		private SerialPort _comPort;
		private readonly string _port;
		private readonly Parity _parity;
		private readonly int _dataBits;
		private readonly StopBits _stopBits;
		private readonly int _baudRate;
		protected readonly SerialDriver _driver;
		private readonly bool _rtsEnable;
		/// <summary>
		/// Starts at the default size and is raised to MaxBlockSize in OpenComPort for
		/// baud-changeable drivers. It sets both the port's ReadBufferSize and the length of
		/// _buffer.
		/// </summary>
		private int _blockSize = Constants.DefaultBlockSize;
		/// <summary>
		/// Allocated after each successful open and reused by every read, so AsyncRead copies each
		/// chunk before passing it on.
		/// </summary>
		private byte[] _buffer;
		private bool _disposed;
		private bool _flush;

		public SerialTransport(SerialProperties properties) : this(properties.Port, properties.BaudRate, properties.Parity, properties.DataBits, 
			properties.StopBits, properties.RtsEnable, properties.Driver)
		{ }
		public SerialTransport(string port, int baudRate, Parity parity, int dataBits, StopBits stopBits, bool rtsEnable, SerialDriver driver)
		{
			_port = port;
			_baudRate = baudRate;
			_parity = parity;
			_dataBits = dataBits;
			_stopBits = stopBits;
			_rtsEnable = rtsEnable;
			_driver = driver;
		}

		/// <summary>
		/// Fixed-rate drivers show the port name and the localized driver description. Others show
		/// the current baud rate. PortName is empty before an open.
		/// </summary>
		public override string ChannelInfo
		{
			get
			{
				if (!IsBaudRateChangable)
				{
					return string.Format(CultureInfo.InstalledUICulture, "Serial: {0} ({1})", PortName, _driver.GetLocalizedDescription());
				}
				return string.Format(CultureInfo.InstalledUICulture, "Serial:{0} : {1}", PortName, PortBaudRate);
			}
		}

		/// <summary>
		/// Fixed-rate drivers always report 115200 here, not the port's rate. Otherwise ChannelInfo
		/// loses all its spaces, so "Serial:COM3 : 9600" becomes "Serial:COM3:9600".
		/// </summary>
		public override string RtChannelInfo
		{
			get
			{
				if (!IsBaudRateChangable)
				{
					return string.Format(CultureInfo.InstalledUICulture,"Serial:{0}:115200", PortName);
				}
				return ChannelInfo.Replace(" ", "");
			}
		}
		/// <summary>
		/// Error is cleared first because OpenComPort signals failure only by setting it; a stale
		/// message would make a good open look failed.
		/// </summary>
		public override bool Open()
		{
			Error = string.Empty;
			OpenComPort();
			return string.IsNullOrEmpty(Error);
		}

		public override async Task<bool> OpenAsync()
		{
			Error = string.Empty;
			await Task.Run(() => OpenComPort());
			return string.IsNullOrEmpty(Error);
		}

        /// <summary>
        /// Returns silently when the port is closed. Timeout and IO errors close the transport,
        /// while any other exception is only logged and the port stays open.
        /// </summary>
        public override void SendBytes(byte[] bytes)
		{
			if (!_comPort.IsOpen)
			{
				return;
			}
			try
			{
				_comPort.Write(bytes, 0, bytes.Length);
			}
			catch (TimeoutException ex)
			{
				Logger.TraceError(ex);
				Logger.TraceError("TimeoutException close");
				Close();
			}
			catch (IOException ex)
			{
				Logger.TraceError(ex);
				Logger.TraceError("IOException close");
				Close();
			}
			catch (Exception exception)
			{
				Logger.TraceError(exception);
			}
		}
		public override async Task AsyncRead()
		{
			// Without a port there is nothing to read, and Target is not completed on this path.
			if (_comPort == null || !_comPort.IsOpen)
			{
				return;
			}
			try
			{
				while (_comPort.BaseStream.CanRead)
				{
					// Reads at most _blockSize bytes into the shared buffer.
					int read = await _comPort.BaseStream.ReadAsync(_buffer, 0, _blockSize).ConfigureAwait(false);
					if (read == 0) { break; }
					// The copy keeps the next read from overwriting bytes already handed to
					// ProduceAsync.
					var data = new byte[read];
					Buffer.BlockCopy(_buffer, 0, data, 0, read);
					// Time of day in UTC milliseconds, so the value wraps back to zero at
					// midnight.
					LastDataTod = DateTime.UtcNow.TimeOfDay.TotalMilliseconds;
					await ProduceAsync(data);
				}
				// Completing Target on normal exit and in each catch lets consumers see the end of
				// the stream. Exception types not caught here propagate without completing it.
				Target.Complete();
			}
			catch (IOException ex)
			{
				Target.Complete();
				Logger.TraceError(ex);
			}
			catch (InvalidOperationException ex)
			{
				Target.Complete();
				Logger.TraceError(ex);
			}
			catch (UnauthorizedAccessException ex)
			{
				Target.Complete();
				Logger.TraceError(ex);
			}
		}

		/// <summary>
		/// Drops pending output and input, then flushes the stream. The port must exist and be
		/// open.
		/// </summary>
		internal override void ClearBuffers()
		{
			_comPort.DiscardOutBuffer();
			_comPort.DiscardInBuffer();
			_comPort.BaseStream.Flush();
		}

		/// <summary>
		/// Does nothing when no port was ever created, and base.Close is not called then. Otherwise
		/// errors from closing are swallowed so base.Close still runs.
		/// </summary>
		public override void Close()
		{
			if (_comPort != null)
			{
				Logger.TraceInfo("Com port close " + _comPort.PortName);
				try
				{
					if (_comPort.IsOpen)
					{
						try
						{
							ClearBuffers();
						}
						catch (IOException ex)
						{
							Logger.TraceError(ex);
						}
						_comPort.Close();
					}
					else { _comPort.Dispose(); }
				}
				catch (Exception)
				{
				}
				base.Close();
			}
		}

		public override bool IsOpen { get { return _comPort != null && _comPort.IsOpen; } }

		public string PortName
		{
			get
			{
				if (_comPort != null)
				{
					return _comPort.PortName;
				}
				return string.Empty;
			}
		}

		public override int PortBaudRate
		{
			get
			{
				if (_comPort != null)
				{
					return _comPort.BaudRate;
				}
				return 0;
			}
			// Pending output is discarded before the rate changes and LastDataTod is stamped. The
			// setter has no effect before a port exists.
			set
			{
				if (_comPort != null)
				{
					_comPort.DiscardOutBuffer();
					LastDataTod = DateTime.UtcNow.TimeOfDay.TotalMilliseconds;
					_comPort.BaudRate = value;
				}
			}
		}
		public override void SetHandshake()
		{
			if (_comPort != null)
			{
				_comPort.Handshake = RtsEnable ? Handshake.RequestToSend : Handshake.None;
			}
		}
		public override void SetBaudRate()
		{
			if (_comPort != null)
			{
				_comPort.BaudRate = _baudRate;
			}
		}
		public override int UserBaudRate { get { return _baudRate; } }
		public override bool RtsEnable { get { return _rtsEnable; } }
		/// <summary>
		/// True when the port runs at the configured rate and, if RTS is enabled, uses
		/// RequestToSend handshaking. With RTS disabled the handshake is not checked.
		/// </summary>
		public override bool PortMatch()
		{
			return _comPort != null &&
					_comPort.BaudRate == _baudRate &&
					((RtsEnable && _comPort.Handshake == Handshake.RequestToSend) || !RtsEnable);
		}
		/// <summary>
		/// Both this and WriteTimeout dereference _comPort directly, so they need a port that has
		/// been opened.
		/// </summary>
		public Handshake Handshake
		{
			get { return _comPort.Handshake; }
			set { _comPort.Handshake = value; }
		}

		public int WriteTimeout
		{
			get { return _comPort.WriteTimeout; }
			set { _comPort.WriteTimeout = value; }
		}

		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "COM")]
		public void OpenComPort()
		{
			Logger.TraceError("OpenComPort close");
			// Any previous port is closed before a new one is built.
			Close();
            SerialPort portTry = null;
			try
			{
				portTry = new SerialPort(_port, _baudRate);
				// Only non-default parity, data bits and stop bits are assigned, leaving the
				// SerialPort defaults otherwise.
				if (_parity != Parity.None)
				{
					portTry.Parity = _parity;
				}
				if (_dataBits != 8)
				{
					portTry.DataBits = _dataBits;
				}
				if (_stopBits != StopBits.One)
				{
					portTry.StopBits = _stopBits;
				}
				// RTS is raised and handshaking turned off here whatever _rtsEnable says.
				// SetHandshake applies the configured handshake later.
				portTry.RtsEnable = true;
				portTry.Handshake = Handshake.None;
				if (IsBaudRateChangable)
				{
					_blockSize = Constants.MaxBlockSize;
				}
				portTry.ReadBufferSize = _blockSize;
				portTry.Open();
				//set fixed after open
				portTry.WriteTimeout = 500;
				_comPort = portTry;
				if (_comPort != null)
				{
					ClearBuffers();
					_buffer = new byte[_blockSize];
				}
				// Clearing portTry hands ownership to _comPort, so finally does not close the open
				// port. If an exception occurs earlier, finally closes the partly built port.
				portTry = null;
			}
			catch (IOException exception)
			{
				Error = exception.Message;
				Logger.TraceError(exception);
			}
			catch (UnauthorizedAccessException exception)
			{
				Error = exception.Message;
				Logger.TraceError(exception);
			}
			catch (ArgumentException exception)
			{
				Error = exception.Message;
				Logger.TraceError(exception);
			}
			finally
			{
				if (portTry != null)
				{
					Logger.TraceInfo("Com port close finally");
					portTry.Close();
				}
			}
		}

		public override bool IsBaudRateChangable
		{
			get
			{
				// Only Ftdi and BluetoothSerial drivers count as baud-changeable. This choice
				// drives the block size and the info formats.
				return _driver == SerialDriver.Ftdi || _driver == SerialDriver.BluetoothSerial;
			}
		}
		public override bool IsSerial
		{
			get { return _driver == SerialDriver.BluetoothSerial; }
		}
		public override bool IsFtdi
		{
			get { return _driver == SerialDriver.Ftdi; }
		}
		public override bool IsFtdiSerial
		{
			get { return _driver == SerialDriver.FtdiAsSerial; }
		}
		public override bool IsBlt
		{
			get { return _driver == SerialDriver.BltTv; }
		}
		public override bool IsUsb
		{
			get { return _driver == SerialDriver.Comtal || _driver == SerialDriver.Tytera; }
		}
		public override bool IsNewUsb
		{
			get { return _driver == SerialDriver.Comtal; }
		}
		public override bool NeedPing
		{
			// True for the BluetoothSerial, Ftdi, BltTv and Comtal drivers, and false for Tytera
			// and FtdiAsSerial.
			get { return IsSerial || IsFtdi || IsBlt || IsNewUsb; }
		}

		/// <summary>
		/// The port is disposed once, and base.Dispose runs on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing && _comPort != null)
				{
					_comPort.Dispose();
				}
				_disposed = true;
			}
			base.Dispose(disposing);
		}
	}
}
