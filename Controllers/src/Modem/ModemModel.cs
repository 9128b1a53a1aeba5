using System;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using Communication.Transport;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Controllers.Modem
{
    /// <summary>
    /// A radio modem on one transport: the session is opened by switching the modem to command
    /// mode and reading its details; port states go to the subscribed channel.
    /// </summary>
    public class ModemModel : IModemModel, IObservable<PortState>, IDisposable
    {
        private readonly CharCommunicationSession _session;
        private readonly ModemSession _modemSession;
        private readonly PortObservable _portMonitor = new PortObservable();
        private readonly ModemInfo _info = new ModemInfo();
        private bool _disposed;

        public ModemModel(TransportBase transport)
        {
            _session = new CharCommunicationSession(transport);
            _modemSession = new ModemSession(_session, new AwModemCommander());
        }

        public string ChannelInfo
        {
            get { return _session.ChannelInfo; }
        }

        public bool IsOpened
        {
            get { return _session.IsOpened; }
        }

        public IModem ModemInfo
        {
            get { return _info; }
        }

        public IModemSession Session
        {
            get { return _modemSession; }
        }

        public Task[] StartAsync()
        {
            return _session.StartAsync();
        }

        /// <summary>
        /// Reports "modem not detected" to the channel when the device does not answer as a modem.
        /// </summary>
        public async Task<bool> OpenSession()
        {
            if (await TryOpenSession())
                return true;
            _portMonitor.Update(PortState.GetErrorState(Resources.ModemNotDetectedString));
            return false;
        }

        /// <summary>
        /// Same as OpenSession without reporting to the channel.
        /// </summary>
        public async Task<bool> TryOpenSession()
        {
            return await _modemSession.CmdModeOn() && await GetSessionInfo();
        }

        public async Task<bool> GetSessionInfo()
        {
            if (!await _modemSession.GetBltInfo())
                return false;
            _info.Model = _modemSession.Model;
            _info.IsMcu = _modemSession.IsMcu;
            _info.RadioInfo = _modemSession.Info;
            _info.OwnAdrress = _modemSession.OwnAddress;
            _info.DestAddr = _modemSession.DestAddr;
            // A modem that does not name its data port keeps the last one read.
            var dataInterface = await _modemSession.GetDataInterface();
            if (dataInterface.HasValue)
            {
                _info.DataInterface = dataInterface.Value;
            }
            return true;
        }

        /// <summary>
        /// Routes the modem's data to the port; ModemInfo keeps the route read last.
        /// </summary>
        public Task<bool> SetDataInterface(DataInterface dataInterface)
        {
            return _modemSession.SetDataInterface(dataInterface);
        }

        public Task<bool> McuUpdate(string path, IObserver<IFwUploadStatus> observer)
        {
            throw new NotSupportedException("MCU firmware upload is not available.");
        }

        public Task<bool> RadioUpdate(string path, IObserver<IFwUploadStatus> observer)
        {
            throw new NotSupportedException("Radio firmware upload is not available.");
        }

        public Task<bool> McuRadioUpdate(string path, IObserver<IFwUploadStatus> observer)
        {
            throw new NotSupportedException("MCU radio firmware upload is not available.");
        }

        public IDisposable SubscribeCommandObserver(IObserver<string> observer)
        {
            return _modemSession.SubscribeCommandObserver(observer);
        }

        public IDisposable LinkReplyConsumer(IChunkConsumer<string> consumer)
        {
            return _session.LinkReplyConsumer(consumer.TargetBlock);
        }

        public IDisposable Subscribe(IObserver<PortState> observer)
        {
            return _portMonitor.Subscribe(observer);
        }

        public void CloseSession()
        {
            _session.Close();
        }

        public Task CloseSessionAsync()
        {
            return _session.CloseSessionAsync();
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _session.Dispose();
        }
    }
}
