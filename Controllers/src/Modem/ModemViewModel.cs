using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using Controllers.Processors;
using Controllers.Receiver;
using NetInterfaces;
using Utilities;

namespace Controllers.Modem
{
    /// <summary>
    /// One radio modem as the main window shows it: its details, state and the operation in
    /// progress (pairing, firmware upload), over the ModemModel that holds the session.
    /// </summary>
    public class ModemViewModel : IModemViewModel
    {
        private readonly ModemModel _model;
        private ModemState _state;
        private IFwUploadStatus _fwUploadStatus;
        private OperationResult _result;
        private string _info;
        private bool _fwUpdating;
        private string _customName;
        private bool _finished;
        private bool _inner;
        private IDeviceViewModel _paired;
        private string _pairedBlt;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ModemViewModel(ModemModel model)
        {
            _model = model;
        }

        #region IDeviceViewModel

        /// <summary>
        /// Removes this modem from the shared device list.
        /// </summary>
        public void RemoveViewModel()
        {
            Devices?.Remove(this);
        }

        public void Disconnect()
        {
            State = ModemState.Disconnecting;
            _model.CloseSession();
        }

        /// <summary>
        /// Leaves command mode before the link is closed, so the modem goes back to passing data.
        /// An inner modem shares the receiver's link, which stays open.
        /// </summary>
        public async Task DisconnectAsync()
        {
            State = ModemState.Disconnecting;
            if (_model.IsOpened)
            {
                await Session.CmdModeOff();
            }
            if (!_inner)
            {
                await _model.CloseSessionAsync();
            }
        }

        /// <summary>
        /// Called once the session has ended.
        /// </summary>
        public void Finish()
        {
            _finished = true;
            if (State == ModemState.Disconnecting)
            {
                State = ModemState.None;
            }
            RaisePropertyChanged(nameof(Connected));
        }

        public string ChannelInfo
        {
            get { return _model.ChannelInfo; }
        }

        public bool Connected
        {
            get { return !_finished && _model.IsOpened; }
        }

        /// <summary>
        /// The modem's own Bluetooth address.
        /// </summary>
        public string Id
        {
            get { return OwnAddress; }
        }

        public ConnectionProtocolType Protocol
        {
            get { return ConnectionProtocolType.Modem; }
        }

        public string CustomName
        {
            get { return _customName; }
            set
            {
                _customName = value;
                RaisePropertyChanged(nameof(CustomName));
            }
        }

        /// <summary>
        /// A modem keeps no settings between sessions, so there is nothing to restore; its name
        /// comes from the modem (Modem.ModemDefaultName).
        /// </summary>
        public void Restore()
        {
        }

        public bool CanClose
        {
            get { return !FwUpdating; }
        }

        public void TryRestoreConnection(string info)
        {
            State = ModemState.WaitingForAnswer;
            Info = info;
        }

        public void FaultRestoreConnection(string message)
        {
            State = ModemState.Error;
            Info = message;
        }

        public void WaitRestoreConnection(int delay, string info)
        {
            State = ModemState.WaitingForAnswer;
            Info = info;
        }

        #endregion

        #region IModemViewModel

        /// <summary>
        /// Shows the details read when the session opened; an inner modem (one reached through a
        /// receiver) is marked as such.
        /// </summary>
        public Task Init(bool inner = false)
        {
            SetModemInfo();
            _inner = inner;
            State = inner ? ModemState.Inner : ModemState.Info;
            Inited = true;
            RaisePropertyChanged(nameof(Inited));
            return Task.FromResult(0);
        }

        public ModemState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public IModem Modem
        {
            get { return _model.ModemInfo; }
        }

        public IFwUploadStatus FwUploadStatus
        {
            get { return _fwUploadStatus; }
            set
            {
                _fwUploadStatus = value;
                RaisePropertyChanged(nameof(FwUploadStatus));
            }
        }

        public OperationResult Result
        {
            get { return _result; }
            set
            {
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }

        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                RaisePropertyChanged(nameof(Info));
            }
        }

        public bool FwUpdating
        {
            get { return _fwUpdating; }
            set
            {
                _fwUpdating = value;
                RaisePropertyChanged(nameof(FwUpdating));
            }
        }

        public string FwPath { get; set; }

