/*
 * Modem page of the receiver UI, and the entry point for every modem command on it. The
 * constructor binds each RoutedCommand found in Resources to Execute. Execute checks the
 * connection and busy state, pauses the parameter refresh, and then runs one of three things:
 * switching daisy chain on or off, loading firmware from a file, or downloading firmware from the
 * web and uploading it. It reports the outcome through the view model's Start/Finish calls. Web
 * firmware is found by UUID, the user confirms after the current and new versions are compared,
 * the file is downloaded to the temp folder, and FwUploader loads it. The Loaded event and
 * daisy-chain driver changes re-query driver port and state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using Controllers;
using Controllers.GnssModem;
using NetInterfaces;
using Gnss;
using Gnss.RcModels;
using Controllers.Receiver;
using Gnss.Greis;
using LocalResources;
using System.Windows.Threading;
using System.Threading.Tasks;
using Communication.Radio;
using Utilities;
using FwService;
using Communication;
using AuxControls;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for ModemsControl.xaml
    /// </summary>
    public partial class ModemsControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ModemsControl()
        {
            InitializeComponent();

            // Every RoutedCommand in Resources gets an instance binding whose handler receives
            // the resource key as text. Execute switches on that key, so a command's key must
            // equal one of its case labels. Other resources are skipped.
            foreach (var key in this.Resources.Keys)
            {
                // The lambda captures l, so each binding passes its own resource key to Execute.
                var l = key;
                var cmd = Resources[key] as RoutedCommand;
                if (cmd == null) continue;
#pragma warning disable
                // CanExecute is always true. The checks live in Execute, so a refused command
                // shows an error through the model instead of a disabled control.
                CommandBindings.Add(
                    new CommandBinding(cmd,
                        async (s, e) => await Execute(l.ToString(), e),
                        (s, e) => { e.CanExecute = true; }));
#pragma warning restore
            }

            // The shared params control is switched to modem markup and modem parameters, and
            // panels this page does not use are hidden.
            paramsControl.paramsTab.Markup = "Resources\\ModemsMarkup.xml";
            paramsControl.paramsTab.ModemParams = true;
            paramsControl.HideIPhoneButton();
            innerControl.HidePairingPanel();
            innerControl.HideSetRoutePanel();
            innerControl.SetOemIcon();
            modemHeadControl.SetOemIcon();
            // The dev element is visible only when the configuration is in development mode.
            var isDev = Controllers.Config.Instance.Development;
            dev.Visibility = isDev ? Visibility.Visible : Visibility.Collapsed;
        }

        private async Task Execute(string key, ExecutedRoutedEventArgs e)
        {
            // Without an IGnssViewModel in DataContext the command does nothing and shows no
            // message.
            var model = DataContext as IGnssViewModel;
            if (model == null) return;

            // A command may run when the receiver is connected or when HasLocked is set. If
            // neither holds, it stops with an error.
            if (!model.Connected && !model.HasLocked)
            {
                model.StartError(LocalResources.Properties.Resources.NotConnectionsString);
                return;
            }

            // While the receiver is busy, only cmdDaisyChainOff is let through, so daisy chain can
            // still be left during a long action.
            if (model.State == ReceiverState.Busy && key != "cmdDaisyChainOff")
            {
                model.StartError(LocalResources.Properties.Resources.ReceiverBusyString);
                return;
            }

            // The params tab's refresh is paused so its queries do not interleave with this
            // command's replies. Refresh restarts it only if that tab is selected.
            paramsControl.CancelRefresh();

            model.ClearAction();
            // The result starts as Success. A branch that never assigns it is therefore reported
            // as a successful action.
            var result = OperationResult.Success;

            try
            {
                switch (key)
                {
                    case "cmdDaisyChainOn":
                        // The modem toolbar stays disabled until the finally block sees no inner
                        // modem. After a successful DaisyChainOn it stays disabled until daisy
                        // chain is switched off.
                        modemTb.IsEnabled = false;
                        result = await DaisyChainOn(e);
                        break;
                    case "cmdDaisyChainOff":
                        modemTb.IsEnabled = false;
                        result = await DaisyChainOff();
                        break;
                    case "cmdFwFromFile":
                        result = await LoadFwFromFile(model);
                        break;
                    case "cmdFwRadio":
                        // The command parameter picks the firmware channel: "release" or
                        // "development". Any other text leaves result as Success. A null parameter
                        // throws here, and the catch below turns that into FinishError.
                        if (e.Parameter.ToString() == "release")
                        {
                            result = await LoadFwRadioFromWeb(model, mode.release);
                            break;
                        }
                        if (e.Parameter.ToString() == "development")
                        {
                            result = await LoadFwRadioFromWeb(model, mode.development);
                        }
                        break;
                    case "cmdFwVerizon":
                        if (e.Parameter.ToString() == "release")
                        {
                            result = await LoadFwVerizonFromWeb(model, mode.release);
                        }
                        if (e.Parameter.ToString() == "development")
                        {
                            result = await LoadFwVerizonFromWeb(model, mode.development);
                        }
                        break;
                        case "cmdFwGeneric":
                        if (e.Parameter.ToString() == "release")
                        {
                            result = await LoadFwGenericFromWeb(model, mode.release);
                        }
                        if (e.Parameter.ToString() == "development")
                        {
                            result = await LoadFwGenericFromWeb(model, mode.development);
                        }
                        break;
                    // An unknown key returns without calling Finish, but the finally block still
                    // runs and may refresh.
                    default:
                        return;
                }

                // Cancel ends through FinishCancel instead of FinishAction. A None result from a
                // closed file dialog still goes through FinishAction.
                if (result == OperationResult.Cancel)
                {
                    model.FinishCancel();
                    return;
                }
                model.FinishAction(result);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
            {
                // The exception message is shown through the model and the exception is logged.
                // Returning here still runs the finally block.
                model.FinishError(ex.Message);
                Logger.TraceError(ex);
                return;
            }
#pragma warning restore CA1031 // Do not catch general exception types
            finally
            {
                // This block runs on every path out of the try, including early returns and
                // exceptions. The toolbar is re-enabled and all driver states are refreshed only
                // when no daisy-chained modem is attached.
                if (model.InnerModem == null)
                {
                    modemTb.IsEnabled = true;
                    await Refresh();
                }
            }
        }

        private static bool FwUpdateConfirm(Version curVersion, Version newversion, string info = "Radio")
        {
            var message = newversion == curVersion
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                                LocalResources.Properties.Resources.FwConfirmationString, newversion)
                : string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                                LocalResources.Properties.Resources.FwWebConfirmationString, info + " " + newversion);
            return UIUtilities.ShowConfirmationMessageBox(message) != MessageBoxResult.No;
        }

        private static bool FwUpdateConfirm(string fwVersion, string mcuVersion, Version newVersion, 
                                            string newFw, string info = "Radio")
        {
            // Dots are stripped and "unknown" becomes "0" before comparing. For example, fwVersion
            // "1.2.3" becomes "123" and matches a Revision of 123, and mcuVersion is checked the
            // same way against Build. Empty strings never match, so callers that pass them always
            // get the web text.
            var message = newVersion.Revision.ToString() == fwVersion.Replace(".", "").Replace("unknown", "0") 
                && newVersion.Build.ToString() == mcuVersion.Replace(".", "").Replace("unknown", "0")
                    ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    LocalResources.Properties.Resources.FwConfirmationString, newFw)
                    : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    LocalResources.Properties.Resources.FwWebConfirmationString, info + " " + newFw);
            return UIUtilities.ShowConfirmationMessageBox(message) != MessageBoxResult.No;
        }

        private async Task<OperationResult> LoadFwFromWeb(IGnssViewModel model, UUID uuid,
            mode fwMode, string info = "Radio")
        {
            // The firmware action starts before the server query and the modem replies, so
            // Execute's Finish calls close it on every outcome.
            model.StartAction(ReceiverAction.FirmwareUpdating);
            var fwInfo = WebFwUpdater.CheckFwFromInternet(uuid.ToString(), fwMode);
            
            if (info != "Radio")
            {
                // For GSM the current revision is read from the modem. If that reply is missing or
                // not Ok, no confirmation is asked and the download proceeds.
                var mcu = await model.GetSingleReply(GreisParamUtilities.GetModemRevision(model.RcModel.SpecificModel.InternalGsm));
                if (mcu != null && mcu.Ok && !FwUpdateConfirm(RadioFwVersion.ParseSoftVer(mcu.Reply).Version, fwInfo.Version, info))
                {
                    return OperationResult.Cancel;
                }
            }
            else
            {
                var newFw = string.Empty;
                // newFw is the radio-and-MCU text parsed from the server file name. It stays empty
                // when the name does not parse.
                var newFwVersion = InnerModemFwVersion.Parse(fwInfo.ShortComment);
                if (newFwVersion != null)
                {
                    newFw = newFwVersion.RadioAndMcuVersion;
                }

                var sw = await model.GetSingleReply(GreisParamUtilities.GetRadioModemSw(model.Modems.InternalDriver));
                var mcu = await model.GetSingleReply(GreisParamUtilities.GetRadioModemMcu(model.Modems.InternalDriver));
                if (sw != null && sw.Ok && mcu != null && mcu.Ok)
                {
                    // Replies are trimmed of whitespace and surrounding quotes before the version
                    // comparison.
                    if (!FwUpdateConfirm(sw.Reply.Trim().Trim('\"'), mcu.Reply.Trim().Trim('\"'), fwInfo.Version, newFw, info))
                    {
                        return OperationResult.Cancel;
                    }
                }
                else if (!FwUpdateConfirm(string.Empty, string.Empty, fwInfo.Version, newFw, info))
                {
                    return OperationResult.Cancel;
                }
            }

            // The file is saved in the temp folder under the server's file name. The progress
            // label is that name without ".zip".
            string pp = Path.GetTempPath();

            pp += fwInfo.ShortComment;
            model.ActivityStatus.ProgressInfo = fwInfo.ShortComment.Replace(".zip", "");
            // The cancel flag is cleared so an earlier cancelled download does not stop this one.
            model.ActivityStatus.IsDownloadingCanceled = false;
            var rr = await WebFwUpdater.DownloadFirmware(fwInfo.DownloadUri, pp, model.ActivityStatus);
            // A Cancel or Error from the download is returned unchanged, and nothing is uploaded.
            if (rr != OperationResult.Success) return rr;
            var fwUploader = new FwUploader(model, this.Dispatcher);
            var res = await fwUploader.LoadFwFromFile(pp);
            return res;
        }

        private async Task<string> GetGsmModel(IGnssViewModel model, char driver)
        {
            // Queries the GSM model on the given driver. The reply is trimmed, and a missing or
            // failed reply yields an empty string.
            var res = await model.GetSingleReply(GreisParamUtilities.GetGsmModel(driver));
            return res != null && res.Ok
                ? res.Reply.Trim()
                : string.Empty;
        }

        private UUID GetFwUuid(string model, string gsm_model, string vendor, string modOperator)
        {
            // An empty GSM model gives the default UUID, which callers treat as no firmware
            // available. Otherwise the GSM updates resource is searched by receiver model, GSM
            // model, vendor and operator.
            if (string.IsNullOrEmpty(gsm_model))
                return default;
            else
                return ModemDescription.GetGsmUpdateUuid(ModemDescription.GetInResourcePath(ReceiverControls.Constants.GsmUpdatesPath), 
                    model, gsm_model, vendor, modOperator);
        }

        private void ShowFwUuidErrorMessage(string model)
        {
            // An empty or "unknown" model means the modem has not reported itself, so the user is
            // asked to initialize it. Any other value means no firmware entry matched.
            UIUtilities.ShowErrorMessageBox(string.IsNullOrEmpty(model) || model == "unknown"
                ? "Unknown gsm model. Please initialize gsm-modem and try again."
                : "No suitable version of firmware.");
        }

        private async Task<OperationResult> LoadFwVerizonFromWeb(IGnssViewModel model, mode fwMode, string modOperator = "unknown")
        {
            // The GSM model is always read from driver 'c' and its quotes are trimmed. The Generic
            // variant below differs only in vendor and label.
            var gsmModel = await GetGsmModel(model, 'c');
            gsmModel = gsmModel.Trim('\"');

            var uuid = GetFwUuid(model.Model, gsmModel, "verizon", modOperator);
            if (uuid == default)
            {
                ShowFwUuidErrorMessage(gsmModel);
                return OperationResult.Error;
            }
            return await LoadFwFromWeb(model, uuid, fwMode, "Verizon");
        }

        private async Task<OperationResult> LoadFwGenericFromWeb(IGnssViewModel model, mode fwMode, string modOperator = "unknown")
        {
            var gsmModel = await GetGsmModel(model, 'c');
            gsmModel = gsmModel.Trim('\"');

            var uuid = GetFwUuid(model.Model, gsmModel, "generic", modOperator);
            if (uuid == default)
            {
                ShowFwUuidErrorMessage(gsmModel);
                return OperationResult.Error;
            }
            return await LoadFwFromWeb(model, uuid, fwMode, "Generic");
        }

        private async Task<uint> GetInternalRadioId(IGnssViewModel model)
        {
            // Port and state are refreshed before the checks below, so they read current values.
            await model.Modems.RefreshInternalPortAndStateAsync();
            var radioId = await GetInternalModemId();

            // A switched-off modem is acceptable if it still reported a nonzero id. A modem that
            // is on must also be ready. A return of 0 always means failure, after an error has
            // been shown.
            if (model.Modems.IsInternalModemOff)
            {
                if (radioId == 0)
                {
                    UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.UnknownRadioIdString);
                    return 0;
                }
            }
            else if (!model.Modems.IsInternalModemReady)
            {
                UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.WaitRadioReadyString);
                return 0;
            }

            return radioId;
        }

        private bool SetInternalRadioDriver(IGnssViewModel model)
        {
            // If the selected internal driver is not a radio and the model has several radios, the
            // user must choose one. With a single radio it is selected automatically.
            if (!model.RcModel.SpecificModel.IsInternalRadio(model.Modems.InternalDriver))
            {
                if (model.RcModel.SpecificModel.InternalRadios.Length > 1)
                {
                    UIUtilities.ShowErrorMessageBox(string.Format(LocalResources.Properties.Resources.SelectRadioDriverString, model.Modems.InternalDriver));
                    return false;
                }
                model.Modems.InternalDriver = model.RcModel.SpecificModel.InternalRadios[0];
            }
            return true;
        }

        private async Task<OperationResult> LoadFwRadioFromWeb(IGnssViewModel model, mode fwMode)
        {
            if (!SetInternalRadioDriver(model)) return OperationResult.Error;

            var radioId = await GetInternalRadioId(model);
            if (radioId == 0) return OperationResult.Error;

            // A server id mapped from radio id and receiver model takes precedence. Without one,
            // the radio updates resource is searched by receiver model alone.
            var modemServerId = ModemDescription.GetModemUuidForReceiver(radioId, model.Model);

            UUID uuid;

            if(!string.IsNullOrEmpty(modemServerId))
                uuid = new UUID(modemServerId);
            else
                uuid = ModemDescription.GetRadioUpdateUuid(ModemDescription.GetInResourcePath(ReceiverControls.Constants.RadioUpdatesPath), model.Model);

            // As for GSM: no entry means no firmware (LoadFwFromWeb would fail on a null uuid).
            if (uuid == default)
            {
                // The receiver model is passed here, so the message asks for initialization only
                // when that model is empty or "unknown".
                ShowFwUuidErrorMessage(model.Model);
                return OperationResult.Error;
            }

            return await LoadFwFromWeb(model, uuid, fwMode);
        }

        private async Task<uint> GetInternalModemId()
        {
            // Reads DataContext itself instead of taking the model as a parameter. A missing
            // model, an empty id, a non-numeric id or an out-of-range id all give 0. For example
            // "4096" gives 4096 and "-1" gives 0.
            var model = DataContext as IGnssViewModel;
            if (model == null) return 0;
            var idStr = await model.Modems.GetModemInternalIdAsync();
            return (uint)(!string.IsNullOrEmpty(idStr) && uint.TryParse(idStr, out var id)
                ? id
                : 0);
        }

        private async Task<OperationResult> LoadFwFromFile(IGnssViewModel model)
        {
            var fn = OpenFwFile();
            // A cancelled file dialog returns None, which Execute finishes as a normal action, not
            // as a cancel.
            if (string.IsNullOrEmpty(fn)) return OperationResult.None;

            // If the file name parses as a modem firmware name, the user confirms the modem id and
            // version, and anything but Yes aborts with Error. Names that do not parse are
            // uploaded without asking.
            var f = InnerModemFwVersion.Parse(Path.GetFileName(fn));
            if (f != null && UIUtilities.ShowConfirmationMessageBox(
                                string.Format(LocalResources.Properties.Resources.RadioUpdateString, f.ModemId, f.RadioAndMcuVersion)) 
                            != MessageBoxResult.Yes)
                return OperationResult.Error;

            var fwUploader = new FwUploader(model, this.Dispatcher);
            var res = await fwUploader.LoadFwFromFile(fn);
            return res;
        }

        /// <summary>
        /// Выбор прошивки
        /// </summary>
        /// <returns>Путь к файлу с прошивкой</returns>
        public string OpenFwFile()
        {
            // The dialog starts in the last firmware folder from Config and shows only .zip files.
            return UIUtilities.OpenFile(Config.Instance.LastPathLoadedFirmware,
                "ZIP File (*.zip)|*.zip", LocalResources.Properties.Resources.OpenFirmwareString);
        }

        private async Task<OperationResult> DaisyChainOff()
        {
            if (!(DataContext is IGnssViewModel model)) return OperationResult.Error;
            var modem = model.InnerModem;
            if (modem == null) return OperationResult.Error;

            // The modem is disconnected before InnerModem is cleared. Clearing it lets Execute's
            // finally block re-enable the toolbar and refresh.
            await modem.DisconnectAsync();
            model.InnerModem = null;
            return OperationResult.Success;
        }

        private async Task<OperationResult> DaisyChainOn(ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is IGnssViewModel model)) return OperationResult.Error;
            // The command parameter must be the SessionInfo to chain through, otherwise the
            // command fails.
            if (!(e.Parameter is SessionInfo session)) return OperationResult.Error;

            paramsControl.CancelRefresh();

            // The daisy-chain port and state are refreshed first. A false result aborts.
            var daisy = await model.Modems.RefreshDcPortAndStateAsync();
            if (!daisy) return OperationResult.Error;

            // On AT2 and R2 receivers, driver 'd' is accepted only when its port path contains
            // "dev/ser/c". Otherwise the user is told to set that port.
            if (model.RcModel.SpecificModel.Model == RcModel.AT2
                || model.RcModel.SpecificModel.Model == RcModel.R2)
            {
                if (model.Modems.DcDriver == 'd')
                {
                    if (!model.Modems.DcDriverState.ModemPort.Contains("dev/ser/c"))
                    {
                        UIUtilities.ShowErrorMessageBox(LocalResources.Properties.Resources.SetSerCString);
                        return OperationResult.Error;
                    }
                }
            }

                
            return await model.DaisyChainOnAsync(session) ? OperationResult.Success : OperationResult.Error;
        }

        private async Task Refresh()
        {
            if (!(DataContext is IGnssViewModel model)) return;
            await model.Modems.RefreshAllDriverPortAndStateAsync();
            // Parameter refresh restarts only if the params tab is selected, which balances the
            // CancelRefresh in Execute.
            if (paramsTab.IsSelected)
            {
                paramsControl.StartRefresh();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is IGnssViewModel model)) return;
#pragma warning disable CS4014
            // Load is started without awaiting, so the Loaded handler returns at once.
            Load(model);
#pragma warning restore CS4014
        }

        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private async Task Load(IGnssViewModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            // With no connection nothing is refreshed and no action is started.
            if (!model.Connected) return;
            // The refresh is wrapped in an UpdateModem action. FinishAction is reached only if the
            // refresh completes.
            model.StartAction(ReceiverAction.UpdateModem);
            await model.Modems.RefreshAllDriverPortAndStateAsync();
            model.FinishAction(OperationResult.Success);
        }

        private void DcDriverSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A driver change re-queries the daisy-chain port and state without awaiting, and only
            // while connected.
            if (!(DataContext is IGnssViewModel model) || !model.Connected) return;
#pragma warning disable CS4014
            model.Modems.RefreshDcPortAndStateAsync();
#pragma warning restore CS4014
        }
    }
}
