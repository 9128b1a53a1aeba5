using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Communication;
using Communication.Transport;
using Controllers.Connections;
using LocalResources;
using NetInterfaces;
using Utilities;

namespace Controllers
{
    // класс CommunicationViewModel - базовый контроллер для UI видов,
    // отображающих информацию о входных подключениях,
    // обеспечивает корректное подключение во входным портам,
    // работу с входными портами - включение/отключение,
    // сохранение, восстановление, передачу входящих данных,
    // полученных от подключенных входных портов в контроллер подключённых устройств
    public class CommunicationViewModel : INotifyPropertyChanged
    {
        // список ранее сохранённых настроек подключенных ком портов
        private List<Dictionary<string, string>> _serialSets;

        // событие, используемое для связи данных модели данных контроллера обмена с представлениями
        public event PropertyChangedEventHandler PropertyChanged;

        // вызывается при изменении модели представления при соответствующем изменении модели и обновлении данных 
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IMainViewModel MainViewModel { get; set; }

        public ObservableCollection<IConnectionChannel> Ports { get; } = new ObservableCollection<IConnectionChannel>();

        public ObservableCollection<IConnectionChannel> TcpConnections { get; } = new ObservableCollection<IConnectionChannel>();

        public List<ConnectionProtocolType> ConnectionProtocols { get; private set; }

        public List<ConnectionChannelType> ConnectionTypes { get; private set; }

        // удаление представления
        public void Clear(IDeviceViewModel[] deleted)
        {
            // MainViewModel must be set before this call; the MainViewModel constructor assigns
            // it.
            foreach (IDeviceViewModel c in deleted)
            {
                MainViewModel.Devices.Remove(c);
            }
        }

        // обрабатывает и инициализирует возможные параметры подключений то, что можно подключать
        // использует параметры возможных подключений
        public CommunicationViewModel(List<ConnectionProtocolType> protocols, List<ConnectionChannelType> connectionTypes)
        {
            ConnectionTypes = connectionTypes;
            ConnectionProtocols = protocols;
            // With no protocols, the field default GNSS stays current.
            if (ConnectionProtocols != null && ConnectionProtocols.Count > 0)
            {
                CurrentProtocol = ConnectionProtocols[0];
            }

            // ConnectionTypes must not be null. The TCP entry adds one blank TcpPort channel,
            // while the serial and USB entries list the ports present now.
            foreach (ConnectionChannelType channelType in ConnectionTypes)
            {
                switch (channelType)
                {
                    case ConnectionChannelType.SER:
                        UpdatePorts(ConnectionChannelType.SER);
                        break;
                    case ConnectionChannelType.TCP:
                        Ports.Add(new ConnectionChannel(new TcpPort()));
                        break;
                    case ConnectionChannelType.USB:
                        UpdatePorts(ConnectionChannelType.USB);
                        break;
                }
            }

            // TcpPorts has to exist before InitFromNetView, which adds to it.
            TcpPorts = new ObservableCollection<TcpPort>(Config.Instance.LastTcpConnections);

            //инициализируем последние подключения
            if (Config.Instance.FirstStart)
            {
                // инициализируем данные новыми данными из NetView
                Config.Instance.FirstStart = false;
                // The flag is cleared before the import, so the import runs once even if it fails;
                // InitFromNetView logs its own exceptions.
                InitFromNetView();
            }
        }