        public string OwnAddress
        {
            get { return Modem.OwnAdrress; }
        }

        public string DestAddr
        {
            get { return Modem.DestAddr; }
        }

        public bool BltModeOn
        {
            get { return Modem.BltModeOn; }
        }

        public IModemSession Session
        {
            get { return _model.Session; }
        }

        /// <summary>
        /// The main window's device list, shared with the other devices.
        /// </summary>
        public ObservableCollection<IDeviceViewModel> Devices { get; set; }

        /// <summary>
        /// The receiver the modem is paired with, or is to be paired with (chosen from Devices).
        /// </summary>
        public IDeviceViewModel Paired
        {
            get { return _paired; }
            set
            {
                _paired = value;
                RaisePropertyChanged(nameof(Paired));
            }
        }

        /// <summary>
        /// The Paired receiver's Bluetooth port that holds this modem ("/dev/blt/a"); empty when
        /// none does.
        /// </summary>
        public string PairedBlt
        {
            get { return _pairedBlt; }
            set
            {
                _pairedBlt = value;
                RaisePropertyChanged(nameof(PairedBlt));
            }
        }

        public Task<OperationResult> SwitchModemType()
        {
            throw new NotSupportedException("Switching the modem type is not available.");
        }

        public string DriverPort { get; set; }

        public Task<OperationResult> DownloadFirmware(FwUpdateInfo fwInfo, string tempPath)
        {
            throw new NotSupportedException("Modem firmware download is not available.");
        }

        public Task McuUpload(string path)
        {
            return Upload(ModemState.McuUpdating, ModemState.McuUpdated, () => _model.McuUpdate(path, this));
        }

        public Task McuAwUpload(string path)
        {
            return Upload(ModemState.McuUpdating, ModemState.McuUpdated, () => _model.McuRadioUpdate(path, this));
        }

        public Task FwUpload(string path)
        {
            return Upload(ModemState.RadioUpdating, ModemState.FwUpdated, () => _model.RadioUpdate(path, this));
        }

        /// <summary>
        /// Raises a change for every modem detail shown.
        /// </summary>
        public void SetModemInfo()
        {
            RaisePropertyChanged(nameof(Modem));
            RaisePropertyChanged(nameof(OwnAddress));
            RaisePropertyChanged(nameof(DestAddr));
            RaisePropertyChanged(nameof(BltModeOn));
            RaisePropertyChanged(nameof(DataInterface));
            RaisePropertyChanged(nameof(Sn));
        }

        public DataInterface DataInterface
        {
            get { return Modem.DataInterface; }
        }

        /// <summary>
        /// Routes the modem's data to ExpectedDataInteface and reads the route back: Configured
        /// when the modem then reports that port.
        /// </summary>
        public async Task<OperationResult> SetModemRoute()
        {
            State = ModemState.SetRoute;
            LastState = State;
            var set = await _model.SetDataInterface(ExpectedDataInteface);
            await CheckRoute();
            Result = set && Result == OperationResult.Sucsess && DataInterface == ExpectedDataInteface ? OperationResult.Sucsess : OperationResult.Error;
            State = Result == OperationResult.Sucsess ? ModemState.Configured : ModemState.Error;
            LastState = State;
            return Result;
        }

        /// <summary>
        /// Reads the modem's details again, including the port it carries data on.
        /// </summary>
        public async Task CheckRoute()
        {
            State = ModemState.GetInfo;
            Result = await _model.GetSessionInfo() ? OperationResult.Sucsess : OperationResult.Error;
            SetModemInfo();
            State = Result == OperationResult.Sucsess ? ModemState.Info : ModemState.Error;
        }

        public Task JLinkPrepareToCommands()
        {
            throw new NotSupportedException("JLink commands are not available.");
        }

        public string Sn
        {
            get { return Modem.ModemDefaultName; }
        }

        public Task<OperationResult> ResetJLinkToDefault()
        {
            throw new NotSupportedException("JLink reset is not available.");
        }

        public ModemState LastState { get; set; }

        public DataInterface ExpectedDataInteface { get; set; }

