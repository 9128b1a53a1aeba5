using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Communication;
using Controllers.GnssModem;
using Controllers.Modem;
using Controllers.Processors;
using Controllers.Spoofing;
using Controllers.ViewModels;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Greis;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// View model of one connected receiver. It keeps the receiver's sessions (one per
    /// connection) and reaches the receiver through its GnssReceiver; a session locked for a
    /// daisy chain, the manual console, a file transfer or the real-time logger takes no
    /// commands. The partial files add files and firmware, options, streams and spectra, and the
    /// modems.
    /// </summary>
    public partial class GnssViewModel : IGnssViewModel
    {
        private const string CustomNameKey = "CustomName_";

        private readonly GnssReceiver _receiver;
        private readonly Dictionary<UUID, IGnssSession> _sessions = new Dictionary<UUID, IGnssSession>();
        private readonly IDisposable _sessionsLink;
        private SessionInfo[] _sessionInfos = new SessionInfo[0];
        private string _customName;
        private IModemViewModel _innerModem;
        private bool _blockingProgress;
        private string _blockingText = string.Empty;
        private bool _fwUpdating;

        public GnssViewModel(GnssReceiver receiver)
        {
            _receiver = receiver;
            Modems = new ReceiverModems(receiver);
            StaticInfoViewModel = new RcStaticViewModel(receiver);
            SatViewModel = new SatellitesViewModel(receiver);
            TiltViewModel = new TiltInfoViewModel(receiver);
            receiver.EpochStream.PropertyChanged += EpochChanged;
            _sessionsLink = receiver.Subscribe(new SessionsObserver(this));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region device

        public string Id => _receiver.Id;

        public IRcModel RcModel => _receiver;

        public ConnectionProtocolType Protocol => ConnectionProtocolType.GNSS;

        /// <summary>
        /// The channels of the sessions, comma separated.
        /// </summary>
        public string ChannelInfo => string.Join(", ", Sessions.Select(s => s.Info));

        public SessionInfo[] Sessions => _sessionInfos;

        /// <summary>
        /// True while a session takes commands (one that is not locked).
        /// </summary>
        public bool Connected
        {
            get { lock (_sessions) return _sessions.Values.Any(s => !IsLocked(s)); }
        }

        /// <summary>
        /// True while a session is locked for another use.
        /// </summary>
        public bool HasLocked
        {
            get { lock (_sessions) return _sessions.Values.Any(IsLocked); }
        }

        /// <summary>
        /// Disconnected without sessions; Busy while firmware or a file goes over; Locked when
        /// every session is locked.
        /// </summary>
        public ReceiverState State
        {
            get
            {
                lock (_sessions)
                {
                    if (_sessions.Count == 0) return ReceiverState.Disconnected;
                }
                if (FwUpdating || FileTransfer != null) return ReceiverState.Busy;
                return Connected ? ReceiverState.Connected : ReceiverState.Locked;
            }
        }

        /// <summary>
        /// False while firmware is being updated.
        /// </summary>
        public bool CanClose => !FwUpdating;

        /// <summary>
        /// Stored per receiver Id in the settings, so the name comes back with Restore.
        /// </summary>
        public string CustomName
        {
            get { return _customName; }
            set
            {
                _customName = value;
                Config.Instance.Configuration.Set(CustomNameKey + Id, value ?? string.Empty);
                RaisePropertyChanged(nameof(CustomName));
            }
        }

        /// <summary>
        /// Shared device list (MainViewModel.Devices).
        /// </summary>
        public ObservableCollection<IDeviceViewModel> GnssModels { get; set; }

        public int RestoreDelay { get; set; }

        public void Restore()
        {
            var key = CustomNameKey + Id;
            if (Config.Instance.KeyExists(key))
            {
                _customName = Config.Instance.Configuration.GetString(key);
                RaisePropertyChanged(nameof(CustomName));
            }
        }

        /// <summary>
        /// Takes the session for commands; a receiver that was being restored is finished.
        /// </summary>
        public async Task AddSession(IGnssSession session)
        {
            await _receiver.AddSession(session);
            lock (_sessions) _sessions[session.Uuid] = session;
            if (ActivityStatus.Activity == ReceiverAction.Restore)
            {
                ActivityStatus.FinishAction(OperationResult.Success);
            }
            RaiseConnection();
        }

        /// <summary>
        /// Drops the session that ended; false when the receiver did not hold it.
        /// </summary>
        public async Task<bool> DisonnectChannel(UUID uuid)
        {
            try
            {
                var session = await _receiver.RemoveSession(uuid);
                Forget(uuid);
                return session != null;
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                return false;
            }
        }

        /// <summary>
        /// Closes the session by the user's choice (it is not restored).
        /// </summary>
        public async Task CloseSessionAsync(UUID uuid)
        {
            await _receiver.CloseSessionAsync(uuid);
            Forget(uuid);
        }

        public void Disconnect()
        {
            MarkClosedByUser();
            _receiver.DisconnectAll();
            ForgetAll();
        }

        public async Task DisconnectAsync()
        {
            MarkClosedByUser();
            await _receiver.DisconnectAllAsync();
            ForgetAll();
        }

        /// <summary>
        /// Stops what still runs for the receiver: the real-time logger, file downloads and the
        /// shown action.
        /// </summary>
        public void Finish()
        {
            ReleaseRealTimeChannel();
            CancelAllFileCashing();
            ActivityStatus.ClearAction();
        }

        /// <summary>
        /// Leaves the shared device list and releases the receiver.
        /// </summary>
        public void RemoveViewModel()
        {
            GnssModels?.Remove(this);
            _receiver.EpochStream.PropertyChanged -= EpochChanged;
            _sessionsLink.Dispose();
            SpecCollector?.Dispose();
            RadioSpecCollector?.Dispose();
            _receiver.Dispose();
        }

        public void TryRestoreConnection(string info)
        {
            ActivityStatus.StartAction(ReceiverAction.Restore);
            ActivityStatus.ProgressInfo = info;
        }

        public void FaultRestoreConnection(string message)
        {
            ActivityStatus.StartAction(ReceiverAction.Restore);
            ActivityStatus.FinishError(message);
        }

        /// <summary>
        /// Shows the channel and the delay (s) until the next attempt.
        /// </summary>
        public void WaitRestoreConnection(int delay, string info)
        {
            ActivityStatus.WaitingInfo = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1} s)", info, delay / 1000);
            ActivityStatus.PostponeAction();
        }

        /// <summary>
        /// Another receiver took the channel: the restore shown for this one ends.
        /// </summary>
        public void StopConnecting()
        {
            if (ActivityStatus.Activity == ReceiverAction.Restore)
            {
                ActivityStatus.ClearAction();
            }
        }

        private static bool IsLocked(IGnssSession session)
        {
            return session.Mode != GnssSessionMode.Cmd && session.Mode != GnssSessionMode.Idle;
        }

        private void MarkClosedByUser()
        {
            lock (_sessions)
            {
                foreach (var session in _sessions.Values)
                    session.ClosedByUser = true;
            }
        }

        private void Forget(UUID uuid)
        {
            IGnssSession session;
            lock (_sessions)
            {
                if (!_sessions.TryGetValue(uuid, out session)) return;
                _sessions.Remove(uuid);
            }
            if (DaisyChaned == session) DaisyChaned = null;
            if (ManualCaptured == session) ManualCaptured = null;
            if (FileTransfer == session) FileTransfer = null;
            RaiseConnection();
        }

        private void ForgetAll()
        {
            UUID[] uuids;
            lock (_sessions) uuids = _sessions.Keys.ToArray();
            foreach (var uuid in uuids) Forget(uuid);
        }

        private void RaiseConnection()
        {
            RaisePropertyChanged(nameof(Sessions));
            RaisePropertyChanged(nameof(ChannelInfo));
            RaisePropertyChanged(nameof(Connected));
            RaisePropertyChanged(nameof(HasLocked));
            RaisePropertyChanged(nameof(State));
        }

        /// <summary>
        /// Follows the receiver's session list; sessions it no longer has are forgotten.
        /// </summary>
        private sealed class SessionsObserver : IObserver<SessionInfo[]>
        {
            private readonly GnssViewModel _owner;

            public SessionsObserver(GnssViewModel owner)
            {
                _owner = owner;
            }

            public void OnNext(SessionInfo[] value)
            {
                _owner._sessionInfos = value ?? new SessionInfo[0];
                UUID[] gone;
                lock (_owner._sessions)
                    gone = _owner._sessions.Keys.Where(k => _owner._sessionInfos.All(i => i.Uuid != k)).ToArray();
                foreach (var uuid in gone) _owner.Forget(uuid);
                _owner.RaiseConnection();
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

        #region actions

        public IActivityState ActivityStatus { get; } = new ActivityState();

        public void StartAction(ReceiverAction activity)
        {
            ActivityStatus.StartAction(activity);
        }

        public void StartAction(RcParameterAction activity)
        {
            ActivityStatus.StartAction(activity);
        }

        public void FinishAction(OperationResult result)
        {
            ActivityStatus.FinishAction(result);
        }

        public void FinishCancel()
        {
            ActivityStatus.FinishCancel();
        }

        public void FinishError(string message)
        {
            ActivityStatus.FinishError(message);
        }

        public void ClearAction()
        {
            ActivityStatus.ClearAction();
        }

        /// <summary>
        /// An action refused before it started: only the error is shown.
        /// </summary>
        public void StartError(string message)
        {
            ActivityStatus.ClearAction();
            ActivityStatus.FinishError(message);
        }

        /// <summary>
        /// An empty reply is Success; otherwise the reply is shown as the error.
        /// </summary>
        public OperationResult GetActionResult(string reply)
        {
            if (string.IsNullOrEmpty(reply))
                return OperationResult.Success;
            FinishError(reply);
            return OperationResult.Error;
        }

        public bool BlockingProgress
        {
            get { return _blockingProgress; }
            set
            {
                _blockingProgress = value;
                RaisePropertyChanged(nameof(BlockingProgress));
            }
        }

        public string BlockingText
        {
            get { return _blockingText; }
            set
            {
                _blockingText = value;
                RaisePropertyChanged(nameof(BlockingText));
            }
        }

        public bool FwUpdating
        {
            get { return _fwUpdating; }
            private set
            {
                _fwUpdating = value;
                RaisePropertyChanged(nameof(FwUpdating));
                RaisePropertyChanged(nameof(CanClose));
                RaisePropertyChanged(nameof(State));
            }
        }

        #endregion

        #region commands

        public async Task<IGreisReply[]> GetParams(IGreisCommand[] greisCommand)
        {
            return await _receiver.SendParamPackAsync(greisCommand) ?? new IGreisReply[0];
        }

        /// <summary>
        /// Empty when every command was accepted; else the first refusal (or a timeout text).
        /// </summary>
        public async Task<string> SendCommands(IGreisCommand[] greisCommand)
        {
            return ErrorOf(await _receiver.SendParamPackAsync(greisCommand), greisCommand.Length);
        }

        /// <summary>
        /// The reply to the command; null when none came.
        /// </summary>
        public async Task<IGreisReply> GetSingleReply(GreisCommand command)
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[] { command });
            return replies?.FirstOrDefault(r => r != null && r.Comment == command.Comment);
        }

        /// <summary>
        /// Empty when the receiver accepted the command, else its error text.
        /// </summary>
        public Task<string> GetActionReply(GreisCommand command)
        {
            return _receiver.SendSingleParam(command);
        }

        public Task<string> ResetReceiver()
        {
            return _receiver.SendSingleParam(Set("reset", "/par/reset", "yes"));
        }

        public Task<string> ResetRtk()
        {
            return _receiver.SendSingleParam(Set("reset_rtk", "/par/pos/pd/reset", "on"));
        }

        public Task<string> ResetPpp()
        {
            return _receiver.SendSingleParam(Set("reset_ppp", "/par/pos/ppp/reset", "on"));
        }

        public Task<string> ResetImu()
        {
            return _receiver.SendSingleParam(Set("reset_imu", "/par/imu/reset", "on"));
        }

        public Task<string> ResetTilt()
        {
            return _receiver.SendSingleParam(Set("reset_tilt", "/par/tilt/reset", "on"));
        }

        public Task<string> ResetIns()
        {
            return _receiver.SendSingleParam(Set("reset_ins", "/par/ins/reset", "on"));
        }

        /// <summary>
        /// All parameters back to their defaults ("init,/par/").
        /// </summary>
        public Task<string> InitParam()
        {
            return _receiver.SendSingleParam(new GreisCommand(GreisCommandType.init, "init_par", "/par/"));
        }

        public Task<string> ClearNVRam()
        {
            return _receiver.SendSingleParam(new GreisCommand(GreisCommandType.init, "init_nvm", "/dev/nvm/a"));
        }

        /// <summary>
        /// Formats the receiver's file system; the file list is read again.
        /// </summary>
        public async Task<string> InitFs()
        {
            var reply = await _receiver.SendSingleParam(new GreisCommand(GreisCommandType.init, "init_fs", "/dev/blk/a"));
            await RefreshFileList();
            return reply;
        }

        public Task<string> ClearApList()
        {
            return _receiver.SendSingleParam(new GreisCommand(GreisCommandType.init, "init_ap_list", "/par/net/wlan/ap/list"));
        }

        /// <summary>
        /// Writes a free-form event ("event" command) with the site and antenna into the receiver's
        /// output; true when accepted.
        /// </summary>
        public async Task<bool> SendFreeEvent(string siteName, string antType, string antHeqight, bool antSlant)
        {
            var text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "event,\"{0},{1},{2},{3}\"",
                siteName, antType, antHeqight, antSlant ? "slant" : "vertical");
            return string.IsNullOrEmpty(await SendCommands(new IGreisCommand[] { GreisParamUtilities.Parse("%free_event%" + text) }));
        }

        /// <summary>
        /// Disables the messages of the port ("dm,port").
        /// </summary>
        public Task<string> DmPort(string port)
        {
            return SendCommands(new IGreisCommand[] { new GreisCommand(GreisCommandType.dm_port, "dm_port", string.Empty, port) });
        }

        /// <summary>
        /// Disables the messages of every port the log and the interfaces have.
        /// </summary>
        public Task<string> DmAllPorts()
        {
            var ports = LogPorts.Select(p => "/dev/log/" + p).Concat(InterfacePorts().Select(p => "/" + p));
            return SendCommands(ports.Select(p => (IGreisCommand)new GreisCommand(GreisCommandType.dm_port, "dm_" + p, string.Empty, p)).ToArray());
        }

        /// <summary>
        /// Asks the receiver to repeat its last reply ("%%").
        /// </summary>
        public async Task ReReply()
        {
            await _receiver.SendParamPackAsync(new IGreisCommand[] { new GreisCommand(GreisCommandType.re, "re") });
        }

        /// <summary>
        /// Empty for all replies Ok; the first error text; a timeout text when replies are missing.
        /// </summary>
        private static string ErrorOf(IGreisReply[] replies, int count)
        {
            if (replies == null) return Resources.OperationTimeoutString;
            var error = replies.FirstOrDefault(r => r == null || !r.Ok);
            if (error == null && replies.Length >= count) return string.Empty;
            return error != null && error.IsError ? (error.Reply ?? string.Empty).Trim() : Resources.OperationTimeoutString;
        }

        #endregion

        #region IObserver<IPairingStatus>

        /// <summary>
        /// Pairing progress of an inner modem shown as the action: its state while it runs, then
        /// the result.
        /// </summary>
        public void OnNext(IPairingStatus value)
        {
            switch (value.ModemState)
            {
                case PairingState.Completed:
                case PairingState.Ready:
                    ActivityStatus.Info = value.ModemState.GetLocalizedDescription();
                    ActivityStatus.FinishAction(OperationResult.Success);
                    break;
                case PairingState.Error:
                case PairingState.Timeout:
                    ActivityStatus.FinishError(value.ModemState.ToString());
                    break;
                default:
                    ActivityStatus.Info = value.ModemState.GetLocalizedDescription();
                    break;
            }
        }

        public void OnError(Exception error)
        {
            ActivityStatus.FinishError(error.Message);
        }

        public void OnCompleted()
        {
        }

        #endregion

        #region modems

        public IGnssModem Modems { get; }

        /// <summary>
        /// The modem reached through the daisy chain; clearing it ends the daisy chain.
        /// </summary>
        public IModemViewModel InnerModem
        {
            get { return _innerModem; }
            set
            {
                _innerModem = value;
                RaisePropertyChanged(nameof(InnerModem));
                if (value == null && DaisyChaned != null)
                {
                    _ = EndDaisyChain();
                }
            }
        }

        /// <summary>
        /// True when a Bluetooth port of the receiver holds a device.
        /// </summary>
        public async Task<bool> CheckBltPaired()
        {
            await Modems.RefreshBltPortsAsync();
            return Modems.IsPaired;
        }

        /// <summary>
        /// True while a pairing started earlier still waits for its result.
        /// </summary>
        public async Task<bool> CheckWaitingPairing()
        {
            await Modems.CheckPairingWaiting();
            return Modems.PairingWaiting.IsWaiting;
        }

        /// <summary>
        /// Every modem in the device list that the receiver holds on a Bluetooth port is marked
        /// paired with this receiver; one it no longer holds is unmarked.
        /// </summary>
        public async Task CheckPairedModems()
        {
            var modems = GnssModels?.OfType<IModemViewModel>().ToArray() ?? new IModemViewModel[0];
            foreach (var modem in modems)
            {
                if (await CheckPairedModem(modem))
                    modem.Paired = this;
                else if (modem.Paired == this)
                    modem.Paired = null;
            }
        }

        public async Task<bool> CheckPairedModem(IModemViewModel modem)
        {
            return !string.IsNullOrEmpty(modem.OwnAddress) && await Modems.CheckBltAsync(modem.OwnAddress.Replace(":", string.Empty));
        }

        private async Task EndDaisyChain()
        {
            try
            {
                await DaisyChainOffAsync(DaisyChanedCurTerm);
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
        }

        #endregion

        #region view models

        public RcStaticViewModel StaticInfoViewModel { get; }

        public SatellitesViewModel SatViewModel { get; }

        public TiltInfoViewModel TiltViewModel { get; }

        #endregion
    }
}
