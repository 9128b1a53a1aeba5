/*
 * Satellite view bound to an IGnssViewModel DataContext. On Loaded it stores the model, restores a
 * remembered tab and starts a cancellable loop through TaskUtilities.Run that keeps calling
 * CheckEpoch, which asks the model for orientation or tilt output depending on the selected tab.
 * On Unloaded it cancels that loop and completes the model's epoch stream. Tab changes switch the
 * orientation output on or off. The sky plot tab receives the satellite-system filter and any
 * pending antenna filter each time it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Controllers;
using Controllers.Receiver;
using Gnss;
using DorvoTor.Enums;
using NetInterfaces;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for SatControl.xaml
    /// </summary>
    public partial class SatControl : UserControl
    {
        /// <summary>
        /// Names of checked antennas; a deferred LINQ query, so it reads the event data each time
        /// it is enumerated.
        /// </summary>
        public IEnumerable<char> Filter { get; set; }

        CancellationTokenSource _concelationTokenEpochChecker;
        IGnssViewModel _curModel;
        /// <summary>
        /// Set when Filter changes and cleared once the sky plot tab has received it, so an
        /// unchanged filter is not pushed again.
        /// </summary>
        bool _antennaChanged;

        /// <summary>
        /// Display slot for each satellite system in the filter list, independent of the enum's
        /// declared order.
        /// </summary>
        readonly Dictionary<SatSystem, int> _sysSortDict = new Dictionary<SatSystem, int>
        {
            {SatSystem.Gps, 0},
            {SatSystem.Glonass, 1},
            {SatSystem.Galileo, 2},
            {SatSystem.QzssGps, 3},
            {SatSystem.Beidou, 4},
            {SatSystem.QzssBeid, 5},
            {SatSystem.Sbas, 6},
            {SatSystem.Irnss, 7},
            {SatSystem.NotTracking, 8},
            {SatSystem.Unknown, 9},
        };
        readonly IEnumerable<TemplateOption<SatSystem>> _sysFilter;
        /// <summary>
        /// Tab that was deselected while DataContext was null; it is reselected on the next Loaded.
        /// </summary>
        object _lastSelected;

        public SatControl()
        {
            _sysFilter = CreateSatSysFilter();
            InitializeComponent();
        }

        private IEnumerable<TemplateOption<SatSystem>> CreateSatSysFilter()
        {
            // One option per SatSystem value except NotValid, with GPS checked by default.
            var items = new List<TemplateOption<SatSystem>>
            (
                Enum.GetValues(typeof(SatSystem))
                    .Cast<SatSystem>()
                    .Where(s => s != SatSystem.NotValid)
                    .Select(e => new TemplateOption<SatSystem> { Value = e, Description = e.GetLocalizedDescription() }));

            if (items.Any(sf => sf.Value == SatSystem.Gps))
                items.First(sf => sf.Value == SatSystem.Gps).Checked = true;

            // Every included value needs a key in _sysSortDict or the lookup throws, and its slot
            // must be below the item count or the array store throws. For example, Glonass always
            // lands in slot 1.
            var itemArray = new TemplateOption<SatSystem>[items.Count()];
            foreach (var item in items)
            {
                int pos = _sysSortDict[item.Value];
                itemArray[pos] = item;
            }
            return itemArray;
        }

        async Task Load(IGnssViewModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            if (Controllers.Config.Instance.Development)
            {
                rtkTab.Visibility = System.Windows.Visibility.Visible;
                raimPanel.Visibility = System.Windows.Visibility.Visible;
            }
            // 3 and 1 are seconds: TimeoutFunc yields 3 s while visible with a ready model and 1 s
            // otherwise.
            await StartCheck(model, 3, 1);
        }

        public async Task Unload(IGnssViewModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            StopCheck();
            await StopEpoch(model);
            _curModel = null;
        }

        async Task StartCheck(IGnssViewModel model, int visDelay, int invisDelay)
        {
            // Cancels any earlier loop before starting another, then checks once immediately
            // instead of waiting for the first period.
            StopCheck();
            await CheckEpoch(model);

            // The token source is disposed once TaskUtilities.Run returns.
            using (_concelationTokenEpochChecker = new CancellationTokenSource())
            {
                await TaskUtilities.Run(async () => await UpdateAction(model),
                    () => TimeoutFunc(visDelay, invisDelay), _concelationTokenEpochChecker.Token);
            }
        }

        async Task CheckEpoch(IGnssViewModel model)
        {
            if (!model.Connected)
                return;
            // When the model reports true nothing is requested. Otherwise orientAr requests
            // orientation output, tilt requests tilt output, and any other tab requests nothing.
            if (await model.CheckEpoch())
                return;
            if (orientAr.IsSelected)
                await model.Em10HzOrient();
            else if (tilt.IsSelected)
                await model.Em10HzTilt();
        }

        async Task StopEpoch(IGnssViewModel model)
        {
            if (model == null)
                return;
            // The stream is completed only while the receiver is connected and the stream is
            // linked.
            if (model.Connected && model.EpochStream.IsLinked)
                await model.EpochStreamComplete();
        }

        void StopCheck()
        {
            if (_concelationTokenEpochChecker == null)
                return;
            TaskUtilities.CancelToken(_concelationTokenEpochChecker);
        }

        async Task UpdateAction(IGnssViewModel model)
        {
            // Hidden controls skip the check, but the loop keeps running.
            if (!IsVisible)
                return;
            await CheckEpoch(model);
        }

        TimeSpan TimeoutFunc(int visPeriod, int invisPeriod)
        {
            if (!IsVisible)
                return TimeSpan.FromSeconds(invisPeriod);
            // The shorter invisible period is also used before a model is stored or while it is
            // not ready.
            if (_curModel == null)
                return TimeSpan.FromSeconds(invisPeriod);
            if (!_curModel.IsReady)
                return TimeSpan.FromSeconds(invisPeriod);
            return TimeSpan.FromSeconds(visPeriod);
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("SatControl Load start");
            var model = DataContext as IGnssViewModel;
            if (model == null)
            {
                return;
            }
            _curModel = model;
            System.Console.WriteLine("SatControl Load start");
            // The tab is restored before Load so that the first CheckEpoch sees the restored
            // selection.
            if (_lastSelected != null)
            {
                tabControl.SelectedItem = _lastSelected;
                _lastSelected = null;
            }

            await Load(model);
        }

        private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Uses the model stored at load rather than the current DataContext.
            if (_curModel == null)
                return;
            await Unload(_curModel);
        }

        private void AntennSelector_AntFilterChanged(object sender, RoutedEventArgs e)
        {
            var evArgs = e as AntFiterEventArgs;
            if (evArgs == null)
                return;
            Filter = evArgs.Data.Where(d => d.Checked).Select(d => d.Name);
            _antennaChanged = true;
        }

        private void SkyPlotTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var item = sender as SkyPlotTabItem;
            if (item == null)
                return;
            // The system filter is applied on every load; the antenna filter is applied only if it
            // changed since the last push.
            item.SetSysFilter(_sysFilter);
            if (_antennaChanged)
            {
                item.AntennFilter(Filter);
                _antennaChanged = false;
            }
        }

        private async void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_curModel == null)
                return;
            if (DataContext == null && e.RemovedItems != null && e.RemovedItems.Count > 0)
                _lastSelected = e.RemovedItems[0];
            if (e.AddedItems.Count > 0)
            {
                var newItem = e.AddedItems[0] as FrameworkElement;
                if (newItem != null)
                {
                    // Selecting any orientation tab starts orientation output and returns early,
                    // so moving between two orientation tabs never resets it. For example,
                    // orientAr to orientHa only calls Em10HzOrient.
                    if (newItem.Name == "orientAr"
                        || newItem.Name == "orientHa"
                        || newItem.Name == "orientMr")
                    {
                        await _curModel.Em10HzOrient();
                        return;
                    }

                }
            }
            // Reached only when the new tab is not an orientation tab. For example, orientMr to
            // tilt calls Reset10HzOrient.
            if (e.RemovedItems.Count > 0)
            {
                var oldItem = e.RemovedItems[0] as FrameworkElement;
                if (oldItem != null)
                {
                    if (oldItem.Name == "orientAr"
                        || oldItem.Name == "orientHa"
                        || oldItem.Name == "orientMr")
                        await _curModel.Reset10HzOrient();
                }
            }
        }
    }
}
