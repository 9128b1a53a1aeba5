/*
 * Drives firmware updates and single-file uploads to a receiver from the UI. A chosen zip is
 * checked by name and version against the board and extracted to a fresh temp folder. Its sorted
 * file list is checked against the hardware and passed to the view model's UpdateFw. The same
 * instance is passed as the progress observer to UpdateFw and StartUploadFile, so OnNext, OnError
 * and OnCompleted push status into the view model through the dispatcher. Outcomes come back as
 * OperationResult: Fail for a dismissed dialog or a bad archive, and Cancel for a refused version.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AuxControls;
using Controllers.Receiver;
using LocalResources.Properties;
using Utilities;
using NetInterfaces;
using Gnss;

namespace ReceiverControls
{
    /// <summary>
    /// Acts as the IFileLoadStatus observer for transfers it starts, so its callbacks share the
    /// view model's ActivityStatus with the upload methods.
    /// </summary>
    public class FwUploader : IObserver<IFileLoadStatus>
    {
        private readonly IGnssViewModel _model;
        private readonly Dispatcher _dispatcher;

        public FwUploader(IGnssViewModel model, Dispatcher dispatcher)
        {
            _model = model;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Asks for a zip and remembers its full path. It applies the TRIUMPH2_10 version gate and
        /// the CheckFwVersion prompts, then delegates to the overload that takes a path.
        /// </summary>
        public async Task<OperationResult> LoadFwFromFile()
        {
            var fileName = UIUtilities.OpenFile(Config.Instance.LastPathLoadedFirmware,
                "ZIP File (*.zip)|*.zip", Resources.OpenFirmwareString);
            if (String.IsNullOrEmpty(fileName))
                return OperationResult.Fail;

            Config.Instance.LastPathLoadedFirmware = fileName;
            // treat error message box for triumph2
            if (_model.BoardVer == "TRIUMPH2_10")
            {
                // The file is refused if its name fails the 3,6,10 check, or if it passes 3,7,0
                // but fails 3,7,2. All three checks read only the file name.
                if (!FwUtilities.ChecFwVerHigh(Path.GetFileName(fileName), 3, 6, 10) ||
                    (FwUtilities.ChecFwVerHigh(Path.GetFileName(fileName), 3, 7, 0) &&
                     !FwUtilities.ChecFwVerHigh(Path.GetFileName(fileName), 3, 7, 2)))
                {
                    UIUtilities.ShowInfoMessageBox(Resources.FwCompatableString);
                    return OperationResult.Cancel;
                }
            }

            // Versions are compared on the bare file name, so the zip's name must carry its
            // version.
            var ok = CheckFwVersion(Path.GetFileNameWithoutExtension(fileName), _model.FWVersion);
            if (!ok)
                return OperationResult.Cancel;

            var ret = await LoadFwFromFile(fileName);
            return ret;
        }

        /// <summary>
        /// Does the full update from a known zip path. The parameterless overload reaches this only
        /// after its prompts.
        /// </summary>
        public async Task<OperationResult> LoadFwFromFile(string fileName)
        {
            Logger.TraceInfo("LoadFwFromFile " + fileName);
            // check name of the file if it is appropriate for the board
            string board = FwUtilities.GetBoard(_model.BoardVer);
            string fileWithoutExt = FwUtilities.GetFirmwareFileName(fileName);
            // A name that matches neither the regular nor the RTPK pattern only warns; answering
            // Yes continues with the same file.
            if (!FwUtilities.CheckFirmwareFileName(fileWithoutExt, board) &&
                !FwUtilities.CheckRtpkFirmwareFileName(fileWithoutExt, board))
                if (UIUtilities.ShowConfirmationMessageBox(Resources.InconsistentFirmwareName) ==
                    MessageBoxResult.No)
                    return OperationResult.Fail;

            // unzip files
            string zipFolder = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            // A random name gives each call its own extraction folder under the temp path.
            string tempPath = Path.Combine(Path.GetTempPath(), zipFolder);
            Logger.TraceInfo("LoadFwFromFile temp " + zipFolder + " " + tempPath);

            // The busy action is set only around the extraction, which runs on the thread pool.
            _model.StartAction(ReceiverAction.UnzipFirmwareFile);
            await Task.Run(() => ZipUtilities.ExtractZipFile(fileName, String.Empty, tempPath));
            _model.ClearAction();

            // The archive is expected to hold a folder named like the zip. Otherwise FwUtilities
            // looks for an unversioned folder inside the temp path.
            string pathToFW = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(fileName));
            Logger.TraceInfo("LoadFwFromFile unzip " + pathToFW);
            // tmp workaround
            if (Directory.Exists(tempPath))
                if (!Directory.Exists(pathToFW))
                    pathToFW = FwUtilities.GetUnVersionFwFolderPath(tempPath);

            // Covers both a failed extraction (no folder) and a fallback that found nothing (empty
            // path).
            if (string.IsNullOrEmpty(pathToFW) || !Directory.Exists(pathToFW))
            {
                UIUtilities.ShowErrorMessageBox(Resources.InvalidFwZipString);
                return OperationResult.Fail;
            }
            var filesList = FwUtilities.GetSortedFileList(pathToFW);

            if (filesList.Count == 0)
            {
                UIUtilities.ShowErrorMessageBox(Resources.InvalidFwZipString);
                return OperationResult.Fail;
            }
            // Runs only on a non-empty list and stops before any transfer when the files don't
            // suit the board's hardware.
            if (!FwUtilities.CheckFwFilesForHw(filesList, _model.Hw))
            {
                UIUtilities.ShowErrorMessageBox(Resources.InconsistentHwVersion);
                return OperationResult.Fail;
            }

            // RestoreDelay is 60000 if any file name contains "_mc", else 40000 if any contains
            // "_mdm_", else 2000. A list holding both kinds gets 60000 because "_mc" is tested
            // first.
            _model.StartAction(ReceiverAction.UpdateFw);
            // многоуровневый конфиг может происходить 60 sec + upgr config 10sec; при этом transition for MDM is 40sec
            _model.RestoreDelay = filesList.Any(f => f.Contains("_mc")) ? 60000 : (filesList.Any(f => f.Contains("_mdm_")) ? 40000 : 2000);
            var ret = await _model.UpdateFw(filesList.ToArray(), this);
            // These error texts are matched whatever ret is. They open the not-supported dialog on
            // the dispatcher and clear ActionError once the dialog closes.
            if ((_model.ActivityStatus.ActionError.Contains("2,,wrong 2nd parameter") || _model.ActivityStatus.ActionError.Contains("2,,wrong 3rd parameter")) ||
                _model.ActivityStatus.ActionError.Contains("Transfer error.") || _model.ActivityStatus.ActionError.Contains("%put%"))
                _dispatcher.Invoke(
                    () =>
                    {
                        new FwNotSupportedWindow {DataContext = _model}.ShowDialog();
                        _model.ActivityStatus.ActionError = String.Empty;
                    });
            else
            {
                if (ret == OperationResult.Success)
                {
                    Logger.TraceInfo("Update Fw finished");
                    _model.ActivityStatus.WaitingInfo = Resources.RebootingString;
                }
                else
                {
                    // Any result other than success shortens the delay to 500. Only Error shows a
                    // box, adding LastDtpError when it is present; Cancel and Fail stay silent.
                    _model.RestoreDelay = 500;
                    if (ret == OperationResult.Error)
                    {
                        var errMessage = Resources.FwUpdateFailsString;
                        if (!String.IsNullOrEmpty(_model.LastDtpError))
                            errMessage += "\r\n" + _model.LastDtpError;
                        UIUtilities.ShowErrorMessageBox(errMessage);
                        Logger.TraceInfo("Update firmware is failed");
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Uploads one user-chosen file under its own name. On Cancel it asks the view model to
        /// delete that name on the receiver.
        /// </summary>
        public async Task<OperationResult> UploadFile()
        {
            var fwFile = GetFileUploadPath();
            if (String.IsNullOrEmpty(fwFile))
                return OperationResult.Fail;

            _model.StartAction(ReceiverAction.UploadFile);
            var result = await _model.StartUploadFile(fwFile, Path.GetFileName(fwFile), this);
            if (result == OperationResult.Cancel)
                _model.DeleteFile(Path.GetFileName(fwFile));
            _model.StartAction(ReceiverAction.UploadFile);
            return result;
        }

        private string GetFileUploadPath()
        {
            // Unlike the firmware path, only the directory is remembered here.
            var fileName = UIUtilities.OpenFile(Config.Instance.LastPathUploadFile, Resources.UploadFileString);
            if (!String.IsNullOrEmpty(fileName))
                Config.Instance.LastPathUploadFile = Path.GetDirectoryName(fileName);
            return fileName;
        }


        /// <summary>
        /// Each report is applied on the dispatcher. Unless an upload is running, the activity is
        /// switched to ReloadFw. A zero FileLength returns before the division. Example: 512 loaded
        /// of 2048 gives 25.
        /// </summary>
        public void OnNext(IFileLoadStatus value)
        {
            _dispatcher.Invoke(() =>
            {
                if (_model == null)
                    return;
                if (_model.ActivityStatus.Activity != ReceiverAction.UploadFile)
                    _model.StartAction(ReceiverAction.ReloadFw);
                if (value.FileLength == 0)
                    return;
                ConvertUtils.BytesConv len = ConvertUtils.ConvertBytes(value.FileLoaded);
                var percent = (int)(((double)value.FileLoaded / value.FileLength) * 100);
                _model.ActivityStatus.Progress = percent;

                // When a transfer total is known, the text shows the current item with loaded and
                // total sizes in converted units. Otherwise it shows only the percent and the
                // item.
                if (_model.CurrentTransferringTot != 0 && len != null)
                {
                    ConvertUtils.BytesConv len2 = ConvertUtils.ConvertBytes(_model.CurrentTransferringTot);
                    _model.ActivityStatus.ProgressInfo = string.Format(CultureInfo.CurrentCulture, "{0} ({1:0.00} {2} / {3:0.00} {4})", _model.CurrentTransferring, len.Digit, len.Unit, len2.Digit, len2.Unit);
                }
                else
                    _model.ActivityStatus.ProgressInfo = string.Format(CultureInfo.CurrentCulture, "{0:0}% {1})", percent, _model.CurrentTransferring);
            });
        }
        /// <summary>
        /// Sets the UploadFile action first so that FinishError closes that action with the
        /// exception's message.
        /// </summary>
        public void OnError(Exception error)
        {
            _dispatcher.Invoke(
                () =>
                {
                    _model.StartAction(ReceiverAction.UploadFile);
                    _model.FinishError(error.Message);
                });
        }
        /// <summary>
        /// Completion is always reported as Success against the UploadFile action.
        /// </summary>
        public void OnCompleted()
        {
            _dispatcher.Invoke(() =>
            {
                _model.StartAction(ReceiverAction.UploadFile);
                _model.FinishAction(OperationResult.Success);
            });
        }
        
        /// <summary>
        /// Returns false only when the user answers No to a prompt. The first prompt appears when
        /// CheckFwUpToDate holds; the second appears when CheckFwUpToUpgrade fails. A No to the
        /// first skips the second through short-circuiting.
        /// </summary>
        public static bool CheckFwVersion(string fwWithoutZip, string currentFw)
        {
            return !(FwUtilities.CheckFwUpToDate(fwWithoutZip, currentFw) && UIUtilities.ShowConfirmationMessageBox(
                    String.Format(CultureInfo.CurrentUICulture, Resources.FwConfirmationString, fwWithoutZip)) == MessageBoxResult.No) && !(
                   !FwUtilities.CheckFwUpToUpgrade(fwWithoutZip, currentFw) && UIUtilities.ShowConfirmationMessageBox(
                        String.Format(CultureInfo.CurrentUICulture, Resources.FwLowConfirmationString, fwWithoutZip)) == MessageBoxResult.No);
        }
    }
}