        /// <summary>
        /// Ends, on this new session, the operation the earlier session of this modem was in when
        /// its link dropped: a pairing shows whether the modem is now paired, a route change
        /// whether the data port is the expected one; any other state is shown as it was.
        /// </summary>
        public void FinishLastOperation(ModemState lastState, DataInterface dataInteface)
        {
            LastState = lastState;
            ExpectedDataInteface = dataInteface;
            switch (lastState)
            {
                case ModemState.Pairing:
                    State = BltModeOn ? ModemState.Paired : ModemState.Error;
                    break;
                case ModemState.Unpairing:
                    State = BltModeOn ? ModemState.Error : ModemState.Unpaired;
                    break;
                case ModemState.SetRoute:
                    State = DataInterface == dataInteface ? ModemState.Configured : ModemState.Error;
                    break;
                default:
                    State = lastState;
                    break;
            }
        }

        public bool IsWaitingReconnect
        {
            get { return Session.IsWaitingReconnect; }
        }

        public bool IsResetToDefault { get; private set; }

        public bool Inited { get; private set; }

        /// <summary>
        /// The pairing panel's Pair / unpair: a modem that is not paired is paired with the receiver
        /// chosen in Paired (on its Bluetooth port a), a paired one is unpaired from it (on the port
        /// that holds it). The pairing ends out of command mode, so the modem is read again in
        /// command mode after it.
        /// </summary>
        public async Task CheckPaired()
        {
            if (!(Paired is IGnssViewModel gnss)) return;
            var pairing = !BltModeOn;
            if (!pairing) await CheckPairedGnss(gnss);
            var port = pairing || string.IsNullOrEmpty(PairedBlt) ? "a" : PairedBlt;
            var processor = new PairProcessor(gnss.Modems, Session, port[port.Length - 1]);
            bool ok;
            using (processor.Subscribe(this))
            {
                ok = pairing ? await processor.Pair() : await processor.Unpair();
            }
            ok &= await _model.TryOpenSession();
            SetModemInfo();
            await CheckPairedGnss(gnss);
            // The processor may end before its completion notice reaches this model.
            State = !ok ? ModemState.Error : pairing ? ModemState.Paired : ModemState.Unpaired;
        }

        /// <summary>
        /// True when the receiver holds this modem on one of its Bluetooth ports; it is then the
        /// Paired receiver and PairedBlt that port.
        /// </summary>
        public async Task<bool> CheckPairedGnss(IGnssViewModel gnssModel)
        {
            var address = (OwnAddress ?? string.Empty).Replace(":", string.Empty);
            var port = address.Length == 0 ? string.Empty : await gnssModel.Modems.CheckDevicesForUnpairingAsync(address);
            if (port.Length > 0) Paired = gnssModel;
            if (Paired == gnssModel) PairedBlt = port;
            return port.Length > 0;
        }

        #endregion

        #region IObserver<IPairingStatus>

        public void OnNext(IPairingStatus value)
        {
            State = value.Pairing ? ModemState.Pairing : ModemState.Unpairing;
            LastState = State;
            Info = value.IsChecking ? string.Empty : value.ModemState.GetLocalizedDescription();
        }

        /// <summary>
        /// Ends a pairing or a firmware upload with an error.
        /// </summary>
        public void OnError(Exception error)
        {
            FwUpdating = false;
            State = ModemState.Error;
            Result = OperationResult.Error;
            Info = error.Message;
        }

        void IObserver<IPairingStatus>.OnCompleted()
        {
            State = LastState == ModemState.Unpairing ? ModemState.Unpaired : ModemState.Paired;
            LastState = State;
            Result = OperationResult.Sucsess;
        }

        #endregion

        #region IObserver<IFwUploadStatus>

        public void OnNext(IFwUploadStatus value)
        {
            FwUploadStatus = value;
            if (value.IsRebooting)
            {
                State = ModemState.Rebooting;
            }
        }

        void IObserver<IFwUploadStatus>.OnCompleted()
        {
            FwUpdating = false;
            Result = OperationResult.Sucsess;
        }

        #endregion

        private async Task Upload(ModemState updating, ModemState updated, Func<Task<bool>> upload)
        {
            FwUpdating = true;
            State = updating;
            LastState = updating;
            var ok = await upload();
            FwUpdating = false;
            State = ok ? updated : ModemState.Error;
            Result = ok ? OperationResult.Sucsess : OperationResult.Error;
        }
    }
}
