/*
 * Declares the contract for a GNSS receiver view model, plus two small command interfaces. Callers
 * drive the receiver through asynchronous methods that return reply strings, OperationResult
 * values or parsed IGreisReply objects. The contract pairs StartAction with FinishAction,
 * FinishCancel and FinishError. It also pairs LockChannelAsync with UnlockChannel and
 * LockRealTimeChannel with ReleaseRealTimeChannel. File and firmware transfers take an
 * IObserver<IFileLoadStatus> for progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using Controllers.GnssModem;
using Gnss;
using Gnss.Greis;
using Gnss.Messages;
using DorvoTor;
using DorvoTor.Enums;
using NetInterfaces;
using SpectraInterfaces;
using Controllers.Processors;
using Controllers.Modem;
using Controllers.Spoofing;
using Controllers.ViewModels;
using Gnss.Calib;
using DorvoTor.Messages;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// Through IGreisCommander it carries GetParams and SendCommands. As an
    /// IObserver&lt;IPairingStatus&gt; it takes the same pairing values that IPairProcessor
    /// publishes.
    /// </summary>
    public interface IGnssViewModel : IDeviceViewModel, IModemContainer, IGreisCommander, IObserver<IPairingStatus>, INotifyPropertyChanged
    {
        bool HasLocked { get; }
        List<OptInfo> Options { get; set; }
        ReceiverInfoParams InfoParams { get; }
        ObservableCollection<TelnerenFile> TelnerenFiles { get; }
        Task Init();
        Task AddSession(IGnssSession session);
        Task LoadOptions();
        Task GnssInfoUpdate();
        Task<string> GetTotalInfo();
        string GetTotalEpoch();
        Task<string> GetAllParameters();
        Task<bool> DisonnectChannel(UUID uuid);
        Task CheckMeteoSupported();
        SessionInfo[] Sessions { get; }
        ReceiverState State { get; }
        IActivityState ActivityStatus { get; }
        void StartAction(ReceiverAction activity);
        void StartAction(RcParameterAction activity);
        /// <summary>
        /// The finish methods differ only in what they carry: an OperationResult, nothing, or a
        /// message string.
        /// </summary>
        void FinishAction(OperationResult result);
        void FinishCancel();
        void FinishError(string message);
        void ClearAction();
        void StartError(string message);
        ObservableCollection<IDeviceViewModel> GnssModels { get; set; }
        /// <summary>
        /// The string array returned here has the shape that UploadOptions accepts, so a file's
        /// options can be passed straight on.
        /// </summary>
        string[] GetOptionsFromFile(string optFile);
        Task<OptionLoadingResult> UploadOptions(string[] options);
        Task<string> ResetReceiver();
        Task EpochStreamComplete();
        Task<string> ResetRtk();
        Task<string> ResetPpp();
        Task DuoBaselineUpdate();
        Task<string> InitParam();
        Task<string> ClearNVRam();
        Task<string> ClearApList();
        Task<string> InitFs();
        string Serial { get; }
        OAFServiceInterfaceClient OafServiceClient { get; }
        Task GetHdModeParams();
        /// <summary>
        /// Both take the OAF client as an argument, so a caller may pass OafServiceClient or
        /// another client. DownloadOptions also takes a TimeSpan and yields an option array.
        /// </summary>
        Task<bool> CheckOptions(OAFServiceInterfaceClient oafServiceClient);
        Task<option[]> DownloadOptions(OAFServiceInterfaceClient oafServiceClient, TimeSpan timeSpan);
        IGnssModem Modems { get; }
        Task Reset10HzOrient();
        Task Reset10HzTilt();
        string Model { get; }
        string Board { get; }
        string Asiq { get; }
        string Housing { get; }
        Task<string> GetActionReply(GreisCommand command);
        Task<string> DmPort(string port);
        bool HasModem { get; }
        bool HasModemDriver { get; }
        char DefaultModemDriver { get; }
        char DefaultPairDriver { get; }
        Task UpdateSpoofParams();
        char[] AvailModems { get; }
        bool IsMultiAnt { get; }
        bool IsSigmaPair { get; }
        Task<bool> CheckBltPaired();
        Task<bool> CheckWaitingPairing();
        Task CheckPairedModems();
        Task<bool> CheckPairedModem(IModemViewModel modem);
        /// <summary>
        /// DaisyChainOnAsync takes a whole SessionInfo, while DaisyChainOffAsync takes only a term
        /// string.
        /// </summary>
        Task<bool> DaisyChainOnAsync(SessionInfo session);
        Task<bool> DaisyChainOffAsync(string term);
        Task<string> DmAllPorts();
        /// <summary>
        /// DaisyChaned and ManualCaptured can be assigned from outside, but FileTransfer is
        /// read-only. All three have matching CurTerm and RealSerialBaudRate properties further
        /// down.
        /// </summary>
        IGnssSession DaisyChaned { get; set; }
        IGnssSession ManualCaptured { get; set; }
        IGnssSession FileTransfer { get; }
        Task<bool> EchoOnAsync(string modemPort, string term);
        Task<bool> DriverConfigureOffAsync(string modemPort, string modemDriver, string term);
        Task<bool> DriverConfigureOnAsync(string modemPort, string modemDriver, string term);
        /// <summary>
        /// The IGnssSession returned here is the type UnlockChannel takes back, so the same session
        /// is passed to release it.
        /// </summary>
        Task<IGnssSession> LockChannelAsync(UUID uuid, GnssSessionMode mode);
        Task UnlockChannel(IGnssSession session);
        string BoardVer { get; }
        int Hw { get; }
        string Revision { get; }
        string FWVersion { get; }
        /// <summary>
        /// UpdateFw takes an array of file paths and, like the single-file transfers below, an
        /// observer for IFileLoadStatus progress.
        /// </summary>
        Task<OperationResult> DownloadFw(string uri, string tempPath); 
        Task<OperationResult> UpdateFw(string[] fwFiles, IObserver<IFileLoadStatus> observer);
        Task<OperationResult> StartUploadFile(string path, string fileName, IObserver<IFileLoadStatus> observer);
        /// <summary>
        /// StartUploadFile returns an OperationResult but StartDownloadFile returns a string.
        /// CancelFileTransfer takes no argument, so it cannot name which transfer to stop.
        /// </summary>
        Task<string> StartDownloadFile(string path, string fileName, IObserver<IFileLoadStatus> observer);
        void CancelFileTransfer();
        Task RefreshFileList();

        Task StartDownload();
        Task<bool> CheckEpoch();
        Task<bool> CheckFileExists(string fileName);
        Task<bool> DeleteFiles(string[] fileNames);
        Task<bool> DeleteFile(string fileName);
        Task<bool> DeleteAllFiles();
        /// <summary>
        /// SetCurFile, CreateFile, SetCurFileParams, GetCurFileParams and StoptFile all take a char
        /// fileL to pick their target. GetCurFileParams returns its values as a string array.
        /// </summary>
        Task<string> SetCurFile(string fileName, char fileL);
        Task<string> CreateFile(string fileName, char fileL);

        Task<string> SetCurFileParams(char fileL, int mask, double interval, string msgs);
        Task<string[]> GetCurFileParams(char fileL);
        Task<string> StartFile(char file, double interval, string msgs);
        Task<string> StartFile(char file, double interval);
        /// <summary>
        /// Both arrays default to null, so StartEpoch() can be called bare. StartNonEpochStream and
        /// StopNonEpochStream split em and dm across two calls, and counter defaults to 0.
        /// </summary>
        Task StartEpoch(IGreisCommand[] em = null, IGreisCommand[] dm = null);

        Task<string> StoptFile(char fileL);
        Task<bool> SendFreeEvent(string siteName, string antType, string antHeqight, bool antSlant);
        void CancelFileCashing(string telnerenFile);

        GeodeticPosition GdPosition { get; }
        CartesianPositionMessage CtPosition { get; }
        Task GetPosition();
        EpochStreamer EpochStream { get; }
        void InvalidateOptions();
        RealTimeLogger RTLogger { get; set; }
        string Statistic { get; }
        /// <summary>
        /// ReleaseRealTimeChannel takes no argument, so the release does not name the
        /// RealTimeLogger returned here. RTLogger can also be set directly.
        /// </summary>
        Task<RealTimeLogger> LockRealTimeChannel(SessionInfo session, ScheduleJob job);
        void ReleaseRealTimeChannel();

        void StoreConnector(IConnectionChannel channel);

        /// <summary>
        /// SpecCollector has no setter, whereas RadioSpecCollector can be assigned. Each has its
        /// own Create method.
        /// </summary>
        SpectrumBase SpecCollector { get; }
        void CreateSpecProc();
        Task<SpectrumInitParams> GetSpectrumInitParams();

        SpectrumBase RadioSpecCollector { get; set; }
        void CreateRadioSpecProc();
        
        Task StartNonEpochStream(IGreisCommand[] em, int counter = 0);
        Task StopNonEpochStream(IGreisCommand[] dm);
        Task MultiAntOrientationStart();
        Task MultiAntOrientationStop();
        Task Em10HzOrient();
        Task Em10HzTilt();
        List<PortOut> Ports { get; }
        Task<string> RefreshPorts();
        PortsOutput PortsOut { get; }
        void StopConnecting();
        /// <summary>
        /// Deferred message sets are keyed by a port string. ClearDefferMsgSet works on one port,
        /// and ClearAllDefferMsgSets on every port.
        /// </summary>
        void StoreDefferMsgSet(string port, MsgSet msg);
        void ClearDefferMsgSet(string port);
        void ClearAllDefferMsgSets();
        Task<string> GetPredifSetsMessages();
        Task<string> GetPredifSetsMessages(PredifinedMessageSet set);
        SysSlotInfo[] SlotsStatistic { get; }
        NonEpochStreamer NonEpochStream { get; }
        int AntCount { get; }
        Task<string> GetFileListRaw();
        void CancelDownLoadingFiles(TelnerenFile[] telnerenFiles);
        void CancelAllFileCashing();
        /// <summary>
        /// Each calibration device has an Update method and a Has property below. Levels, a
        /// CalibAccelDevice, goes with the NeedAccelReoprt flag rather than one named after Levels.
        /// </summary>
        CalibCompassDevice Compass { get; }
        CalibAccelDevice Levels { get; }
        CalibGyroDevice Gyro { get; }
        CalibImuDevice Imu { get; }
        BaseLineState BlState { get; }
        Task CompassUpdate();
        Task LevelsUpdate();
        Task GyroUpdate();
        Task ImuUpdate();
        /// <summary>
        /// Synchronous; it maps a reply string, such as the one GetActionReply returns, to an
        /// OperationResult.
        /// </summary>
        OperationResult GetActionResult(string reply);
        IRcModel RcModel { get; }
		/// <summary>
		/// Outer key is a SatSystem and inner key an int, so a lookup reads SlotSignals[system][n].
		/// A missing key at either level makes the indexer throw KeyNotFoundException.
		/// </summary>
		Dictionary<SatSystem, Dictionary<int, SignalFreq>> SlotSignals { get; set; }
        string PartNumber { get; }
        bool NeedAccelReoprt { get; set; }
        bool NeedGyroReoprt { get; set; }
        bool NeedCompassReoprt { get; set; }
        bool NeedImuReoprt { get; set; }
        bool IsNewSpectrum { get; }
        bool HasAgc { get; }
        ISpectrumParams SpecParams { get; }
        double CalibMatrixCheck { get; }
        Task GetSpecParams();
        Task<GnssSpectraData.SpectrumCondition> GetSpectrumCondition();
        Task<IEnumerable<RcCommunInerface>> GetDeviceStatesAsync();
        Task<IGreisReply> GetSingleReply(GreisCommand command);
        bool IsLinux { get; }
        bool IsOem { get; }
        int RestoreDelay { get; set; }
        string CurrentTransferring { get; }
        long CurrentTransferringTot { get; }
        bool IsMultiRtk { get; }
        bool SpoofAvailable { get; }
        Task<int> GetCurEpochAsync(char currentPort);
        Task<string> OutRtcm3ToFile(char port);
        IRtpkViewModel RtpkViewModel { get; }
        void CreateRtpkModel();
        Task<Dictionary<char, string>> GetRecordingAsync();
        Task<int> GetFileSizeAsync(string file);
        Task<string> GetFileContentAsync(string file, TimeSpan timeout);
        /// <summary>
        /// GetRtpkJobAsync yields the job as an int, and SetRtpkJobAsync takes such an int and
        /// returns a reply string.
        /// </summary>
        Task<int> GetRtpkJobAsync();
        Task<string> SetRtpkJobAsync(int jobNumber);
        Task<RtpkStatus> GetRtpkStatusAsync();
        Task<string> SetRtpkFile(string file);
        Task GetBaseParams();
        SpoofParams SpoofParams { get; set; }
        SpoofProcessor SpoofProcessor { get; }
        /// <summary>
        /// These setters take a bool, except SetLnaGain which takes a string, and all return a
        /// reply string.
        /// </summary>
        Task<string> SetSpoofMode(bool mode);
        Task<string> SetSpoofPos(bool mode);
        Task<string> SetIndependentLock(bool mode);
        Task<string> SetHdmMode(bool mode);
        Task<string> SetLnaGain(string val);
        Task InitSpoofParams();
        Task StartSpoofDetect();
        Task StopSpoofDetect();
        Task<bool> CheckSpoof();
        Task CompassLevelsUpdate();
        Task<bool> CheckCalibStream(GreisCommand em, GreisCommand dm);
        Task<bool> CheckSpoofOption();
        Task UpdateInfoParamsAsync();
        string DaisyChanedCurTerm { get; }
        int DaisyChanedRealSerialBaudRate { get; }
        string ManualCapturedCurTerm { get; }
        int ManualCapturedRealSerialBaudRate { get; }
        string FileTransferCurTerm { get; }
        int FileTransferRealSerialBaudRate { get; }
        string RTLoggerCurTerm { get; }
        string RTLoggerChannelInfo { get; }
        bool HasCompass { get; }
        bool HasLevels { get; }
        bool CanLevelsCalibrate { get; }
        bool HasGyro { get; }
        bool HasImu { get; }
        bool CanCalib { get; }
        /// <summary>
        /// GenerateImuReport takes string key-value pairs, while GenerateRawReport takes raw bytes,
        /// a report name and a UTC time.
        /// </summary>
        void GenerateImuReport(Dictionary<string, string> dict);
        Task ReReply();
        bool RtpkSupported { get; }
        void GenerateRawReport(byte[] raw, string reportName, DateTime utcNow);
        bool MeteoSupported { get; }
        Task<double[]> GetArpParams();
        Task<string> GetPortOutput(string port);
        /// <summary>
        /// Read-only here, whereas IModemViewModel also lets callers set its FwUpdating.
        /// </summary>
        bool FwUpdating { get; }
	    bool BlockingProgress { get; set; }
        string BlockingText { get; set; }
	    bool HasBl { get; }
	    bool HasHeading { get; }
	    bool HasRotation { get; }
	    bool IsDuo { get; }
	    bool IsOrientAvail { get; }
	    bool IsReady { get; }
		Task<string> ResetImu();
		Task<string> ResetTilt();
		Task<string> ResetIns();
	    Task GetTiltStateAsync();
	    bool CanCalibImu { get; }
		/// <summary>
		/// LastDtpError is a string, and the three view models below are read-only sub-models.
		/// </summary>
		string LastDtpError { get; }
		RcStaticViewModel StaticInfoViewModel { get; }
		SatellitesViewModel SatViewModel { get; }

		TiltInfoViewModel TiltViewModel { get; }
    }

    /// <summary>
    /// SendCommandAsync takes raw text and yields one IGreisReply, while SendScriptPackAsync takes
    /// a command array and yields an array of replies.
    /// </summary>
    public interface IManualController
    {
        void DispachedOut(string s);
        Task<IGreisReply[]> SendScriptPackAsync(IGreisCommand[] packet);
        Task<IGreisReply> SendCommandAsync(string s);
    }

    /// <summary>
    /// GetParams returns an IGreisReply array for a command array, while SendCommands returns one
    /// string for the whole batch.
    /// </summary>
    public interface IGreisCommander
    {
        Task<IGreisReply[]> GetParams(IGreisCommand[] greisCommand);
        Task<string> SendCommands(IGreisCommand[] greisCommand);
    }
}
