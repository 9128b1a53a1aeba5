/*
 * Turns menu commands from the receiver menubar into operations on the bound IGnssViewModel:
 * device reports, resets, option and firmware loading, file transfers and disconnecting. The
 * constructor binds every RoutedCommand found in the control's resources to Execute, which uses
 * the resource key to pick a handler. Execute also owns the shared lifecycle. It clears the
 * model's action, awaits the handler, then reports the returned OperationResult through
 * FinishCancel, FinishAction or FinishError. Handlers call model.StartAction before long work.
 * Report handlers ask for a save file, build a text report and write it as UTF-8. Firmware from
 * the web is first downloaded to the temp folder and then passed to the local file upload path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using AuxControls;
using C1.WPF.Extended;
using Controllers;
using Controllers.Receiver;
using Gnss;
using LocalResources;
using NetInterfaces;
using Utilities;
using Properties = LocalResources.Properties;

namespace ReceiverControls
{
    /// <summary>
    /// Contains all menubar implementation
    /// </summary>
    public partial class ReceiverMenubar 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReceiverMenubar()
        {
            InitializeComponent();
            foreach (var key in Resources.Keys)
            {
                if (!(Resources[key] is RoutedCommand cmd))
                    continue;
                var keyStr = key.ToString();
                // Each RoutedCommand is bound on this control instance. The handler
                // captures the resource key as a string, so the key doubles as the dispatch name
                // in Execute. CanExecute is always true, so buttons are never greyed out and every
                // check happens inside Execute.
                CommandBindings.Add(
                    new CommandBinding(cmd, async (s, e) => await Execute(keyStr), (s, e) => { e.CanExecute = true; }));
            }

            // The development-version menu element is shown only when the global config has
            // Development set; otherwise it is collapsed so it takes no layout space.
            devVersion.Visibility = Controllers.Config.Instance.Development ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Central dispatcher for all menubar commands. It returns silently when the DataContext is
        /// not an IGnssViewModel. For a disconnected receiver it reports either the locked or the
        /// disconnected message, except for the two cancel commands. Unknown keys also return
        /// without touching the model's action state.
        /// </summary>
        private async Task Execute(string key)
        {
            if (!(DataContext is IGnssViewModel model))
                return;

            // The two cancel commands must still run when the receiver is disconnected, so a
            // transfer or caching job that is already running can be stopped. Every other command
            // needs a live connection.
            if (!model.Connected && key != "cmdCancelFileTransfer" && key != "cmdCancelFileDownloads")
            {
                if (model.HasLocked)
                    model.FinishError(global::LocalResources.Properties.Resources.ReceiverLockedString);
                else
                    model.FinishError(global::LocalResources.Properties.Resources.ReceiverDisconnectedString);
                return;
            }

            // Clearing first means the status shown afterwards belongs to this command only. This
            // happens after the connection check, so a rejected command keeps the error set just
            // above.
            model.ClearAction();
            // Starts as Success so commands whose handler returns nothing still end in
            // FinishAction(Success). These are cmdFwCancel, cmdDisconnect, cmdIphoneWiFi and
            // cmdCancelWebDownloading.
            var result = OperationResult.Success;

            try
            {
                switch (key)
                {
                    case "cmdInfo":
                        result = await ProvideInfo(model);
                        break;
                    case "cmdOptions":
                        result = await ProvideOptions(model);
                        break;
                    case "cmdOptCheck":
                        // cmdOptCheck and cmdOptFromWeb run the same web option loading path.
                        result = await LoadOptionsFromWeb(model);
                        break;
                    case "cmdParams":
                        result = await ProvideParameters(model);
                        break;
                    case "cmdFileSystem":
                        result = await ProvideFileSystem(model);
                        break;
                    case "cmdReset":
                        result = await ResetReceiver(model);
                        break;
                    case "cmdInitParameters":
                        result = await InitParReceiver(model);
                        break;
                    case "cmdClearNVRam":
                        result = await ClearNVRam(model);
                        break;
                    case "cmdInitFileSystem":
                        result = await InitFileSystem(model);
                        break;
                    case "cmdResetRtk":
                        result = await ResetRtk(model);
                        break;
                    case "cmdResetPpp":
                        result = await ResetPpp(model);
                        break;
                    case "cmdOptFromFile":
                        result = await LoadOptionsFromFile(model);
                        break;
                    case "cmdOptFromWeb":
                        result = await LoadOptionsFromWeb(model);
                        break;
                    // firmware
                    case "cmdFwFromFile":
                        result = await LoadFwFromFile(model);
                        break;
                    case "cmdFwFromWebStable":
                        // Stable web firmware passes release and stable as true. The beta entry
                        // below passes both as false and goes through the same method.
                        result = await LoadFwFromWeb(model, true, true);
                        break;
                    case "cmdFwFromWebBeta":
                        result = await LoadFwFromWeb(model, false, false);
                        break;
                    case "cmdFwFromWebDev":
                        result = await LoadFwFromWebDev(model);
                        break;
                    case "cmdFwCancel":
                        // Needs no handler call; the command only passes through the finish logic
                        // below with a Success result.
                        break;
                    // file system
                    case "cmdUploadFile":
                        result = await UploadFile(model);
                        break;
                    case "cmdCancelFileTransfer":
                        result = CancelFileTransfer(model);
                        break;
                    case "cmdCancelFileDownloads":
                        result = CancelFileDownloads(model);
                        break;

                    case "cmdDisconnect":
                        await Disconnect(model);
                        break;
                    case "cmdIphoneWiFi":
                        WiFiAdHocIPhone(model);
                        break;
                    case "cmdCancelWebDownloading":
                        CancelWebDownloading(model);
                        break;
                    // others commands
                    case "cmdClearAp":
                        result = await ClearApList(model);
                        break;
                    case "cmdResetImu":
                        result = await ResetImu(model);
                        break;
                    case "cmdResetTilt":
                        result = await ResetTilt(model);
                        break;
                    case "cmdResetIns":
                        result = await ResetIns(model);
                        break;
                    default:
                        // An unrecognised key leaves the method here, so neither FinishAction nor
                        // FinishCancel is called for it.
                        return;
                }

                // Cancel is kept apart from the other results so the model can show a cancel state
                // instead of a finished action.
                if (result == OperationResult.Cancel)
                    model.FinishCancel();
                else
                    model.FinishAction(result);
            }
            catch (Exception ex)
            {
                // Any exception from a handler becomes an error status carrying the exception
                // message and is also traced. DravirixNetException messages thrown by the option
                // and firmware paths therefore reach the user this way.
                model.FinishError(ex.Message);
                Logger.TraceError(ex);
            }
        }

        private void WiFiAdHocIPhone(IGnssViewModel model)
        {
            // Hands the ad hoc WiFi action to the nearest FullViewControl found up the visual
            // tree.
            var parent = this.FindVisualParent<FullViewControl>();
            parent.ExecuteAdHoc();
        }

        /// <summary>
        /// Checks if device may be connected
        /// </summary>
        /// <returns>True if device could be connected</returns>
        public static bool CheckGnssDevice(IGnssViewModel model)
        {
            // The label used in the messages is the custom name when one is set, otherwise the
            // model and serial joined by a space, for example "M1 12345".
            var deviceName = string.IsNullOrEmpty(model.CustomName) ? model.Model + " " + model.Serial : model.CustomName;
            // The inner-modem check runs before the lock check, so a device with both shows only
            // the modem message. Each failure shows a warning box and returns false.
            if (model.InnerModem != null)
            {
                UIUtilities.ShowWarningMessageBox(
                    string.Format(CultureInfo.CurrentCulture, global::LocalResources.Properties.Resources.DisconnectInnerModemFirstString, deviceName), 
                    global::LocalResources.Properties.Resources.DeviceLockedString);
                return false;
            }
            if (model.HasLocked)
            {
                UIUtilities.ShowWarningMessageBox(string.Format(CultureInfo.CurrentCulture, global::LocalResources.Properties.Resources.DisconnectFirstString, deviceName), 
                    global::LocalResources.Properties.Resources.DeviceLockedString);
                return false;
            }
            return true;
        }

        public static bool DisconnectPrompt(string promptString, string deviceString, string header)
        {
            // Returns true only when the user answers Yes. The prompt format string gets the
            // device string as its single argument.
            return UIUtilities.ShowConfirmationMessageBox(string.Format(CultureInfo.CurrentCulture, promptString, deviceString),
                           global::LocalResources.Properties.Resources.RemovingDeviceString) == MessageBoxResult.Yes;
        }

        // disconnect
        private async Task Disconnect(IGnssViewModel model)
        {
            // Already disconnected receivers are skipped quietly. Execute normally rejects these
            // before reaching here.
            if (!model.Connected)
                return;

            if (!CheckGnssDevice(model))
                return;

            // A model that reports it cannot close gets a warning naming its custom name, or the
            // default receiver text when no custom name is set. No prompt is shown in that case.
            if (!model.CanClose)
            {
                UIUtilities.ShowWarningMessageBox(
                    string.Format(CultureInfo.CurrentCulture, global::LocalResources.Properties.Resources.CannotDisconnectString, string.IsNullOrEmpty(model.CustomName) 
                                                                                                               ? global::LocalResources.Properties.Resources.ReceiverDefaultString : model.CustomName),
                    global::LocalResources.Properties.Resources.DisconnectingString);
                return;
            }

            // Trim removes the trailing space left when CustomName is empty, so the prompt reads
            // just the receiver word.
            var deviceString = $"{(global::LocalResources.Properties.Resources.ReceiverString)} {model.CustomName}".Trim();
            if (DisconnectPrompt(global::LocalResources.Properties.Resources.DisconnectFromString, deviceString, global::LocalResources.Properties.Resources.DisconnectingString))
                await model.DisconnectAsync();
        }

        private OperationResult CancelFileTransfer(IGnssViewModel model)
        {
            model.CancelFileTransfer();
            // Returns Cancel so Execute calls FinishCancel and the status shows the transfer as
            // cancelled.
            return OperationResult.Cancel;
        }

        private OperationResult CancelFileDownloads(IGnssViewModel model)
        {
            // Asks the model to stop all file caching jobs and, like the transfer cancel, reports
            // the command as cancelled.
            model.CancelAllFileCashing();
            return OperationResult.Cancel;
        }

        private OperationResult CancelWebDownloading(IGnssViewModel model)
        {
            // Only sets a flag on the activity status. The download loop itself has to notice it.
            model.ActivityStatus.IsDownloadingCanceled = true;
            return OperationResult.Success;
        }

        private async Task<OperationResult> UploadFile(IGnssViewModel model)
        {
            // A new FwUploader is made per call with this control's Dispatcher, so uploader
            // dialogs can be raised on the UI thread.
            var up = new FwUploader(model, Dispatcher);
            return await up.UploadFile();
        }

        /// <summary>
        /// Development firmware path: resolve the URL, download it to a temp file, then upload that
        /// file like a local firmware file. An empty URL or an empty download result gives Fail,
        /// while a cancel recorded on the activity status gives Cancel.
        /// </summary>
        private async Task<OperationResult> LoadFwFromWebDev(IGnssViewModel model)
        {
            model.StartAction(ReceiverAction.DownloadingFw);
            var uri = GetDevFwUriFromWeb(model);
            if (string.IsNullOrEmpty(uri))
            {
                model.ActivityStatus.ActionError = global::LocalResources.Properties.Resources.FwVersionUnavailable;
                return OperationResult.Fail;
            }
            var versionString = await DownoadFwFromWeb(uri, model,global::LocalResources.Properties.Resources.DevVersionString);
            if (model.ActivityStatus.Result == OperationResult.Cancel)
                return OperationResult.Cancel;
            if (string.IsNullOrEmpty(versionString))
                return OperationResult.Fail;
            // The download step is closed as a success before the upload starts, so the upload
            // begins its own action.
            model.FinishAction(OperationResult.Success);
            return await LoadFwFromFile(model, versionString);
        }

        /// <summary>
        /// Web firmware path for stable and latest builds. Unlike the development path, an empty
        /// download result here is returned as Cancel, not Fail. This includes a version refused by
        /// CheckFwVersion.
        /// </summary>
        private async Task<OperationResult> LoadFwFromWeb(IGnssViewModel model, bool release, bool stable)
        {
            model.StartAction(ReceiverAction.DownloadingFw);
            var uri = GetFwUriFromWeb(model, release, stable);
            if (string.IsNullOrEmpty(uri))
            {
                model.ActivityStatus.ActionError = global::LocalResources.Properties.Resources.FwVersionUnavailable;
                return OperationResult.Fail;
            }
            // The progress label says either stable or latest, following the stable flag alone.
            var status = stable ? global::LocalResources.Properties.Resources.StableVersionString : global::LocalResources.Properties.Resources.LatestVersionString;
            var versionString = await DownoadFwFromWeb(uri, model, status);
            if (model.ActivityStatus.Result == OperationResult.Cancel || string.IsNullOrEmpty(versionString))
                return OperationResult.Cancel;
            model.FinishAction(OperationResult.Success);
            return await LoadFwFromFile(model, versionString);
        }

        private string GetDevFwUriFromWeb(IGnssViewModel model)
        {
            // Builds the development firmware URL from the receiver's identity fields. An empty
            // result means no build is available.
            return FwUploadUtils.GetFirmwareDevelopUrl(model.Model, model.Serial, model.Id, model.Board, model.Revision);
        }

        private string GetFwUriFromWeb(IGnssViewModel model, bool release, bool stable)
        {
            return FwUploadUtils.GetFirmwareUrl(model.Model, model.Serial, model.Id, model.Board, model.Revision, release, stable);
        }

        /// <summary>
        /// Downloads the firmware zip named at the end of the uri into the temp folder and returns
        /// the local path. It returns an empty string when the version check refuses the file or
        /// the download does not succeed.
        /// </summary>
        private async Task<string> DownoadFwFromWeb(string uri, IGnssViewModel model, string info)
        {
            try
            {
                // The file name is everything after the last slash. For a uri ending in "/x.zip",
                // file is "x.zip" and fw is "x". With no slash LastIndexOf gives -1, so the whole
                // uri is used.
                var file = uri.Substring(uri.LastIndexOf("/") + 1);
                var fw = file.Replace(".zip", string.Empty);
                // The version taken from the file name is compared with the receiver's current
                // firmware version. When the check refuses it, nothing is downloaded.
                if (!FwUploader.CheckFwVersion(fw, model.FWVersion))
                    return string.Empty;
                model.StartAction(ReceiverAction.DownloadingFw);
                model.ActivityStatus.ProgressInfo = info + " " + fw;
                // GetTempPath ends with a directory separator, so plain concatenation gives a
                // valid path inside the temp folder.
                string tempPath = Path.GetTempPath() + file;
                var result = await model.DownloadFw(uri, tempPath);
                if (result == OperationResult.Success)
                    return tempPath;
                // A cancelled download is finished as cancelled here. Callers also check
                // ActivityStatus.Result for Cancel after this returns.
                if (result == OperationResult.Cancel)
                    model.FinishCancel();
                return string.Empty;
            }
            catch(UriFormatException ex)
            {
                Logger.TraceError(ex);
                // A malformed URI is reported to the user as firmware unavailable. Execute's catch
                // shows this message.
                throw new DravirixNetException(global::LocalResources.Properties.Resources.FwVersionUnavailable);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
                throw;
            }
        }

        /// <summary>
        /// Load file from file string
        /// </summary>
        private async Task<OperationResult> LoadFwFromFile(IGnssViewModel model)
        {
            // Without a file name the uploader handles choosing the firmware file itself.
            var up = new FwUploader(model, Dispatcher);
            return await up.LoadFwFromFile();
        }

        /// <summary>
        /// Load file from file string
        /// </summary>
        private async Task<OperationResult> LoadFwFromFile(IGnssViewModel model, string fileName)
        {
            // Used after a web download, with fileName pointing at the temp copy.
            var up = new FwUploader(model, Dispatcher);
            return await up.LoadFwFromFile(fileName);
        }

        /// <summary>
        /// Asks the options service whether options exist for this receiver and throws with a
        /// no-options message when none do. After the user confirms, it downloads them with a
        /// two-minute limit and uploads the raw data of each entry. Declining returns Cancel.
        /// </summary>
        private async Task<OperationResult> LoadOptionsFromWeb(IGnssViewModel model)
        {
            model.StartAction(ReceiverAction.DownloadingOptions);
            var web = model.OafServiceClient;
            var opts = await model.CheckOptions(web);
            if (!opts)
                throw new DravirixNetException(global::LocalResources.Properties.Resources.NoOptionsAvailableString);
            var res = MessageBoxResult.None;
            // The confirmation box is raised through the Dispatcher so it runs on the UI thread;
            // res is written inside the delegate and read once Invoke returns.
            Dispatcher.Invoke(() => res = UIUtilities.ShowConfirmationMessageBox(global::LocalResources.Properties.Resources.UpdateOptionsFromServerString, 
                global::LocalResources.Properties.Resources.OptionUploadingString));
            if (res == MessageBoxResult.Yes)
            {
                var opt = await model.DownloadOptions(web, TimeSpan.FromMinutes(2));
                var opts2 = opt.Select(o => o.data).ToArray();
                return await UploadOptions(model, opts2);
            }
            return OperationResult.Cancel;
        }

        private async Task<OperationResult> LoadOptionsFromFile(IGnssViewModel model)
        {
            // The open dialog starts in the last folder used for options and suggests "<receiver
            // id>.jpo" as the file name.
            var path = UIUtilities.OpenFile(Config.Instance.LastPathLoadedOptions, global::LocalResources.Properties.Resources.FilterOptionsFileString,
                                            global::LocalResources.Properties.Resources.OpenOptionsFileString, Path.ChangeExtension(model.Id, "jpo"));
            // Closing the dialog without a file counts as Fail, not Cancel.
            if (string.IsNullOrEmpty(path))
                return OperationResult.Fail;

            // A file whose base name differs from the receiver id, compared case-insensitively in
            // the current culture, needs explicit confirmation. Answering No cancels. A matching
            // name skips the question.
            if (!string.Equals(Path.GetFileNameWithoutExtension(path), model.Id, StringComparison.CurrentCultureIgnoreCase) &&
                UIUtilities.ShowConfirmationMessageBox(global::LocalResources.Properties.Resources.OptionsLoadConfirmation) == MessageBoxResult.No)
                return OperationResult.Cancel;

            // The folder is remembered only once the file has been accepted, so a declined file
            // does not change the next dialog's start folder.
            Config.Instance.LastPathLoadedOptions = Path.GetDirectoryName(path);
            model.StartAction(ReceiverAction.OptionLoading);
            var opts = model.GetOptionsFromFile(path);
            return await UploadOptions(model, opts);
        }

        /// <summary>
        /// Both option sources end here. StartAction is called again so the status shows option
        /// loading even after a download step.
        /// </summary>
        private async Task<OperationResult> UploadOptions(IGnssViewModel model, string[] opts)
        {
            model.StartAction(ReceiverAction.OptionLoading);
            var res = await model.UploadOptions(opts);
            return await FinishOptionLoadedResult(model, res);
        }

        /// <summary>
        /// Turns the upload result into a status and a summary. The action is marked Fail when more
        /// than 20% of the options errored. For example, 3 errors out of 10 gives 0.3 and Fail,
        /// while 2 out of 10 gives exactly 0.2 and Success. Nothing loaded returns Fail at once,
        /// with no message.
        /// </summary>
        private async Task<OperationResult> FinishOptionLoadedResult(IGnssViewModel model, OptionLoadingResult result)
        {
            if (result.Loaded == 0)
                return OperationResult.Fail;

            if ((double)result.Errors.Length / result.Count > 0.2)
                model.FinishAction(OperationResult.Fail);
            else
                model.FinishAction(OperationResult.Success);

            // The summary starts with the loaded count. Any failed options are then listed
            // comma-separated, followed by the firmware version note.
            var message = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", result.Loaded, global::LocalResources.Properties.Resources.OptinsLoadedString);
            message += Environment.NewLine;
            if (result.Errors.Length > 0)
            {
                message += string.Format(CultureInfo.CurrentCulture, "{0}: {1} - ",
                                         global::LocalResources.Properties.Resources.NotLoadedString, string.Join(", ", result.Errors.ToArray()));
                message += global::LocalResources.Properties.Resources.FirmwareVersionString;
                message += Environment.NewLine;
            }

            // After showing the summary, the user may clear NVRAM. The options are invalidated
            // either way so they are read again, and the method returns Success even when the
            // action was marked Fail above.
            if (ConfirmOptClearNVRam(message))
            {
                model.StartAction(ReceiverAction.ClearNVRam);
                await model.ClearNVRam();
            }
            model.InvalidateOptions();
            return OperationResult.Success;
        }

        private bool ConfirmOptClearNVRam(string question)
        {
            // The clear-NVRAM question is appended to the caller's summary, so one box shows both
            // the results and the question.
            question += global::LocalResources.Properties.Resources.ActionOptionsClearNvString;
            var caption = global::LocalResources.Properties.Resources.ActionOptionsComplete;
            var res = MessageBoxResult.None;
            Dispatcher.Invoke(() => res = UIUtilities.ShowConfirmationMessageBox(question, caption));
            return res == MessageBoxResult.Yes;
        }

        private bool GetConfirmation(string confirmString)
        {
            // Sets the current thread's UI culture from the configured locale before building the
            // dialog. This affects culture-based lookups made on this thread from here on.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.Instance.CurrentLocale);
            return UIUtilities.ShowConfirmationMessageBox(confirmString, global::LocalResources.Properties.Resources.ActionQuestionString) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Receiver commands reply with an empty string on success. Any other reply text is shown
        /// as the error and the result becomes Fail.
        /// </summary>
        private OperationResult GetActionResult(IGnssViewModel model, string reply)
        {
            if (string.IsNullOrEmpty(reply))
                return OperationResult.Success;
            model.FinishError(reply);
            return OperationResult.Fail;
        }

        // init param
        private async Task<OperationResult> InitParReceiver(IGnssViewModel model)
        {
            // Each receiver command below follows the same steps: confirm with the user, where No
            // gives Cancel; start the matching action; send the command; and turn the reply into a
            // result with GetActionResult.
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ActionInitParString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.InitParameters);
            var reply = await model.InitParam();
            return GetActionResult(model, reply);
        }
        // ClearNVRam
        private async Task<OperationResult> ClearNVRam(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ActionClearNvString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ClearNVRam);
            var reply = await model.ClearNVRam();
            return GetActionResult(model, reply);
        }
        // ClearApList
        private async Task<OperationResult> ClearApList(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ActionClearApListString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ClearApList);
            var reply = await model.ClearApList();
            return GetActionResult(model, reply);
        }

        // ResetImu
        private async Task<OperationResult> ResetImu(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetImuString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ResetImu);
            var reply = await model.ResetImu();
            return GetActionResult(model, reply);
        }

        // ResetTilt
        private async Task<OperationResult> ResetTilt(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetTiltString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ResetTilt);
            var reply = await model.ResetTilt();
            return GetActionResult(model, reply);
        }

        // ResetIns
        private async Task<OperationResult> ResetIns(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetInsString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ResetIns);
            var reply = await model.ResetIns();
            return GetActionResult(model, reply);
        }

        // InitFileSystem
        private async Task<OperationResult> InitFileSystem(IGnssViewModel model)
        {
            // The confirmation text includes the current file count from InfoParams, so the user
            // sees how many files are affected.
            var initConfirmation = string.Format(CultureInfo.CurrentUICulture, global::LocalResources.Properties.Resources.FileSystemInitConfirmation, model.InfoParams.FileCount);
            if (!GetConfirmation(initConfirmation))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.InitFileSystem);
            var reply = await model.InitFs();
            var res = GetActionResult(model, reply);
            // The action is cleared after the reply has been turned into a result. An error
            // recorded by GetActionResult comes before this call.
            model.ClearAction();
            return res;
        }

        // reset RTK
        private async Task<OperationResult> ResetRtk(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetRtkConfirmString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ResetRtk);
            var reply = await model.ResetRtk();
            return GetActionResult(model, reply);
        }

        // reset Ppp
        private async Task<OperationResult> ResetPpp(IGnssViewModel model)
        {
            // Reuses the RTK confirmation text with every "RTK" replaced by "PPP".
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetRtkConfirmString.Replace("RTK", "PPP")))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.ResetRtk);
            var reply = await model.ResetPpp();
            return GetActionResult(model, reply);
        }

        // reset receiver
        private async Task<OperationResult> ResetReceiver(IGnssViewModel model)
        {
            if (!GetConfirmation(global::LocalResources.Properties.Resources.ResetString))
                return OperationResult.Cancel;
            model.StartAction(ReceiverAction.Reset);
            var reply = await model.ResetReceiver();
            return GetActionResult(model, reply);
        }

        private void ErrorDialogShow()
        {
            // Runs through the Dispatcher because report handlers can reach their catch blocks
            // after awaits.
            Dispatcher.Invoke(() =>
            {
                UIUtilities.ShowReportErrorMessageBox(global::LocalResources.Properties.Resources.ReportErrorQuesttion);
            });
        }

        private void SuccsesDialogShow(string message)
        {
            Dispatcher.Invoke(() => UIUtilities.ShowInfoMessageBox(message));
        }

        /// <summary>
        /// Options report: header, receiver summary, then the options table, written to a
        /// user-chosen file. Cancelling the save dialog returns Cancel. Any exception shows the
        /// report-error dialog and returns Fail, and the finally block always closes an opened
        /// file.
        /// </summary>
        private async Task<OperationResult> ProvideOptions(IGnssViewModel model)
        {
            FileStream file = null;
            model.StartAction(ReceiverAction.OptionsReport);
            try
            {
                file = GetReportFile(global::LocalResources.Properties.Resources.OptionsString, model.Id);
                if (file == null)
                    return OperationResult.Cancel;

                var report = string.Empty;
                report += ReportHeader();
                report += await model.GetTotalInfo();
                report += await ReportOptions(model);
                return MakeReport(report, file);
            }
            catch (Exception)
            {
                ErrorDialogShow();
                return OperationResult.Fail;
            }
            finally
            {
                file?.Close();
            }
        }

        /// <summary>
        /// Reloads options from the model first so the table is current. The rows use the same
        /// fixed-width layout as the heading: name padded to 40 columns, then columns of 4, 5, 10
        /// and 10, each line ending in CRLF. Public and static, so it can be used without a menubar
        /// instance.
        /// </summary>
        public static async Task<string> ReportOptions(IGnssViewModel model)
        {
            await model.LoadOptions();
            var options = "";
            options += "\r\n -- Options information \r\n";
            options += string.Format("{0,-40} {1,-4} {2,-5} {3,-10} {4,-10}\r\n", "Option", "Curr", "Purch", "Leased",
                                           "Date");
            return model.Options.Aggregate(options, (current, info) =>
                current + string.Format("{0,-40} {1,-4} {2,-5} {3,-10} {4,-10}\r\n", info.Option, info.CurrentRaw, info.PurchasedRaw, info.LeasedRaw, info.Date));
        }

        /// <summary>
        /// Information report: header, receiver summary and the latest epoch data, with the same
        /// cancel, error and close handling as the other reports.
        /// </summary>
        private async Task<OperationResult> ProvideInfo(IGnssViewModel model)
        {
            FileStream file = null;
            model.StartAction(ReceiverAction.InformationReport);
            try
            {
                file = GetReportFile(global::LocalResources.Properties.Resources.ReceiverInfoString, model.Id);

                if (file == null)
                    return OperationResult.Cancel;
                var report = string.Empty;
                report += ReportHeader();
                report += await model.GetTotalInfo();
                report += model.GetTotalEpoch();

                return MakeReport(report, file);
            }
            catch (Exception)
            {
                ErrorDialogShow();
                return OperationResult.Fail;
            }
            finally
            {
                file?.Close();
            }
        }

        /// <summary>
        /// Parameters report. Fetching all parameters can take a while, so the model's blocking
        /// progress overlay is shown during it. The flag and its text are reset in finally, so an
        /// exception cannot leave the overlay on.
        /// </summary>
        private async Task<OperationResult> ProvideParameters(IGnssViewModel model)
        {
            FileStream file = null;
            model.StartAction(ReceiverAction.ParameterReport);
            try
            {
                file = GetReportFile(global::LocalResources.Properties.Resources.ParametersString, model.Id);
                if (file == null)
                    return OperationResult.Cancel;

                var report = string.Empty;
                report += ReportHeader();
                report += await model.GetTotalInfo();
                report = report + "\r\n --" + global::LocalResources.Properties.Resources.ParametersInfoString + " \r\n";
                model.BlockingProgress = true;
                model.BlockingText = global::LocalResources.Properties.Resources.ReportGeneratingSrting;
                report += await model.GetAllParameters();
                model.BlockingProgress = false;
                return MakeReport(report, file);
            }
            catch (Exception)
            {
                model.BlockingProgress = false;
                ErrorDialogShow();
                return OperationResult.Fail;
            }
            finally
            {
                model.BlockingProgress = false;
                model.BlockingText = string.Empty;
                file?.Close();
            }
        }

        /// <summary>
        /// File system report: header, receiver summary, a section title, then the raw file list
        /// from the receiver.
        /// </summary>
        private async Task<OperationResult> ProvideFileSystem(IGnssViewModel model)
        {
            FileStream file = null;
            model.StartAction(ReceiverAction.GetFileList);
            try
            {
                file = GetReportFile(global::LocalResources.Properties.Resources.FileSystemString, model.Id);
                if (file == null)
                    return OperationResult.Cancel;

                var report = string.Empty;
                report += ReportHeader();
                report += await model.GetTotalInfo();
                report = report + "\r\n --" + global::LocalResources.Properties.Resources.FileSystemString + " \r\n";
                report += await model.GetFileListRaw();

                return MakeReport(report, file);
            }
            catch (Exception)
            {
                ErrorDialogShow();
                return OperationResult.Fail;
            }
            finally
            {
                file?.Close();
            }
        }

        private string ReportHeader()
        {
            var name = Assembly.GetEntryAssembly().GetName();
            var vers = name.Name + " -- " + global::LocalResources.Properties.Resources.VersionString + name.Version.Major.ToString() + "." +
                       name.Version.Minor.ToString() + "." + name.Version.Build.ToString() + "." + name.Version.Revision.ToString() +
                       "(" + Utils.GetTimestamp().ToString("yyyy-MM") + ")";
            return " -- " + global::LocalResources.Properties.Resources.ReceiverReportString + " -- " + vers + " --\r\n";
        }

        /// <summary>
        /// Shows a save dialog and returns the opened stream, or null if the user does not confirm.
        /// The default name is "&lt;reportName&gt;_&lt;report text&gt;_&lt;first four id
        /// chars&gt;". An id shorter than four characters leaves the last part empty, and an empty
        /// id leaves the whole name empty.
        /// </summary>
        private FileStream GetReportFile(string reportName, string receiverId)
        {
            var defName = string.Empty;
            if (!string.IsNullOrEmpty(receiverId))
            {
                var idPart = string.Empty;
                if (receiverId.Length >= 4)
                    idPart = receiverId.Substring(0, 4);
                defName = reportName + "_" + global::LocalResources.Properties.Resources.ReportString + "_" + idPart;
            }

            var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog
            {
                Filter = global::LocalResources.Properties.Resources.TextFileString,
                Title = global::LocalResources.Properties.Resources.SavingFileReportString,
                InitialDirectory = Config.Instance.LastPathReportFile,
                FileName = defName
            };

            var res = System.Windows.Forms.DialogResult.Abort;
            // The WinForms dialog is shown through the Dispatcher so it runs on the UI thread even
            // when called after an await. Abort is only a placeholder until the dialog answers.
            Dispatcher.Invoke(() => res = saveFileDialog1.ShowDialog());
            if (res != System.Windows.Forms.DialogResult.OK)
                return null;

            // OpenFile creates or truncates the chosen file. The caller owns the stream and closes
            // it in its finally block.
            return saveFileDialog1.OpenFile() as FileStream;
        }

        private OperationResult MakeReport(string report, FileStream reportFile)
        {
            // The report's folder is saved to config so the next save dialog opens there.
            Config.Instance.LastPathReportFile = Path.GetDirectoryName(reportFile.Name);
            // Writes the report as UTF-8 bytes with no byte-order mark, since GetBytes emits none.
            // The stream is not closed here.
            var dat = Encoding.UTF8.GetBytes(report);
            reportFile.Write(dat, 0, dat.Length);
            return OperationResult.Success;
        }

        /// <summary>
        /// The view shows only TelnerenFile items in the Fixed state; any other item is rejected.
        /// </summary>
        private void TelnerenFilesViewSource_Filter(object sender, FilterEventArgs e)
        {
            var fl = e.Item as TelnerenFile;
            if (fl == null)
            {
                e.Accepted = false;
                return;
            }
            e.Accepted = fl.State == TelnerenFileState.Fixed;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

    }
}
