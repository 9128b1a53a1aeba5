/*
 * Keeps the collection of device view models shown to the user and which one is current, and is
 * linked both ways with CommunicationViewModel at construction. Terminal, modem and GNSS models
 * are added through their own methods: a modem model can take over the slot of one waiting to
 * reconnect, and a GNSS model is reused by Id so new sessions attach to it. When a GNSS session
 * ends, RemoveGnssSession sets the channel's restore parameters that
 * CommunicationViewModel.ConnectAsync later reads. Bulk methods disconnect, dispose or clear the
 * devices.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Controllers.Modem;
using Controllers.Receiver;
using Controllers.Terminal;
using Gnss;
using Utilities;

namespace Controllers
{
    // класс MainViewModel - контроллер для представлений / видов, моделирующих подключения
    // (наблюдающее и управляющее представление)
    // обеспечивает взаимодействие между моделями данных представлений, 
    // моделирующих подключения: входные / ком-порты / терминалы / модемы
    // - управление созданием, удалением виртуальных моделей портов для каждой модели
    // - создание, обработка данных в общих высокоуровневых интерфейсах IDeviceViewModel, IConnectionChannel
    public class MainViewModel : IMainViewModel, INotifyPropertyChanged
    {
        //модель с текущим устройством
        private IDeviceViewModel _currentDevice;
        public event PropertyChangedEventHandler PropertyChanged;

        // вызывается при изменении модели представления при соответствующем изменении модели и обновлении данных 
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // модель с текущим устройством
        public IDeviceViewModel CurrentDevice
        {
            get => _currentDevice;
            set
            {
                _currentDevice = value;
                RaisePropertyChanged("CurrentDevice");
            }
        }

        public CommunicationViewModel CommunicationViewModel { get; private set; }

        /// <summary>
        /// Shared collection: the same instance is handed to device models as Terminals, Devices or
        /// GnssModels, and CommunicationViewModel searches it when restoring connections.
        /// </summary>
        public ObservableCollection<IDeviceViewModel> Devices { get; } = new ObservableCollection<IDeviceViewModel>();

        public MainViewModel(CommunicationViewModel comModel)
        {
            CommunicationViewModel = comModel;
            // Sets the back-reference that CommunicationViewModel needs before it can connect or
            // clear devices.
            CommunicationViewModel.MainViewModel = this;
        }

        public MainViewModel()
            : this(new CommunicationViewModel(
                    new System.Collections.Generic.List<Communication.ConnectionProtocolType>
{
                        Communication.ConnectionProtocolType.GNSS,
                        Communication.ConnectionProtocolType.Modem,
                        Communication.ConnectionProtocolType.Direct
                    },
                    new System.Collections.Generic.List<Communication.ConnectionChannelType>
{
                        Communication.ConnectionChannelType.TCP,
                        Communication.ConnectionChannelType.SER,
                        Communication.ConnectionChannelType.USB
                    }))
        {
        }

        // добавление новой модели для каждого терминального подключения
        public void AddTerminalViewModel(TerminalViewModel terminalModel)
        {
            Devices.Add(terminalModel);
            // The terminal model gets the shared collection of all devices, not a list of
            // terminals only.
            terminalModel.Terminals = Devices;
            CurrentDevice = terminalModel;
        }

        // отключеие всех ранее включенных моделей
        public async Task<IDeviceViewModel[]> DisconnectAll()
        {
            var deleted = new System.Collections.Generic.List<IDeviceViewModel>();
            // ToList copies the closable devices first, so a change to Devices during the awaits
            // does not break the loop.
            foreach (IDeviceViewModel dev in Devices.Where(d => d.CanClose).ToList())
            {
                await dev.DisconnectAsync();
                dev.Finish();
                deleted.Add(dev);
            }

            // Nothing is removed from Devices here; the array lists the disconnected devices, for
            // example for CommunicationViewModel.Clear.
            return deleted.ToArray();
        }

        // разрушение всех моделей
        public void DisposeAll()
        {
            foreach (var dev in Devices.Where(d => d is System.IDisposable).ToList())
            {
                (dev as System.IDisposable).Dispose();
            }
        }

        // удаление всех моделей
        public void ClearAll()
        {
            Devices.Clear();
        }

        // добавление новой модели для каждого модемного подключения
        public async Task AddModemViewModel(ModemViewModel modemViewModel)
        {
            // A model for the same channel is looked up first; only one that is waiting to
            // reconnect gets replaced, otherwise the new model is appended and the old one stays.
            ModemViewModel model = Devices.FirstOrDefault(m => m.ChannelInfo == modemViewModel.ChannelInfo) as ModemViewModel;
            if (model != null && model.IsWaitingReconnect)
            {
                // The replacement keeps the old model's position and, if the old model was
                // current, its selection.
                bool isCurrent = CurrentDevice == model;
                int index = Devices.IndexOf(model);
                model.RemoveViewModel();
                Devices.Insert(index, modemViewModel);
                if (isCurrent)
                {
                    CurrentDevice = modemViewModel;
                }
            }
            else
            {
                Devices.Add(modemViewModel);
                CurrentDevice = modemViewModel;
            }
            // The collection is assigned before Init and Restore, which run in that order.
            modemViewModel.Devices = Devices;
            await modemViewModel.Init(false);
            // Restore runs before the name check, so a restored custom name is kept and the
            // modem's default name fills only an empty one.
            modemViewModel.Restore();
            if (string.IsNullOrEmpty(modemViewModel.CustomName))
            {
                modemViewModel.CustomName = modemViewModel.Modem.ModemDefaultName;
            }

            if (model != null)
            {
                // состояние пользователя - последний статус
                modemViewModel.FinishLastOperation(model.LastState, model.ExpectedDataInteface);
            }
        }

        public void RemoveDevice(IDeviceViewModel modemViewModel)
        {
            modemViewModel.RemoveViewModel();
        }

        // добавление представления приемника
        public async Task AddGnssViewModel(GnssConnectionModel gnssViewModel)
        {
            Logger.TraceInfo("AddGnssViewModel ");
            // GNSS devices are matched by Id, so a second session from the same receiver attaches
            // to the existing model instead of creating a new one.
            IGnssViewModel model = Devices.FirstOrDefault(g => g.Id == gnssViewModel.Id) as IGnssViewModel;
            if (model == null)
            {
                // GnssModels is set before the model is added and restored.
                model = new GnssViewModel(new GnssReceiver(gnssViewModel.Id, gnssViewModel.Model, gnssViewModel.Vendor));
                Logger.TraceInfo("AddGnssViewModel1" + gnssViewModel.Session.CurTerm);
                model.GnssModels = Devices;
                Devices.Add(model);
                model.Restore();
                if (string.IsNullOrEmpty(model.CustomName))
                {
                    // For example, model X and serial number 123 give the name X-123.
                    model.CustomName = gnssViewModel.Model + "-" + gnssViewModel.Sn;
                }

                CurrentDevice = model;
            }
            else
            {
                Logger.TraceInfo("AddGnssViewModel2 " + gnssViewModel.Session.CurTerm);
                if (CurrentDevice == null)
                {
                    // ставим вручную - по скольку поменяется источник входных данные
                    // и при попытке восстановления связи - ориентируемся на текущее подключение
                    CurrentDevice = model;
                }
            }
            Logger.TraceInfo("AddSession from MainViewModel");
            // Runs for both new and existing models, so every connection adds its session.
            await model.AddSession(gnssViewModel.Session);
        }

        public void StopConnecting(string id)
        {
            // Devices with another Id or of a non-GNSS type are ignored.
            IGnssViewModel model = Devices.FirstOrDefault(g => g.Id == id) as IGnssViewModel;
            if (model != null)
            {
                model.StopConnecting();
            }
        }

        // удаление сессии - данных определённой необработанной сессии
        public async Task RemoveGnssSession(UUID uuid, IConnectionChannel channel)
        {
            if (Config.Instance.Development)
            {
                Logger.TraceInfo("RemoveGnssSession " + uuid);
            }

            try
            {
                // Iterates over a copy because removing the channel can change Devices.
                foreach (IDeviceViewModel dev in Devices.ToArray())
                {
                    if (Config.Instance.Development)
                    {
                        Logger.TraceInfo("RemoveGnssSession foreach " + dev.Id);
                    }

                    var model = dev as IGnssViewModel;
                    if (model != null && channel.Port.GnssId == model.Id)
                    {

                        if (Config.Instance.Development)
                        {
                            Logger.TraceInfo("RemoveGnssSession model " + channel.Port.GnssId + " " + model.Id);
                        }

                        // Three cases decide how the channel will be restored: the model takes the
                        // connector, a one-time restore delay is used, or the restore counters are
                        // reset.
                        if (model.RTLogger != null)
                        {
                            model.StoreConnector(channel);
                        }
                        else if (model.RestoreDelay > 0)
                        {
                            // The delay becomes the first restore delay, and Attempts is doubled,
                            // for example from 3 to 6; RestoreDelay is then zeroed so this applies
                            // only once.
                            channel.RestoreParams.FirstDelay = model.RestoreDelay;
                            channel.RestoreParams.Attempts *= 2;
                            model.RestoreDelay = 0;
                        }
                        else
                        {
                            channel.RestoreParams.Reset();
                        }
                        // The channel remembers the device only when the model reports the session
                        // as removed.
                        if (await model.DisonnectChannel(uuid))
                        {
                            channel.LastDevice = model.Id;
                        }
                        if (!model.Connected)
                        {
                            model.ActivityStatus.PostponeAction();
                        }
                        // The session reference is dropped for every matching model, whatever the
                        // disconnect returned.
                        channel.Session = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and not rethrown, so callers always see the method complete.
                Logger.TraceError(e);
            }
        }

        // возвращает пользовательское имя устройства
        public string GetCustomName(UUID uuid)
        {
            foreach (IDeviceViewModel dev in Devices)
            {
                if (dev is IGnssViewModel model)
                {
                    // Returns the name of the first GNSS device holding a session with this uuid.
                    if (model.Sessions.Any(s => s.Uuid == uuid))
                    {
                        return model.CustomName;
                    }
                }
            }

            // An empty string means no device holds that session.
            return string.Empty;
        }

    }
}
