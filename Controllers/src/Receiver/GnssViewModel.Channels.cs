using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Controllers.Connections;
using Controllers.Modem;
using Gnss;
using static Gnss.GreisParamUtilities;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// Sessions locked away from the commands: the daisy chain to a modem, the manual console,
    /// file transfers and the real-time logger.
    /// </summary>
    public partial class GnssViewModel
    {
        private IGnssSession _daisyChaned;
        private IGnssSession _manualCaptured;
        private IGnssSession _fileTransfer;
        private string _rtTerm = string.Empty;
        private string _rtAddress = string.Empty;
        private IConnectionChannel _rtConnector;
        private IDisposable _rtLink;
        private RealTimeLogger _rtLogger;
        private string _statistic = string.Empty;
        private ITargetBlock<byte[]> _dcTarget;

        #region locking

        public IGnssSession DaisyChaned
        {
            get { return _daisyChaned; }
            set
            {
                _daisyChaned = value;
                RaisePropertyChanged(nameof(DaisyChaned));
            }
        }

        public IGnssSession ManualCaptured
        {
            get { return _manualCaptured; }
            set
            {
                _manualCaptured = value;
                RaisePropertyChanged(nameof(ManualCaptured));
                RaisePropertyChanged(nameof(ManualCapturedCurTerm));
            }
        }

        public IGnssSession FileTransfer
        {
            get { return _fileTransfer; }
            private set
            {
                _fileTransfer = value;
                RaisePropertyChanged(nameof(FileTransfer));
                RaisePropertyChanged(nameof(State));
            }
        }

        public string DaisyChanedCurTerm => DaisyChaned?.CurTerm ?? string.Empty;

        public int DaisyChanedRealSerialBaudRate => DaisyChaned?.RealSerialBaudRate ?? 0;

        public string ManualCapturedCurTerm => ManualCaptured?.CurTerm ?? string.Empty;

        public int ManualCapturedRealSerialBaudRate => ManualCaptured?.RealSerialBaudRate ?? 0;

        public string FileTransferCurTerm => FileTransfer?.CurTerm ?? string.Empty;

        public int FileTransferRealSerialBaudRate => FileTransfer?.RealSerialBaudRate ?? 0;

        /// <summary>
        /// Locks the session for the mode; null when the receiver does not hold it.
        /// </summary>
        public async Task<IGnssSession> LockChannelAsync(UUID uuid, GnssSessionMode mode)
        {
            var session = await _receiver.LockChannelAsync(uuid, mode);
            RaiseConnection();
            return session;
        }

        /// <summary>
        /// Gives the session back to the commands.
        /// </summary>
        public async Task UnlockChannel(IGnssSession session)
        {
            if (session == null) return;
            await _receiver.LockChannelAsync(session.Uuid, GnssSessionMode.Cmd);
            if (DaisyChaned == session) DaisyChaned = null;
            if (ManualCaptured == session) ManualCaptured = null;
            if (FileTransfer == session) FileTransfer = null;
            RaiseConnection();
        }

        /// <summary>
        /// The session a transfer can lock: a free one while another takes the commands, else
        /// the only one there is.
        /// </summary>
        private IGnssSession SessionToLock()
        {
            var session = _receiver.GetChannelToLock();
            if (session != null) return session;
            lock (_sessions) return _sessions.Values.FirstOrDefault(s => !IsLocked(s));
        }

        #endregion

        #region daisy chain

        /// <summary>
        /// Joins the terminal of the session with the daisy-chain modem: the session is locked,
        /// the receiver echoes between the terminal and the modem port (through another session),
        /// and the modem found on the session becomes InnerModem. Everything is undone on failure.
        /// </summary>
        public async Task<bool> DaisyChainOnAsync(SessionInfo session)
        {
            var port = Modems.DcDriverState.ModemDaisyChainPort;
            var driver = Modems.DcDriver.ToString();
            var locked = await LockChannelAsync(session.Uuid, GnssSessionMode.DaisyChain);
            if (locked == null) return false;
            DaisyChaned = locked;
            if (!await DriverConfigureOffAsync(port, driver, session.CurTerm))
            {
                await UnlockChannel(locked);
                return false;
            }
            // The modem session takes the transport's data; the receiver session gets it back
            // when the daisy chain ends.
            _dcTarget = locked.ComnSession.Transport.Target;
            var modem = await new ModemConnectStrategy().ConnectDcAsync(locked.ComnSession.Transport);
            if (modem == null)
            {
                await DaisyChainOffAsync(session.CurTerm);
                return false;
            }
            await modem.Init(true);
            _innerModem = modem;
            RaisePropertyChanged(nameof(InnerModem));
            return true;
        }

        /// <summary>
        /// Ends the daisy chain on the terminal, gives the session its data back and unlocks it.
        /// </summary>
        public async Task<bool> DaisyChainOffAsync(string term)
        {
            var result = await DriverConfigureOnAsync(Modems.DcDriverState.ModemDaisyChainPort, Modems.DcDriver.ToString(), term);
            if (DaisyChaned != null && _dcTarget != null) DaisyChaned.ComnSession.Transport.Target = _dcTarget;
            _dcTarget = null;
            if (DaisyChaned != null) await UnlockChannel(DaisyChaned);
            return result;
        }

        /// <summary>
        /// The modem port and the terminal echo into each other.
        /// </summary>
        public async Task<bool> EchoOnAsync(string modemPort, string term)
        {
            var modem = "/" + modemPort.Trim().TrimStart('/');
            var terminal = "/" + term.Trim().TrimStart('/');
            return string.IsNullOrEmpty(await SendCommands(new Gnss.Greis.IGreisCommand[]
            {
                Set("echo_port", "/par" + modem + "/echo", terminal),
                Set("echo_term", "/par" + terminal + "/echo", modem)
            }));
        }

        /// <summary>
        /// The receiver's modem driver is switched off and the terminal passes through to the
        /// modem port (the model's daisy-chain pack).
        /// </summary>
        public async Task<bool> DriverConfigureOffAsync(string modemPort, string modemDriver, string term)
        {
            return string.IsNullOrEmpty(await SendCommands(_receiver.SpecificModel.GetDaisyChainOnPack(modemPort, modemDriver, term)));
        }

        /// <summary>
        /// The terminal takes commands again and the modem driver is switched back on.
        /// </summary>
        public async Task<bool> DriverConfigureOnAsync(string modemPort, string modemDriver, string term)
        {
            return string.IsNullOrEmpty(await SendCommands(_receiver.SpecificModel.GetDaisyChainOffPack(modemPort, modemDriver, term)));
        }

        #endregion

        #region real-time logger

        public RealTimeLogger RTLogger
        {
            get { return _rtLogger; }
            set
            {
                _rtLogger = value;
                RaisePropertyChanged(nameof(RTLogger));
            }
        }

        /// <summary>
        /// The last line the real-time logger printed.
        /// </summary>
        public string Statistic
        {
            get { return _statistic; }
            private set
            {
                _statistic = value;
                RaisePropertyChanged(nameof(Statistic));
            }
        }

        public string RTLoggerCurTerm => _rtTerm;

        public string RTLoggerChannelInfo => _rtAddress;

        /// <summary>
        /// Hands the session's port to the real-time logger: the session is locked and closed
        /// (so its channel will be restored once the logger is released) and the logger is
        /// created on the session's address. Null when the receiver does not hold the session.
        /// </summary>
        public async Task<RealTimeLogger> LockRealTimeChannel(SessionInfo session, ScheduleJob job)
        {
            IGnssSession gnssSession;
            lock (_sessions) _sessions.TryGetValue(session.Uuid, out gnssSession);
            if (gnssSession == null) return null;
            await LockChannelAsync(session.Uuid, GnssSessionMode.RealTimeLog);
            _rtTerm = gnssSession.CurTerm ?? string.Empty;
            _rtAddress = gnssSession.RtChannelInfo;
            Statistic = string.Empty;
            RTLogger = new RealTimeLogger(_rtAddress, job);
            _rtLink = RTLogger.Subscribe(new StatisticObserver(this));
            await gnssSession.CloseSessionAsync(false);
            RaisePropertyChanged(nameof(RTLoggerChannelInfo));
            return RTLogger;
        }

        /// <summary>
        /// Stops the logger; the stored channel may be restored again.
        /// </summary>
        public void ReleaseRealTimeChannel()
        {
            _rtLink?.Dispose();
            _rtLink = null;
            RTLogger?.Dispose();
            RTLogger = null;
            _rtTerm = string.Empty;
            if (_rtConnector != null)
            {
                _rtConnector.DelayRestore = false;
                _rtConnector = null;
            }
        }

        /// <summary>
        /// The channel of the session given to the real-time logger waits with its restore until
        /// the logger is released.
        /// </summary>
        public void StoreConnector(IConnectionChannel channel)
        {
            _rtConnector = channel;
            channel.DelayRestore = true;
        }

        private sealed class StatisticObserver : IObserver<string>
        {
            private readonly GnssViewModel _owner;

            public StatisticObserver(GnssViewModel owner)
            {
                _owner = owner;
            }

            public void OnNext(string value)
            {
                _owner.Statistic = value;
            }

            public void OnError(Exception error)
            {
                Logger.TraceError(error);
            }

            public void OnCompleted()
            {
            }
        }

        #endregion
    }
}