        // создаёт данные последних использованых подключений из данных NetView
        // чтобы можно было сразу соединиться с последним подключением
        private void InitFromNetView()
        {
            try
            {
                DataTable tbl = Utilities.HubDbUtilities.GetNetViewConnections();
                if (tbl == null)
                {
                    return;
                }

                if (!(HubDbUtilities.GetObjectsFromTable(typeof(ConnectionSet), tbl) is List<ConnectionSet> obj))
                {
                    return;
                }

                // Only sets that carry an address key are taken as network links.
                IEnumerable<ConnectionSet> tcpSets =
                    obj.Where(c => c.Properties.Count > 0 && c.Properties.Keys.Contains(Communication.Constants.AddressProperty));
                foreach (ConnectionSet set in tcpSets)
                {
                    if (string.IsNullOrEmpty(set.Properties[Communication.Constants.AddressProperty]))
                    {
                        continue;
                    }

                    // A set with an address must also hold port, password and logical port keys. A
                    // missing key throws, and the catch below ends the import, keeping the links
                    // added so far.
                    TcpPort port = new TcpPort
                    {
                        Address = set.Properties[Communication.Constants.AddressProperty],
                        Port = set.Properties[Communication.Constants.PortProperty],
                        Password = set.Properties[Communication.Constants.PasswordProperty],
                        LogicalPort = set.Properties[Communication.Constants.LogicalPortProperty],
                        Name = set.Name
                    };
                    TcpPorts.Add(port);
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
        }

        // инициализаия модели по умолчанию : com порты + tcp подключения
        public CommunicationViewModel()
            : this(
                new List<ConnectionProtocolType> { ConnectionProtocolType.GNSS,
                    ConnectionProtocolType.Modem,
                    ConnectionProtocolType.Direct },
                new List<ConnectionChannelType> { ConnectionChannelType.TCP,
                    ConnectionChannelType.SER,
                    ConnectionChannelType.USB })
        {
        }

        // токол подключения из ListBox со списком протоколов
        private ConnectionProtocolType _currentProtocol = ConnectionProtocolType.GNSS;

        public ObservableCollection<TcpPort> TcpPorts { get; private set; }

        public ConnectionProtocolType CurrentProtocol
        {
            get => _currentProtocol;
            set
            {
                // Auto (the main window's Connect button) is the list's first protocol, as at start.
                _currentProtocol = value == ConnectionProtocolType.Auto && ConnectionProtocols?.Count > 0 ? ConnectionProtocols[0] : value;
                RaisePropertyChanged("CurrentProtocol");
            }
        }

        /// <summary>
        /// A new strategy object is created on every read. Direct and any other protocol get
        /// the terminal strategy.
        /// </summary>
        public IConnectStrategy CurrentStrategy
        {
            get
            {
                switch (CurrentProtocol)
                {
                    case ConnectionProtocolType.GNSS:
                        return new GnssConnectStrategy();
                    case ConnectionProtocolType.Modem:
                        return new ModemConnectStrategy();
                    default:
                        return new TerminalConnectStrategy();
                }
            }
        }

        //последний текущий tcp порт
        private TcpPort _currentTcpPort;

        public TcpPort CurrentTcpPort
        {
            get => _currentTcpPort;
            set
            {
                _currentTcpPort = value;
                RaisePropertyChanged("CurrentTcpPort");
            }
        }

        // обновляет ком порты, если что-то поменялось
        public void UpdatePorts(ConnectionChannelType type)
        {
            switch (type)
            {
                case ConnectionChannelType.SER:
                    {
                        List<ComPort> newPorts = ConnectionUtils.GetSerPorts();
                        // Serial ports are matched by name and USB ports by Descriptor, so a port
                        // that is still present keeps its existing channel and state.
                        IEnumerable<IPort> oldPorts = Ports.Where(p => p.Port.Type == ConnectionChannelType.SER).Select(c => c.Port);
                        IEnumerable<IPort> removePorts = oldPorts.Where(l2 => !newPorts.Any(l1 => l1.Port == (l2 as ComPort)?.Port));
                        // ToList is needed because removePorts is a lazy query over Ports and
                        // RemoveOldPorts edits Ports; without the copy the collection would change
                        // while it is being read.
                        RemoveOldPorts(removePorts.ToList());
                        // OrderBy buffers the whole filtered sequence before it yields anything.
                        // The check against oldPorts, which reads Ports lazily, is therefore done
                        // before AddNewPorts inserts into Ports. The query is enumerated twice,
                        // here and in AddNewPorts. Both passes yield the same ComPort objects from
                        // newPorts, so the stored settings applied in this loop are kept.
                        IOrderedEnumerable<ComPort> addedNewPorts = newPorts.Where(l2 => !oldPorts.Any(l1 => (l1 as ComPort)?.Port == l2.Port)).OrderBy(x => x);
                        foreach (ComPort port in addedNewPorts)
                        {
                            InitSerialPortFromStored(port);
                        }
                        AddNewPorts(addedNewPorts);
                        break;
                    }
                case ConnectionChannelType.USB:
                    {
                        UsbPort[] newUsbPorts = ConnectionUtils.GetUsbPorts();
                        IEnumerable<IPort> oldUsbPorts = Ports.Where(p => p.Port.Type == ConnectionChannelType.USB).Select(c => c.Port);
                        IEnumerable<IPort> removeUsbPorts = oldUsbPorts.Where(l2 => !newUsbPorts.Any(l1 => l1.Descriptor == (l2 as UsbPort)?.Descriptor));
                        RemoveOldPorts(removeUsbPorts.ToList());
                        IOrderedEnumerable<UsbPort> addedUsbPorts = newUsbPorts.Where(l2 => !oldUsbPorts.Any(l1 => (l1 as UsbPort)?.Descriptor == l2.Descriptor)).OrderBy(x => x);
                        AddNewPorts(addedUsbPorts);
                        break;
                    }
            }
        }

        public void RemoveOldPorts(IEnumerable<IPort> oldPorts)
        {
            foreach (IPort p in oldPorts)
            {
                // Matching is by reference, because oldPorts came from these same channels.
                IConnectionChannel toRem = Ports.Where(c => c.Port == p).FirstOrDefault();
                if (toRem != null)
                {
                    Ports.Remove(toRem);
                }
            }
        }

        public void AddNewPorts(IEnumerable<IPort> newPorts)
        {
            foreach (IPort p in newPorts)
            {
                int index = 0;
                foreach (IConnectionChannel channel in Ports)
                {
                    // Ports is kept in descending order: a new port goes before the first channel
                    // it compares greater than. Example: with ports ordered 3, 1, adding 2 gives
                    // 3, 2, 1.
                    if (p.CompareTo(channel.Port) > 0)
                    {
                        // Inserting while iterating Ports works only because the loop breaks at
                        // once, so the enumerator is never advanced after the change.
                        Ports.Insert(index, new ConnectionChannel(p));
                        break;
                    }

                    ++index;
                }
                // After an insert, Count has grown past index. So this adds at the end only when
                // no channel compared lower, which includes an empty list.
                if (index == Ports.Count)
                {
                    Ports.Add(new ConnectionChannel(p));
                }
            }
        }

        // обновляет ком порты, если что-то поменялось
        public void UpdatePorts()
        {
            foreach (ConnectionChannelType type in ConnectionTypes)
            {
                UpdatePorts(type);
            }
        }

        private readonly ChannelConnector _channelConnector = new ChannelConnector();

        // открывает канал передачи данных, 
        // используя выбраную стратегию для установления связи
        // использует стратегию в зависимости от текущего выбраного варианта подключения
        public async Task ConnectAsync(IConnectionChannel channel)
        {
            Logger.TraceInfo("ConnectAsync");
            channel.State = PortState.GetConnectingState(LocalResources.Properties.Resources.PleaseWaitString);
            TransportBase transport = await OpenTransportAsync(channel);
            if (transport != null)
            {
                _channelConnector.SetStrategy(CurrentStrategy);
                await _channelConnector.ConnectAsync(transport, channel, MainViewModel);
                // The session has ended: the channel is shown as disconnected and can connect
                // again, unless it ended in an error (such as receiver not found), which stays for
                // the restore check below. If the transport failed to open, the error state set by
                // OpenTransportAsync stays.
                if (!channel.State.Error)
                {
                    channel.State = PortState.GetDisconnectedState();
                }
            }
            // Restoring is checked whether or not the connection just succeeded. Each retry calls
            // ConnectAsync again, so retries nest one await deeper per attempt.
            if (channel.IsRestorable)
            {
                Logger.TraceInfo("ConnectAsync Restore channel " + channel.Port.ConnectionSet);
                // Retries need the receiver view model found by GnssId; without it, restoring is
                // switched off for this channel.
                IDeviceViewModel model = MainViewModel.Devices.FirstOrDefault(d => d.Id == channel.Port.GnssId);
                if (model == null)
                {
                    Logger.TraceInfo("Model for restore NULL ");
                    channel.IsRestorable = false;
                    return;
                }

                if (channel.Type == ConnectionChannelType.TCP)
                {
                    // An unknown receiver or an invalid host will not recover by retrying. Count
                    // is set to Attempts, so the fault branch below runs at once.
                    if (channel.State.Error && channel.State.Message == LocalResources.Properties.Resources.ReceiverNotFoundString)
                    {
                        channel.RestoreParams.Count = channel.RestoreParams.Attempts;
                        Logger.TraceInfo("Restore channel. Receiver not found " + channel.Port.ConnectionSet);
                    }
                    else if (!channel.Port.ValidatePort())
                    {
                        channel.State.Message = "Invalid host";
                        channel.RestoreParams.Count = channel.RestoreParams.Attempts;
                        Logger.TraceInfo("Restore channel. Invalid host " + channel.Port.ConnectionSet);
                    }
                }

                if (channel.RestoreParams.Count < channel.RestoreParams.Attempts)
                {
                    string info = string.IsNullOrEmpty(channel.Port.Name) ? channel.Port.ConnectionSet.ToString() : channel.Port.Name;
                    Logger.TraceInfo("Model for restore " + model.Id + " " + info + " delay timeout " +
                                     channel.RestoreParams.Timeout);
                    // Polls every Timeout for as long as restoring is held back.
                    while (channel.DelayRestore)
                    {
                        await Task.Delay(channel.RestoreParams.Timeout);
                    }

                    Logger.TraceInfo("Restore channel count " +
                                     channel.RestoreParams.Count + " attempt " + channel.RestoreParams.Attempts);
                    // The first retry runs without the waiting notice. From the second retry on,
                    // the notice is shown, and in development mode it includes attempt number
                    // Count + 1.
                    if (channel.RestoreParams.Count > 0)
                    {
                        string message = info;
                        if (Config.Instance.Development)
                        {
                            message = info + " delay " + channel.RestoreParams.CurrentDelay + " before attempt " +
                                      (channel.RestoreParams.Count + 1);
                        }

                        model.WaitRestoreConnection(channel.RestoreParams.CurrentDelay, message);
                    }

                    Logger.TraceInfo("Delay " + channel.RestoreParams.CurrentDelay);
                    await Task.Delay(channel.RestoreParams.CurrentDelay);
                    // The user may remove the device during the delay. In that case the channel
                    // stops restoring instead of reconnecting a device that is no longer shown.
                    if (!MainViewModel.Devices.Contains(model))
                    {
                        Logger.TraceInfo("MainViewModel.Devices lost model");
                        channel.IsRestorable = false;
                        return;
                    }
                    // Count grows before the nested call, which bounds the retries by Attempts.
                    channel.RestoreParams.Count++;
                    // The nested call reads CurrentStrategy from CurrentProtocol, so the protocol
                    // is set first; this also changes the protocol shown to the user.
                    CurrentProtocol = ConnectionProtocolType.GNSS; // только подключения к приемникам могут поддерживаться
                    model.TryRestoreConnection(info);
                    Logger.TraceInfo("Reconnect");
                    await ConnectAsync(channel);
                }
                else
                {
                    Logger.TraceInfo("Reconnect FaultRestoreConnection");
                    model.FaultRestoreConnection(channel.State.Message);
                }
            }
            else if (channel.IsModemRestorable)
            {
                // Up to 24 modem retries: 10 s before each of the first four and 5 s before each
                // of the other twenty, about 140 s in all if none succeeds.
                for (int i = 0; i < 24; i++)
                {
                    int time = 5000;
                    if (i <= 3)
                    {
                        time = 10000;
                    }

                    await Task.Delay(time);
                    if (!channel.IsModemRestorable)
                    {
                        //сохранили данные на модеме - нет смысла пытаться заново соединиться
                        break;
                    }
                    // Selects the modem strategy for the nested ConnectAsync. The flag is off
                    // meanwhile, so a nested call that fails starts no loop of its own; one that
                    // connected has run its session and its own retries, and this loop ends.
                    CurrentProtocol = ConnectionProtocolType.Modem;
                    var session = channel.Session;
                    channel.IsModemRestorable = false;
                    await ConnectAsync(channel);
                    if (channel.Session != session)
                        break;
                    channel.IsModemRestorable = true;
                }
            }
        }

        // создает транспорт для установки связи
        public async Task<TransportBase> OpenTransportAsync(IConnectionChannel channel)
        {
            TransportBase transport = null;
            // The transport is created outside the try, so an exception while parsing the settings
            // or building the transport reaches the caller instead of becoming an error state.
            TransportBase transportTemp = TransportFactory.CreateTransport(ConnectionUtils.ParseSettings(channel.GetConnectionSet()));
            try
            {
                if (!await transportTemp.OpenAsync())
                {
                    channel.State = PortState.GetErrorState(transportTemp.Error.Trim());
                    return null;
                }

                transport = transportTemp;
            }
            catch (Exception ex)
            {
                channel.State = PortState.GetErrorState(ex.Message);
                Logger.TraceError(ex);
            }
            finally
            {
                // The transport is disposed on every failure path. Only a successfully opened one
                // is returned, and the caller then owns it.
                if (transportTemp != null && transport == null)
                {
                    transportTemp.Dispose();
                }
            }
            return transport;
        }

        // берёт параметры последнего сохранённого COM-порта
        private void InitSerialPortFromStored(ComPort port)
        {
            // The file is read once and cached. While it is missing or does not read as a list,
            // nothing is cached and the next port checks again.
            if (_serialSets == null)
            {
                if (!File.Exists(ConfigUtilities.SerialJsonConfigName))
                {
                    return;
                }

                _serialSets = ConvertUtils.JsonDeserializeFromFile(
                    typeof(List<Dictionary<string, string>>),
                    ConfigUtilities.SerialJsonConfigName) as List<Dictionary<string, string>>;
            }

            if (_serialSets == null)
            {
                return;
            }

            // A stored entry applies only when both port name and driver match. Every entry needs
            // both keys, or the indexer throws.
            Dictionary<string, string> newSets = _serialSets.FirstOrDefault(s =>
                s[Communication.Constants.PortProperty] == port.Port && s[Communication.Constants.DriverProperty] ==
                port.Driver.ToString());
            if (newSets != null)
            {
                port.ConnectionSet.Properties = newSets;
            }
        }

        public async Task DisconnectChannelAsync(IConnectionChannel channel)
        {
            await channel.CloseAsync();
        }

        //разорвать все подключения из представления с данными о моделях
        public async Task<IDeviceViewModel[]> DisconnectAll()
        {
            // Devices are only closed here. The returned array is what Clear expects for removing
            // them from the list.
            return await MainViewModel.DisconnectAll();
        }

        // удалить все модели из представления с данными о моделях
        public void ClearAll()
        {
            MainViewModel.ClearAll();
        }

        //сохраняем текущий список последних tcp подключений
        public void SaveTcpPortsToConfig()
        {
            // Stores a snapshot list, so later edits to TcpPorts are not saved until this runs
            // again.
            Config.Instance.LastTcpConnections = TcpPorts.ToList();
        }
    }
}
