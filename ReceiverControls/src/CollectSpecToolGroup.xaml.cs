/*
 * Runs spectrum collection on a connected GNSS receiver and feeds the results into the
 * DynSpectraViewModel in SpecModel. Routed commands from the control's resources reach Execute,
 * which starts or stops a run through IGnssViewModel and its RcSpectrum collector. A start names
 * the run with a UTC timestamp kept in _lastPath and _lastFile. It then collects either band by
 * band for each checked mode (when _isNew) or in one sweep fed by the epoch stream. It saves the
 * result and raises NavigateUpdate. Band selectors and antenna options are built from receiver
 * replies and reused across starts, and loop mode repeats a start after waiting the configured
 * period.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Controllers.Receiver;
using Gnss;
using Gnss.Greis;
using GnssSpectraControls;
using GnssSpectraData;
using LocalResources;
using NetInterfaces;
using SpectraControls;
using SpectraInterfaces;
using Utilities;
using Controllers;
using System.ComponentModel;

namespace ReceiverControls
{
    /// <summary>
    /// Логика взаимодействия для CollectSpecToolGroup.xaml
    /// </summary>
    public partial class CollectSpecToolGroup : UserControl
    {
        /// <summary>
        /// UTC timestamp in the form yyyy.MM.dd_HH.mm.ss set at each start; it names the band
        /// folder and the PDF written by SaveInWindow.
        /// </summary>
        private string _lastPath;
        /// <summary>
        /// _lastPath plus ".spm"; the run is written under this name, and SaveInWindow reads it
        /// back from SpecModel.SpectrumFolder.
        /// </summary>
        private string _lastFile;
        /// <summary>
        /// Copied from model.IsNewSpectrum by InitBands(IGnssViewModel); until that runs it is
        /// false, so Start takes the epoch-stream path.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// Built by the private InitBands(BandFreqs, bool), one entry per band name, with Index
        /// equal to the band's position; null until then.
        /// </summary>
        private BandToSelect[] _bands;
        /// <summary>
        /// Band names from the last build; IsBandsEqual compares against them to decide whether
        /// UpdateParams rebuilds the selectors.
        /// </summary>
        private string[] _lastBands;


        /// <summary>
        /// Raised with null sender and arguments at the end of AutoCash, after the navigation data
        /// has been cleared.
        /// </summary>
        public event EventHandler NavigateUpdate;

        public DynSpectraViewModel SpecModel { get; set; }
        /// <summary>
        /// One option per entry in the receiver's antenna reply; the check boxes bound to it call
        /// CheckBox_Checked.
        /// </summary>
        public ObservableCollection<TemplateOption<char>> Antennas { get; } = new ObservableCollection<TemplateOption<char>>();

        /// <summary>
        /// Every RoutedCommand found among the control's resources is bound with its resource key
        /// as the string later passed to Execute. CanExecute is always true, and keys other than
        /// cmdStart and cmdStop do nothing.
        /// </summary>
        public CollectSpecToolGroup()
        {
            InitializeComponent();

            foreach (var res in Resources.Keys)
            {
                var cmd = Resources[res] as RoutedCommand;
                if (cmd != null)
                {
                    var keyStr = res.ToString();
                    // keyStr is a fresh local on each pass, so each handler keeps its own key.
                    CommandBindings.Add(new CommandBinding(cmd, async (s, e) => await Execute(keyStr), (s, e) => { e.CanExecute = true; }));
                }
            }
        }

        /// <summary>
        /// A disconnected model gets an error box and no action. Otherwise the result is mapped:
        /// Cancel goes to FinishCancel, and Error with a collector present goes to FinishError with
        /// the collector's message. Anything else, including Error with no collector, goes to
        /// FinishAction. The finally block sets IsAvail back to true on every path, including an
        /// unknown key.
        /// </summary>
        private async Task Execute(string key)
        {
            var model = DataContext as IGnssViewModel;
            if (model == null)
                return;

            if (!model.Connected)
            {
                AuxControls.UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.NoAvChannelString);
                return;
            }

            model.ClearAction();

            try
            {
                OperationResult result;
                switch (key)
                {
                    case "cmdStart":
                        result = await StarSpec(model);
                        break;

                    case "cmdStop":
                        result = Stop(model);
                        break;

                    default:
                        return;
                }

                if (result == OperationResult.Cancel)
                {
                    model.FinishCancel();
                    return;
                }

                if (result == OperationResult.Error && model.SpecCollector != null)
                {
                    model.FinishError(model.SpecCollector.Error);
                    return;
                }

                model.FinishAction(result);
            }
            catch (Exception ex)
            {
                // After an exception the epoch handler is removed so the failed run sends no more
                // epoch updates into SpecModel.
                model.FinishError(ex.Message);
                UnsubscribeEpoch(model);
            }
            finally
            {
                SpecModel.IsAvail = true;
            }
        }

        /// <summary>
        /// Nothing is sent to the receiver unless at least one band has a usable mode and, on a
        /// multi-antenna receiver, at least one antenna is checked. In loop mode the method calls
        /// itself after WaitSpec, so the value returned is that of the last run.
        /// </summary>
        private async Task<OperationResult> StarSpec(IGnssViewModel model)
        {
            if (model == null)
                return OperationResult.Error;

            if (SpecModel == null || SpecModel.InitParams == null)
                return OperationResult.Error;

            // The band selectors are built on the first start when nothing has built them yet.
            if (_bands == null && model.IsNewSpectrum)
            {
                await model.GetSpecParams();
                // The antennas are awaited, as the check below needs them.
                await InitBands(model);
            }

            if (model.IsNewSpectrum)
            {
                // Same filter CollectBands uses: the band is checked and one of its modes is
                // checked, enabled and supported.
                if (!_bands.Any(b => b.IsChecked && b.AvailableModes.Any(k => k.IsChecked && k.Enabled && k.IsSupported)))
                    return OperationResult.Error;

                if (model.IsMultiAnt)
                {
                    if (Antennas.Where(a => a.Checked).Select(a => a.Value).Count() == 0)
                        return OperationResult.Error;
                }
            }

            var result = OperationResult.None;

            // When the model is not connected, result stays None, so no plots are saved and only
            // the loop branch can run.
            if (model.Connected)
            {
                SpecModel.Clear();
                _lastPath = string.Format(CultureInfo.InvariantCulture, "{0:yyyy.MM.dd_HH.mm.ss}", DateTime.UtcNow);
                _lastFile = _lastPath + ".spm";

                // The view stays unavailable for the whole of Start and is released before the
                // plots are saved.
                SpecModel.IsAvail = false;

                result = await Start(model, CollectBandMode.Panorama);
            }

            SpecModel.IsAvail = true;
            // Plots are saved only after a run that returned Ok and only when IsSavePlots is on.
            if (result == OperationResult.Ok && SpecModel.InitParams.IsSavePlots)
            {
                await SavePlotsAutoAsync(SpecModel);
            }

            if (SpecModel.InitParams.IsLoop)
            {
                await WaitSpec(model);
                // The conditions are checked again after the wait because the loop flag or a
                // cancel may change while waiting; a running collection also prevents the restart.
                if (!model.SpecCollector.IsCanceled && !model.SpecCollector.IsCollecting && SpecModel.InitParams.IsLoop)
                {
                    result = await StarSpec(model);
                }
            }

            return result;
        }

        /// <summary>
        /// Polls every 3 s until Period minutes after the call have passed, showing the time left
        /// on each poll. For example, with 4 min 30 s left diff.Minutes is 4 and "5" plus the
        /// minutes text is shown. With 40 s left it shows "40" and the seconds text.
        /// </summary>
        private async Task WaitSpec(IGnssViewModel model)
        {
            if (model == null || model.SpecCollector == null)
                return;

            if (SpecModel == null || SpecModel.InitParams == null)
                return;

            var nextStart = DateTime.UtcNow.AddMinutes(SpecModel.InitParams.Period);
            while (SpecModel.InitParams.IsLoop &&
                !model.SpecCollector.IsCanceled &&
                DateTime.UtcNow < nextStart)
            {
                model.StartAction(ReceiverAction.WaitNextCollect);
                var diff = nextStart - DateTime.UtcNow;
                model.ActivityStatus.ProgressInfo = diff.Minutes >= 1 ? (diff.Minutes + 1).ToString() + LocalResources.Properties.Resources.MinitesString
                    : diff.Seconds + " " + LocalResources.Properties.Resources.SecundesString;
                // Turning the loop off or cancelling is noticed at the next poll, within about 3
                // s.
                await Task.Delay(3000);
                model.ClearAction();
            }
        }

        /// <summary>
        /// The folder is InitParams.PdfPath, or the user's Pictures folder when that is empty. A
        /// loaded control saves its own plots as model.FileName + ".pdf". Otherwise SaveInWindow
        /// renders them in a separate window and saves them under _lastPath.
        /// </summary>
        public async Task SavePlotsAutoAsync(DynSpectraViewModel model)
        {
            var path = model.InitParams.PdfPath;
            if (string.IsNullOrEmpty(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            var fileName = Path.Combine(path, model.FileName);

            if (IsLoaded)
                await model.SavePlotsAsync(fileName + ".pdf");
            else
            {
                var header = model.RecInfo == null ? string.Empty
                    : string.Join(Environment.NewLine, new[] { model.RecInfo.model, model.RecInfo.board_ver, model.RecInfo.serial, model.RecInfo.fw_version });
                await SaveInWindow(model, path, model.PdfHeader);
            }
        }

        /// <summary>
        /// Reads the spectrum file written by AutoCash, so it only works after a start has saved
        /// _lastFile. The window's antennas are set before the file is loaded, and the window is
        /// shown before saving and closed once the save completes.
        /// </summary>
        private async Task SaveInWindow(DynSpectraViewModel model, string path, string header)
        {
            if (model == null)
                return;

            var pathToSave = Path.Combine(path, _lastPath + ".pdf");

            var window = new SpectraControls.SpectrumPlotsWindow();
            var fullPath = Path.Combine(model.SpectrumFolder, _lastFile);

            window.InitAnts(model.AntCount, model.IsAgc, _isNew);
            window.LoadSpectrum(fullPath, null);
            window.Show();

            await model.SavePlotsAsync(pathToSave, window.SpectrumControl, header);

            window.Close();
        }

        /// <summary>
        /// Cancels the running collector and returns Cancel so Execute calls FinishCancel; a
        /// looping StarSpec sees IsCanceled and stops. If the collector is not an RcSpectrum, Error
        /// is returned and Execute reports the collector's own Error text.
        /// </summary>
        private OperationResult Stop(IGnssViewModel model)
        {
            SpecModel.IsAvail = false;
            model.StartAction(ReceiverAction.StopCollect);
            var spec = model.SpecCollector as RcSpectrum;
            if (spec == null)
                return OperationResult.Error;

            spec.Cancel();

            return OperationResult.Cancel;
        }

        /// <summary>
        /// A new collector is created on each start. The nOut and frqStep texts override its values
        /// only when they parse as integers; otherwise it keeps its own. The epoch stream is always
        /// unsubscribed and completed after collecting, even when collecting failed.
        /// </summary>
        private async Task<OperationResult> Start(IGnssViewModel model, CollectBandMode mode)
        {
            model.CreateSpecProc();
            model.StartAction(ReceiverAction.InitCollect);

            var rcSpec = model.SpecCollector as RcSpectrum;

            int n;
            if (int.TryParse(nOut.Text, out n))
                rcSpec.NOut = n;

            int f;
            if (int.TryParse(frqStep.Text, out f))
                rcSpec.FrqStep = f;

            if (!await model.SpecCollector.Init(SpecModel.InitParams))
                return OperationResult.Error;

            // ToList takes a snapshot now, but Select stays deferred, so AutoCash enumerating
            // devices again builds fresh Device objects from the same snapshot.
            var devices = rcSpec.Devices.ToList().Select(dev =>
                new Device() { _state = dev.State, _symbol = dev.Symbol });
            SpecModel.InitAdditional(rcSpec.Condition, devices.ToArray(), DateTime.UtcNow, rcSpec.Title);

            // Old format only: the date is set, the epoch stream is started and its updates are
            // routed to EpochUpdateAsync for the duration of the collection.
            if (!_isNew)
            {
                SpecModel.SetDate(DateTime.UtcNow);
                await model.StartEpoch(Gnss.GreisParamUtilities.TrancateEpoch, null);
                model.EpochStream.PropertyChanged += EpochUpdateAsync;
            }

            var res = await Collect(rcSpec, model);

            UnsubscribeEpoch(model);
            await model.EpochStreamComplete();

            if (!res)
                return OperationResult.Error;

            // Statistics are fetched and shown only for the old format; the new format just
            // reports the step as done.
            model.StartAction(ReceiverAction.SpecStatistics);
            if (!_isNew)
            {
                await rcSpec.GetStatistic();
                SpecModel.StatisticUpdate(rcSpec.AntStatistic);
            }
            model.FinishAction(OperationResult.Ok);

            model.StartAction(ReceiverAction.Saving);
            AutoCash(rcSpec, model.RcModel.StaticInfo, devices);
            model.FinishAction(OperationResult.Ok);

            return OperationResult.Ok;
        }

        /// <summary>
        /// The new format is collected band by band; the old one sweeps all bands at once in
        /// its all-band stream ("sP").
        /// </summary>
        private async Task<bool> Collect(RcSpectrum rcSpec, IGnssViewModel model)
        {
            // Old path: InitDyn sizes the dynamic view for NAver, collector output goes to
            // SpecAction, and Stop runs before the action block is completed and SpecModel
            // completes.
            if (_isNew)
                return await CollectBands(rcSpec, model);

            SpecModel.InitDyn(rcSpec.SpectrumParams, SpecModel.InitParams.NAver);
            rcSpec.LinkActionBlock(SpecModel.SpecAction);
            model.StartAction(ReceiverAction.SpecOsn);
            var res = await rcSpec.CollectBands();
            await rcSpec.Stop();
            await rcSpec.CompleteAction(SpecModel.SpecAction);
            await SpecModel.Complete();
            return res;
        }

        /// <summary>
        /// The band parameters fix the order of bands. Each band in that order that has a selector
        /// is collected, and its data is cached to its own file right away, marked not available
        /// when no mode captured anything. The result is true when any band captured. An exception
        /// is stored in rcSpec.Error and reported as false.
        /// </summary>
        private async Task<bool> CollectBands(RcSpectrum rcSpec, IGnssViewModel model)
        {
            try
            {
                var specParams = rcSpec.SpectrumParams as SpectrumParams;

                specParams.BandsToCollect = _bands.Where(b => b.IsChecked && b.AvailableModes.Any(k => k.IsChecked && k.Enabled && k.IsSupported))
                    .Select(b1 => b1.Name)
                    .ToArray()
                    ;
                var orderedBandsToCollect = specParams.GetOrderedBandsToCollect();
                SpecModel.InitDyn(specParams, orderedBandsToCollect, SpecModel.InitParams.NAver);

                SpecModel.InitBandTargetBlock();
                rcSpec.LinkActionBlock(SpecModel.SpecAction);
                model.StartAction(ReceiverAction.SpecOsn);

                var res = false;
                var bandControl = SpecModel.SpecContol as ISpectrumDynControl;
                // NOut is at least 100 while collecting, so 50 becomes 100 and 250 stays 250; it
                // is set to 1000 once all bands are done.
                SpecModel.SpecContol.NOut = rcSpec.NOut >= 100 ? rcSpec.NOut : 100;
                foreach (var b in orderedBandsToCollect)
                {
                    if (rcSpec.IsCanceled)
                        break;

                    var bandToCollect = _bands.FirstOrDefault(b1 => b1.Name == b);
                    if (bandToCollect != null)
                    {
                        // The checked antennas are read again for each band, so a change made
                        // between bands applies from the next band on.
                        var antSel = Antennas.Where(a => a.Checked).Select(a => a.Value);
                        rcSpec.Ants = antSel.ToArray();

                        var isCaptured = await CollectBandByMode(bandToCollect, bandControl, rcSpec, specParams, model, b);
                        // One captured band is enough to make the whole collection succeed.
                        res |= isCaptured;

                        CashBand(bandControl, b, !isCaptured);
                    }
                }

                await rcSpec.Stop();

                SpecModel.SpecContol.NOut = 1000;
                await rcSpec.CompleteAction(SpecModel.SpecAction);
                await SpecModel.Complete();

                if (res)
                    model.FinishAction(OperationResult.Ok);
                else if (rcSpec.IsCanceled)
                    model.FinishCancel();
                else
                    model.FinishError(rcSpec.Error);

                model.FinishAction(OperationResult.Ok);
                return res;
            }
            catch (Exception ex)
            {
                // The caller reports the collector's error.
                rcSpec.Error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Collects the band once for each of its modes that is checked, enabled and supported,
        /// setting the receiver's log point to the mode first; true when any mode was captured.
        /// </summary>
        private async Task<bool> CollectBandByMode(BandToSelect band, ISpectrumDynControl bandControl, RcSpectrum rcSpec, SpectrumParams specParams, IGnssViewModel model, string b)
        {
            var captured = false;
            foreach (var mode in band.AvailableModes.Where(k => k.IsChecked && k.Enabled && k.IsSupported))
            {
                if (rcSpec.IsCanceled)
                    break;

                SpecModel.SetCollectMode(mode.CollectMode);
                // ajm and chan map to their own log points; any other mode is collected at "filt".
                var logPoint = mode.CollectMode == CollectBandMode.ajm ? "ajm" : mode.CollectMode == CollectBandMode.chan ? "chan" : "filt";
                captured |= await CollectBandModeSpectra(rcSpec, model, bandControl, logPoint, band.Index, b);
            }
            return captured;
        }

        /// <summary>
        /// Creates the band folder under _lastPath and writes the band's data. When data comes
        /// back, it tells the control whether the band has data and where its folder is, then
        /// clears that data.
        /// </summary>
        private void CashBand(ISpectrumDynControl bandControl, string b, bool notAvail)
        {
            SpecModel.CreateBandFolder(_lastPath);
            var data = SpecModel.CashBandToFile(b, notAvail);
            if (data != null)
            {
                bandControl.SetNotEmpty(b, data.IsNotEmpty);
                bandControl.SetPath(b, SpecModel.SpectrumDataFolder);
                data.Clear();
            }
        }

        /// <summary>
        /// The receiver's spectrum log point is set before the one band is collected by its index,
        /// which is the band's position in _bands.
        /// </summary>
        private async Task<bool> CollectBand(RcSpectrum rcSpec, IGnssViewModel model, string mode, int ind)
        {
            await model.RcModel.SetSpectrLogPoint(mode);
            return await rcSpec.CollectBands(ind);
        }

        /// <summary>
        /// Only the old format subscribed in Start, so only it unsubscribes here.
        /// </summary>
        public void UnsubscribeEpoch(IGnssViewModel model)
        {
            if (!_isNew)
                model.EpochStream.PropertyChanged -= EpochUpdateAsync;
        }

        /// <summary>
        /// Only changes of LastEpoch are handled; each epoch is passed to SpecModel on the UI
        /// dispatcher at Background priority, and the await lasts until that has run.
        /// </summary>
        private async void EpochUpdateAsync(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LastEpoch")
            {
                var lastEpoch = (sender as EpochStreamer).LastEpoch;
                if (lastEpoch == null)
                    return;

                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    // обработка каждого эпохального сообщения и компоновка даннных для обновления графиков спектра и картинки
                    SpecModel.EpochUpdate(lastEpoch.MulltiSatellites);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Writes the whole run to _lastFile with the receiver's static info and the collector's
        /// title. The new format also writes the spectrum info and receiver info into the band
        /// folder. Then it clears SpecModel's data and navigation and raises NavigateUpdate.
        /// </summary>
        private void AutoCash(RcSpectrum spec, RcSettings staticInfo, IEnumerable<Device> devices)
        {
            var infoToSave = new ReceiverSpectrumInfo(staticInfo);

            var info = SpecModel.CashToFile(_lastFile, infoToSave, DateTime.UtcNow, spec.Title) as GnssSpectraData.ReceiverSpectrum;

            if (info != null && _isNew)
            {
                SpecModel.CreateBandFolder(_lastPath);
                SpecModel.SaveInfoToFile(info, SpecModel.SpectrumDataFolder);
                SpecModel.SaveReceiverInfoToFile(info.receiver_info, SpecModel.SpectrumDataFolder);
            }
            SpecModel.ClearAll();
            SpecModel.ClearNavCash();
            SpecModel.Navigation = null;
            NavigateUpdate?.Invoke(null, null);
        }

        private void BandToSpec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Old format, an empty array, or a first entry with no bands leave the selectors as they
        /// are. Only the first BandFreqs entry is used.
        /// </summary>
        internal void InitNewBands(BandFreqs[] bandsFreqs, bool ajmMode)
        {
            if (!_isNew)
                return;

            if (bandsFreqs.Length == 0)
                return;
            if (bandsFreqs[0].Bands.Length == 0)
                return;

            var bandList = InitBands(bandsFreqs[0], ajmMode);
            bands.Init(bandList, bandsFreqs[0].IsAjmSupported, bandsFreqs[0].IsChanSupported, ajmMode);
        }

        /// <summary>
        /// _isNew is set even when disconnected. While a collection runs nothing is rebuilt. nOut
        /// and frqStep are filled only when empty, and antennas only for the new format on a
        /// multi-antenna receiver.
        /// </summary>
        public async Task InitBands(IGnssViewModel model)
        {
            _isNew = model.IsNewSpectrum;

            if (model.Connected)
            {
                if (model.SpecCollector != null && model.SpecCollector.IsCollecting)
                    return;

                var specParams = model.SpecParams as SpectrumParams;
                if (specParams != null)
                {
                    InitNewBands(specParams.BandsFreqs, specParams.AjmMode);
                }

                if (string.IsNullOrEmpty(nOut.Text))
                    InitNOut(model);

                if (string.IsNullOrEmpty(frqStep.Text))
                    InitFreqStep(model);

                if (_isNew && model.IsMultiAnt)
                    await FillAntennas(model);
            }
        }


        /// <summary>
        /// A failed or missing reply leaves the box empty, so the next InitBands asks again.
        /// </summary>
        public async Task InitNOut(IGnssViewModel model)
        {
            if (string.IsNullOrEmpty(nOut.Text))
            {
                var r = await model.GetSingleReply(GreisParamUtilities.SpecNOutParam);
                if (r != null && r.Ok)
                {
                    nOut.Text = r.Reply.Trim();
                }
            }
        }

        public async Task InitFreqStep(IGnssViewModel model)
        {
            if (string.IsNullOrEmpty(frqStep.Text))
            {
                var r = await model.GetSingleReply(GreisParamUtilities.SpecFreqStepParam);
                if (r != null && r.Ok)
                {
                    frqStep.Text = r.Reply.Trim();
                }
            }
        }

        /// <summary>
        /// For a reply of three entries parsing to true, false, true, the antennas become 'a'
        /// checked, 'b' unchecked and 'c' checked.
        /// </summary>
        public async Task FillAntennas(IGnssViewModel model)
        {
            var repl = await model.GetSingleReply(GreisParamUtilities.GetSpectrAnts());
            if (repl != null && repl.Ok)
            {
                var ants = RcUtils.ListParse(repl.Reply.Trim()).Select(r => GreisParamUtilities.GetBool(r)).ToArray();

                // Antennas are lettered from 'a' in reply order. The letter in Value is what
                // SetSpectrAnt sends back. A new fill replaces the antennas of the last one.
                Antennas.Clear();
                char ch = 'a';
                foreach (var a in ants)
                    Antennas.Add(new TemplateOption<char>()
                    {
                        Value = ch,
                        Checked = a,
                        Description = LocalResources.Properties.Resources.AboutString + " " + (ch++).ToString()
                    });
            }
        }

        /// <summary>
        /// Only Checked is refreshed, matched to the existing Antennas by position, so the reply
        /// must hold no more entries than the last FillAntennas built.
        /// </summary>
        public async Task UpdateAntennas(IGnssViewModel model)
        {
            if (model.Connected)
            {
                if (model.SpecCollector != null && model.SpecCollector.IsCollecting)
                    return;

                if (_isNew && model.IsMultiAnt)
                {
                    var repl = await model.GetSingleReply(GreisParamUtilities.GetSpectrAnts());
                    if (repl != null && repl.Ok)
                    {
                        var ants = RcUtils.ListParse(repl.Reply.Trim()).Select(r => GreisParamUtilities.GetBool(r)).ToArray();

                        int i = 0;
                        foreach (var a in ants)
                            Antennas[i++].Checked = a;
                    }
                }
            }
        }

        /// <summary>
        /// The band's display is refreshed after every mode, whether or not the capture succeeded.
        /// </summary>
        private async Task<bool> CollectBandModeSpectra(RcSpectrum rcSpec, IGnssViewModel model, ISpectrumDynControl bandControl, string mode, int ind, string b)
        {
            var res = await CollectBand(rcSpec, model, mode, ind);

            await bandControl.UpdateBandAsync(b);

            return res;
        }

        /// <summary>
        /// Case-insensitive prefix test, so "WB1" and "lb" give true and "L1" gives false. For such
        /// bands InitBands marks Calibration and Channel unsupported, leaving only Panorama.
        /// </summary>
        public static bool IsFiltOnlyBand(string band)
        {
            return band.ToLower().StartsWith("wb") || band.ToLower().StartsWith("lb");
        }

        private void UpdateAjm(bool[] ajmBands, bool ajmMode)
        {
            bands.UpdateAjm(ajmMode, ajmBands);
        }

        private void UpdateOldAjm(bool[] ajmBands, bool ajmMode)
        {
            bands.UpdateAjm(ajmMode, ajmBands);
        }

        /// <summary>
        /// Builds one SpectrumData per band with its raw minimum frequency. The step is taken only
        /// when FreqSteps has an entry at that index, and Ajm is true only when the band's flag and
        /// specParams.AjmMode are both true.
        /// </summary>
        public void InitByBands(SpectrumParams specParams)
        {
            foreach (var bandFreq in specParams.BandsFreqs)
            {
                var specList = new List<SpectrumData>();

                for (int ind = 0; ind < bandFreq.Bands.Length; ind++)
                {
                    var d = new SpectrumData() { Band = bandFreq.Bands[ind], MinFreqRaw = bandFreq.MinFreq[ind] };
                    if (bandFreq.FreqSteps != null && bandFreq.FreqSteps.Length > ind)
                        d.FreqStepRaw = bandFreq.FreqSteps[ind];

                    if (bandFreq.AjmBands != null && bandFreq.AjmBands.Length > ind)
                        d.Ajm = bandFreq.AjmBands[ind] && specParams.AjmMode;

                    specList.Add(d);
                }
            }
        }

        /// <summary>
        /// Each band gets three modes. Panorama is always checked, enabled and supported.
        /// Calibration is enabled only when ajmMode is on and the band's ajm flag at its index is
        /// true, and supported unless the band is filt-only or ajm is unsupported. Channel is
        /// enabled when chan is supported and supported when that holds and the band is not
        /// filt-only.
        /// </summary>
        private BandToSelect[] InitBands(BandFreqs bandFreqs, bool ajmMode)
        {
            var bandsToSpec = new List<BandToSelect>();

            var ajm = bandFreqs.AjmBands;
            var isAjmSupported = bandFreqs.IsAjmSupported;
            var isChanSupported = bandFreqs.IsChanSupported;
            var ajmModeV = ajmMode;

            foreach (var band in bandFreqs.Bands)
            {
                var b = new BandToSelect(band, bandsToSpec.Count);

                b.IsFiltOnly = IsFiltOnlyBand(band);

                var modesList = new List<CollectBandModeItem>();
                modesList.Add(new CollectBandModeItem { CollectMode = CollectBandMode.Panorama, IsChecked = true, Enabled = true, IsSupported = true });
                modesList.Add(new CollectBandModeItem { CollectMode = CollectBandMode.Calibration, Enabled = ajmModeV && ajm.Length > b.Index && ajm[b.Index], IsSupported = !b.IsFiltOnly & isAjmSupported });
                modesList.Add(new CollectBandModeItem { CollectMode = CollectBandMode.Channel, Enabled = isChanSupported, IsSupported = !b.IsFiltOnly & isChanSupported });
                b.AvailableModes = modesList.ToArray();

                bandsToSpec.Add(b);
            }

            // Both fields are replaced together so IsBandsEqual compares against the selectors
            // currently shown.
            _bands = bandsToSpec.ToArray();
            _lastBands = bandFreqs.Bands.ToArray();
            return _bands;
        }


        /// <summary>
        /// Starts UpdateParams without waiting for it.
        /// </summary>
        private void Bands_BandsCustom(object sender, RoutedEventArgs e)
        {
            var model = DataContext as IGnssViewModel;
            if (model == null)
                return;

            UpdateParams(model);
        }

        /// <summary>
        /// Selectors are rebuilt only when the band names changed, so the user's checks survive a
        /// refresh with the same bands. The ajm flags are updated every time.
        /// </summary>
        public async Task UpdateParams(IGnssViewModel model)
        {
            await model.GetSpecParams();
            var specParams = model.SpecParams as SpectrumParams;
            if (specParams == null || specParams.BandsFreqs.Length == 0)
                return;

            if (!IsBandsEqual(specParams.BandsFreqs[0].Bands))
            {
                InitNewBands(specParams.BandsFreqs, specParams.AjmMode);
            }

            UpdateAjm(specParams.BandsFreqs[0].AjmBands, specParams.AjmMode);
        }

        /// <summary>
        /// Element-wise, order- and case-sensitive comparison; null on either side gives false, so
        /// the first call always rebuilds.
        /// </summary>
        private bool IsBandsEqual(string[] bands)
        {
            if (_lastBands == null || bands == null || _lastBands.Length != bands.Length)
                return false;

            for (int i = 0; i < _lastBands.Length; ++i)
            {
                if (bands[i] != _lastBands[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the antenna's letter and its Checked state to the receiver without waiting for the
        /// reply.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var model = DataContext as IGnssViewModel;
            if (model == null)
                return;

            var el = sender as FrameworkElement;
            if (el == null)
                return;

            var opt = el.DataContext as TemplateOption<char>;
            if (opt == null)
                return;

            model.GetSingleReply(GreisParamUtilities.SetSpectrAnt(opt.Value, opt.Checked));
        }
    }

}
