/*
 * Wraps a port as a connection channel that tracks its connection state and serial settings,
 * raising PropertyChanged when State or BaudRate change. For COM ports the constructor loads RTS
 * and baud rate from the port's connection-set properties, and GetConnectionSet writes the current
 * values back under the same keys. Port state updates arrive through the IObserver methods: each
 * one goes to an internal observer whose Last value becomes State, and a nonzero CurrentBaudRate
 * overrides BaudRate. Baud-rate methods do nothing for non-COM ports.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Communication;
using Controllers.Connections;
using Utilities;

namespace Controllers
{
    public class ConnectionChannel : IConnectionChannel, IObserver<PortState>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
	        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IClosableSession Session { get; set; }

        public IPort Port { get; private set; }

        public ConnectionChannelType Type => Port.Type;

        /// <summary>
        /// Reads as NotConnected until the first OnNext or OnCompleted replaces it.
        /// </summary>
        private PortState _state = new PortState {State = NetInterfaces.ConnectionState.NotConnected};
        public PortState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        private readonly PortObserver _observer = new PortObserver { Last = new PortState { State = NetInterfaces.ConnectionState.NotConnected } };
        private int _baudRate = 115200;
        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                _baudRate = value;
                RaisePropertyChanged(nameof(BaudRate));
            }
        }

        public bool RtsEnable { get; set; } = true;
        public string LastDevice { get; set; } = null;

        public RestoreParams RestoreParams { get; set; } = new RestoreParams() { Timeout = 6000, Attempts = 12 };

		public ConnectionChannel(IPort port)
        {
	        Port = port;
            InitComPort();
        }

        public void InitComPort()
        {
            // Non-COM ports keep the field defaults: 115200 baud and RTS enabled.
            if (!(Port is ComPort))
                return;
            Boolean value;
            // A value that fails to parse leaves the current setting untouched, so "abc" keeps
            // 115200.
            if (Boolean.TryParse(Port.ConnectionSet.Properties[Communication.Constants.RtsEnableProperty], out value))
                RtsEnable = value;
            Int32 baud_rate;
            if (Int32.TryParse(Port.ConnectionSet.Properties[Communication.Constants.BaudRateProperty], out baud_rate))
                BaudRate = baud_rate;
        }

        public void SetDefaultBaudRate()
        {
            var comPort = Port as ComPort;
            if (comPort == null)
                return;
            // The description match is case-sensitive. Matching receivers get the port's own
            // default: 1,500,000 baud with the single-port FTDI driver and 3,000,000 otherwise;
            // every other COM device gets 115200.
            if (comPort.Service == "FTSER2K"
            && comPort.Description.Contains("GNSS Receiver"))
            {
                BaudRate = comPort.Driver == SerialDriver.Ftdi
                    ? 1500000
                    : 3000000;
            }
            else
            {
                BaudRate = 115200;
            }
        }

        public void SetModemBaudRate()
        {
            if (!(Port is ComPort))
                return;
            BaudRate = 115200;
        }

        /// <summary>
        /// Returns 0 for non-COM ports, which RestoreBaudRate then ignores for those same ports, so
        /// a store and restore pair is harmless on any port.
        /// </summary>
        public int StoreBaudRate()
        {
			if (!(Port is ComPort))
                return 0;
            return BaudRate;
        }

        public void RestoreBaudRate(int baudRate)
        {
			if (!(Port is ComPort))
				return;
            BaudRate = baudRate;
        }

        public ConnectionSet GetConnectionSet()
        {
            var connectionSet = Port.ConnectionSet;
            if (Port is ComPort)
            {
                // Values are written with ToString, giving forms such as "True" and "115200" that
                // the TryParse calls in InitComPort read back unchanged.
                connectionSet.Properties[Communication.Constants.BaudRateProperty] = BaudRate.ToString();
                connectionSet.Properties[Communication.Constants.RtsEnableProperty] = RtsEnable.ToString();
            }
            return connectionSet;
        }

        #region IObserver

        public void OnNext(PortState value)
        {
            _observer.OnNext(value);
			// State is taken from the inner observer's Last rather than from the incoming value.
			State = _observer.Last;

            // Zero means no rate was reported, so the current BaudRate is kept.
            if (State.CurrentBaudRate != 0)
            {
                BaudRate = State.CurrentBaudRate;
            }
        }

        public void OnError(Exception error)
        {
	        _observer.OnError(error);
        }

        public void OnCompleted()
        {
	        _observer.OnCompleted();
	        State = _observer.Last;
            // Once the stream completes, any rate learned from OnNext is replaced by the device
            // default.
            SetDefaultBaudRate();
        }
        #endregion

        public async Task CloseAsync()
        {
            // With no session there is nothing to close, and the returned task completes at once.
            if (Session != null)
                await Session.CloseSessionAsync();
        }

        public bool IsRestorable { get; set; }
        public bool DelayRestore { get; set; }
        public bool IsModemRestorable { get; set; }
    }
}
