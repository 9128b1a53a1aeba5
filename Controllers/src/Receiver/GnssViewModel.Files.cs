using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Greis;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// The receiver's file system and log ports, file transfers over DTP, firmware, and RTPK.
    /// </summary>
    public partial class GnssViewModel
    {
        private const int DefaultDtpBlock = 512;
        private static readonly char[] LogPorts = { 'a', 'b', 'c', 'd', 'e' };

        private readonly HashSet<string> _cashCanceled = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private GnssFileTransfer _transfer;
        private string _currentTransferring = string.Empty;
        private long _currentTransferringTot;
        private string _lastDtpError = string.Empty;
        private bool _allCashCanceled;
        private IRtpkViewModel _rtpkViewModel;

        #region file system

        public async Task RefreshFileList()
        {
            await _receiver.GetFileList();
            RaisePropertyChanged(nameof(TelnerenFiles));
        }

        public async Task<bool> CheckFileExists(string fileName)
        {
            await _receiver.GetFileList();
            return TelnerenFiles.Any(f => string.Equals(f.Name, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Removes the file from /log; true when the receiver did.
        /// </summary>
        public async Task<bool> DeleteFile(string fileName)
        {
            var deleted = string.IsNullOrEmpty(await SendCommands(new IGreisCommand[] { new GreisCommand(GreisCommandType.remove, "remove_file", fileName) }));
            await RefreshFileList();
            return deleted;
        }

        /// <summary>
        /// True when every file was removed.
        /// </summary>
        public async Task<bool> DeleteFiles(string[] fileNames)
        {
            var result = true;
            foreach (var name in fileNames)
                result &= await DeleteFile(name);
            return result;
        }

        /// <summary>
        /// Removes every visible file no log port is writing.
        /// </summary>
        public async Task<bool> DeleteAllFiles()
        {
            await _receiver.GetFileList();
            return await DeleteFiles(TelnerenFiles.Where(f => !f.IsHidden && f.State == TelnerenFileState.Fixed).Select(f => f.Name).ToArray());
        }

        /// <summary>
        /// Size of the file in /log (bytes); 0 when it cannot be read.
        /// </summary>
        public async Task<int> GetFileSizeAsync(string file)
        {
            int size;
            int.TryParse(await _receiver.PrintSingleParam(Print("file_size", "/log/" + file)), NumberStyles.Integer, CultureInfo.InvariantCulture, out size);
            return size;
        }

        public Task<Dictionary<char, string>> GetRecordingAsync()
        {
            return _receiver.GetRecordingAsync();
        }

        #endregion

        #region log ports

        /// <summary>
        /// Log port fileL writes a new file with this name.
        /// </summary>
        public Task<string> CreateFile(string fileName, char fileL)
        {
            return SendCommands(new IGreisCommand[]
            {
                Set("log_name_" + fileL, "/par/log/" + fileL + "/name", fileName),
                Set("log_append_" + fileL, "/par/log/" + fileL + "/append", "off")
            });
        }

        /// <summary>
        /// Log port fileL appends to the existing file.
        /// </summary>
        public Task<string> SetCurFile(string fileName, char fileL)
        {
            return SendCommands(new IGreisCommand[]
            {
                Set("log_name_" + fileL, "/par/log/" + fileL + "/name", fileName),
                Set("log_append_" + fileL, "/par/log/" + fileL + "/append", "on")
            });
        }

        public Task<string> SetCurFileParams(char fileL, int mask, double interval, string msgs)
        {
            return SendCommands(new IGreisCommand[]
            {
                Set("log_mask_" + fileL, "/par/log/" + fileL + "/mask", mask.ToString(CultureInfo.InvariantCulture)),
                LogEm(fileL, msgs, interval)
            });
        }

        /// <summary>
        /// File name, mask and output of log port fileL (a value left empty when not read).
        /// </summary>
        public async Task<string[]> GetCurFileParams(char fileL)
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[]
            {
                Print("log_name", "/par/log/" + fileL + "/name"),
                Print("log_mask", "/par/log/" + fileL + "/mask"),
                new GreisCommand(GreisCommandType.on, "log_out", "/par/out/dev/log/" + fileL)
            });
            return new[] { Value(replies, "log_name") ?? string.Empty, Value(replies, "log_mask") ?? string.Empty, Value(replies, "log_out") ?? string.Empty };
        }

        /// <summary>
        /// Log port file records msgs every interval seconds.
        /// </summary>
        public Task<string> StartFile(char file, double interval, string msgs)
        {
            return SendCommands(new IGreisCommand[] { LogEm(file, msgs, interval) });
        }

        /// <summary>
        /// Log port file records the default message set ("/msg/def").
        /// </summary>
        public Task<string> StartFile(char file, double interval)
        {
            return StartFile(file, interval, "/msg/def");
        }

        public Task<string> StoptFile(char fileL)
        {
            return SendCommands(new IGreisCommand[] { GreisParamUtilities.StopFile(fileL) });
        }

        /// <summary>
        /// Log port port records the RTCM3 observations and station messages every second.
        /// </summary>
        public Task<string> OutRtcm3ToFile(char port)
        {
            return StartFile(port, 1, "/msg/rtcm3/{1004,1006,1012}");
        }

        /// <summary>
        /// Epochs the log port has written to its file ("/par/log/X/epochs"); 0 when not read.
        /// </summary>
        public async Task<int> GetCurEpochAsync(char currentPort)
        {
            int epochs;
            int.TryParse(await _receiver.PrintSingleParam(Print("log_epochs", "/par/log/" + currentPort + "/epochs")), NumberStyles.Integer, CultureInfo.InvariantCulture, out epochs);
            return epochs;
        }

        private static GreisCommand LogEm(char port, string msgs, double interval)
        {
            return new GreisCommand(GreisCommandType.em, "log_em_" + port, "/dev/log/" + port,
                msgs + ":" + interval.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region transfers

        public string CurrentTransferring
        {
            get { return _currentTransferring; }
            private set
            {
                _currentTransferring = value;
                RaisePropertyChanged(nameof(CurrentTransferring));
            }
        }

        public long CurrentTransferringTot
        {
            get { return _currentTransferringTot; }
            private set
            {
                _currentTransferringTot = value;
                RaisePropertyChanged(nameof(CurrentTransferringTot));
            }
        }

        /// <summary>
        /// Error of the last DTP transfer; empty after a good one or a cancel.
        /// </summary>
        public string LastDtpError => _lastDtpError;

        /// <summary>
        /// Sends the file to /log under fileName; progress goes to the observer, which is also
        /// told the end (completed, or the error).
        /// </summary>
        public async Task<OperationResult> StartUploadFile(string path, string fileName, IObserver<IFileLoadStatus> observer)
        {
            var result = await PutAsync(File.ReadAllBytes(path), "/log/" + fileName, fileName, observer);
            if (result == OperationResult.Success) observer?.OnCompleted();
            else if (result == OperationResult.Error) observer?.OnError(new Exception(LastDtpError));
            return result;
        }

        /// <summary>
        /// Reads /log/fileName into the folder path; empty when done, else the error.
        /// </summary>
        public async Task<string> StartDownloadFile(string path, string fileName, IObserver<IFileLoadStatus> observer)
        {
            var size = await GetFileSizeAsync(fileName);
            OperationResult result;
            using (var file = File.Create(Path.Combine(path, fileName)))
            {
                result = await GetAsync("/log/" + fileName, fileName, file, size, observer);
            }
            if (result == OperationResult.Success) return string.Empty;
            return result == OperationResult.Cancel ? Resources.CanceledString : LastDtpError;
        }

        /// <summary>
        /// Text of /log/file; null when it could not be read within the timeout.
        /// </summary>
        public async Task<string> GetFileContentAsync(string file, TimeSpan timeout)
        {
            using (var stream = new MemoryStream())
            using (new Timer(_ => CancelFileTransfer(), null, timeout, Timeout.InfiniteTimeSpan))
            {
                var result = await GetAsync("/log/" + file, file, stream, await GetFileSizeAsync(file), null);
                return result == OperationResult.Success ? Encoding.UTF8.GetString(stream.ToArray()) : null;
            }
        }

        public void CancelFileTransfer()
        {
            _transfer?.CancelFileTransfer();
        }

        /// <summary>
        /// Firmware: every file is sent to the receiver ("/upgrade/name") in order, then the
        /// receiver restarts with it. Progress goes to the observer; the first error stops it.
        /// </summary>
        public async Task<OperationResult> UpdateFw(string[] fwFiles, IObserver<IFileLoadStatus> observer)
        {
            FwUpdating = true;
            try
            {
                foreach (var fwFile in fwFiles)
                {
                    var name = Path.GetFileName(fwFile);
                    var result = await PutAsync(File.ReadAllBytes(fwFile), "/upgrade/" + name, name, observer);
                    if (result == OperationResult.Error) observer?.OnError(new Exception(LastDtpError));
                    if (result != OperationResult.Success) return result;
                }
                observer?.OnCompleted();
                return OperationResult.Success;
            }
            finally
            {
                FwUpdating = false;
            }
        }

        /// <summary>
        /// Downloads the firmware file with its progress in ActivityStatus; the user cancels with
        /// ActivityStatus.IsDownloadingCanceled.
        /// </summary>
        public Task<OperationResult> DownloadFw(string uri, string tempPath)
        {
            ActivityStatus.IsDownloadingCanceled = false;
            return WebFwUpdater.DownloadFirmware(uri, tempPath, ActivityStatus,
                (s, e) => ActivityStatus.UpdateProgress(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage));
        }

        private Task<OperationResult> PutAsync(byte[] data, string target, string name, IObserver<IFileLoadStatus> observer)
        {
            return TransferAsync(name, data.Length, observer, (session, block) =>
                new GnssFileTransfer(session, block, string.Format(CultureInfo.InvariantCulture, "put,{0},{{{1},{2}}}", target, data.Length, block), data));
        }

        private Task<OperationResult> GetAsync(string source, string name, Stream target, int size, IObserver<IFileLoadStatus> observer)
        {
            return TransferAsync(name, size, observer, (session, block) =>
                new GnssFileTransfer(session, block, string.Format(CultureInfo.InvariantCulture, "get,{0},{{0,,{1}}}", source, block), target, size));
        }

        /// <summary>
        /// Runs one transfer on a session locked for it (FileTransfer), then gives the session
        /// back.
        /// </summary>
        private async Task<OperationResult> TransferAsync(string name, long size, IObserver<IFileLoadStatus> observer,
            Func<IGnssSession, int, GnssFileTransfer> create)
        {
            var session = SessionToLock();
            if (session == null || await LockChannelAsync(session.Uuid, GnssSessionMode.File) == null)
            {
                _lastDtpError = Resources.ReceiverDisconnectedString;
                return OperationResult.Error;
            }
            FileTransfer = session;
            CurrentTransferring = name;
            CurrentTransferringTot = size;
            var block = Config.Instance.WriteBlockSize > 0 ? Config.Instance.WriteBlockSize : DefaultDtpBlock;
            var transfer = create(session, block);
            _transfer = transfer;
            try
            {
                bool done;
                using (observer == null ? null : transfer.Subscribe(observer))
                {
                    done = await transfer.RunAsync();
                }
                _lastDtpError = transfer.Canceled ? string.Empty : transfer.ErrorMessage ?? string.Empty;
                return transfer.Canceled ? OperationResult.Cancel : done ? OperationResult.Success : OperationResult.Error;
            }
            finally
            {
                _transfer = null;
                CurrentTransferring = string.Empty;
                CurrentTransferringTot = 0;
                await UnlockChannel(session);
            }
        }

        #endregion

        #region file caching

        /// <summary>
        /// Copies the complete files of the receiver into the local folder of the receiver
        /// (AppData\DRAVIRIX NET\Files\Id), skipping those already there and those canceled.
        /// </summary>
        public async Task StartDownload()
        {
            _allCashCanceled = false;
            await _receiver.GetFileList();
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.AppPath, "Files", Id);
            Directory.CreateDirectory(folder);
            var file = NextFileToCash(folder);
            while (file != null && !_allCashCanceled)
            {
                StartAction(ReceiverAction.DownLoadFile);
                ActivityStatus.ProgressInfo = file.Name;
                var error = await StartDownloadFile(folder, file.Name, null);
                if (!string.IsNullOrEmpty(error))
                {
                    File.Delete(Path.Combine(folder, file.Name));
                    _cashCanceled.Add(file.Name);
                    if (error != Resources.CanceledString) FinishError(error);
                }
                else
                {
                    FinishAction(OperationResult.Success);
                }
                file = NextFileToCash(folder);
            }
        }

        private TelnerenFile NextFileToCash(string folder)
        {
            return TelnerenFiles.FirstOrDefault(f => f.State == TelnerenFileState.Fixed && !f.IsHidden
                                                     && !_cashCanceled.Contains(f.Name)
                                                     && !File.Exists(Path.Combine(folder, f.Name)));
        }

        public void CancelFileCashing(string telnerenFile)
        {
            _cashCanceled.Add(telnerenFile);
            if (string.Equals(CurrentTransferring, telnerenFile, StringComparison.OrdinalIgnoreCase)) CancelFileTransfer();
        }

        public void CancelDownLoadingFiles(TelnerenFile[] telnerenFiles)
        {
            foreach (var file in telnerenFiles)
                CancelFileCashing(file.Name);
        }

        public void CancelAllFileCashing()
        {
            _allCashCanceled = true;
            CancelFileTransfer();
        }

        #endregion

        #region RTPK

        public IRtpkViewModel RtpkViewModel => _rtpkViewModel;

        public void CreateRtpkModel()
        {
            if (_rtpkViewModel != null) return;
            _rtpkViewModel = new RtpkViewModel();
            RaisePropertyChanged(nameof(RtpkViewModel));
        }

        public Task<RtpkStatus> GetRtpkStatusAsync()
        {
            return _receiver.GetRtpkStatusAsync();
        }

        /// <summary>
        /// RTPK processes the file ("/par/rtpk/file"); empty when accepted, else the error.
        /// </summary>
        public Task<string> SetRtpkFile(string file)
        {
            return _receiver.SendSingleParam(Set("rtpk_file", "/par/rtpk/file", file));
        }

        /// <summary>
        /// Number of the last RTPK job ("/par/rtpk/job"); 0 when not read.
        /// </summary>
        public async Task<int> GetRtpkJobAsync()
        {
            int job;
            int.TryParse(await _receiver.PrintSingleParam(Print("rtpk_job", "/par/rtpk/job")), NumberStyles.Integer, CultureInfo.InvariantCulture, out job);
            return job;
        }

        /// <summary>
        /// Starts RTPK job jobNumber; empty when accepted, else the error.
        /// </summary>
        public Task<string> SetRtpkJobAsync(int jobNumber)
        {
            return _receiver.SendSingleParam(Set("rtpk_job", "/par/rtpk/job", jobNumber.ToString(CultureInfo.InvariantCulture)));
        }

        #endregion
    }
}
