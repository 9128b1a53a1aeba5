/*
 * Declares what a modem view model offers to the rest of the controllers, plus two small enums.
 * The view model is an observer of firmware-upload status and of pairing status, so sources such
 * as IPairProcessor push IFwUploadStatus and IPairingStatus values into it. INotifyPropertyChanged
 * lets bound views follow its settable state.
 */
using System;
using NetInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Controllers.Processors;
using Communication.Radio;
using Controllers.Receiver;

namespace Controllers.Modem
{
	public interface IModemViewModel : IDeviceViewModel, IObserver<IFwUploadStatus>, IObserver<IPairingStatus>, INotifyPropertyChanged
	{
        /// <summary>
        /// inner defaults to false, so a bare Init() call passes false.
        /// </summary>
        Task Init(bool inner = false);
        ModemState State { get; set; }
        IModem Modem { get; }
        IFwUploadStatus FwUploadStatus { get; set; }
        OperationResult Result { get; set; }
        string Info { get; set; }
        bool FwUpdating { get; set; }
        string FwPath { get; set; }
        string OwnAddress { get; }
        string DestAddr { get; }
        bool BltModeOn { get; }
        IModemSession Session { get; }
        ObservableCollection<IDeviceViewModel> Devices { get; }
        IDeviceViewModel Paired { get; set; }
        string PairedBlt { get; set; }
        Task<OperationResult> SwitchModemType();
        string DriverPort { get; set; }
        Task<OperationResult> DownloadFirmware(FwUpdateInfo fwInfo, string tempPath);
        Task McuUpload(string path);
        Task McuAwUpload(string path);
        Task FwUpload(string path);
        void SetModemInfo();
        DataInterface DataInterface { get; }
        Task<OperationResult> SetModemRoute();
        Task CheckRoute();
        Task JLinkPrepareToCommands();
        string Sn { get; }
        Task<OperationResult> ResetJLinkToDefault();
        /// <summary>
        /// LastState and ExpectedDataInteface have the same types as the two arguments of
        /// FinishLastOperation, so values kept here can be handed back to it.
        /// </summary>
        ModemState LastState { get; set; }
        DataInterface ExpectedDataInteface { get; set; }
        void FinishLastOperation(ModemState lastState, DataInterface dataInteface);
        bool IsWaitingReconnect { get; }
        bool IsResetToDefault { get; }
        bool Inited { get; }
	    Task CheckPaired();
        Task<bool> CheckPairedGnss(IGnssViewModel gnssModel);
    }

    /// <summary>
    /// Inactive is the first member, so default(ProcessState) reads as Inactive.
    /// </summary>
    public enum ProcessState
    {
        Inactive,
        Ready,
        WaitingAnswer,
        GetAnswer,
        Error,
        BltReady,
        StatusOff,
        StatusScan,
        StatusDetect,
        GetParams,
        GetId
    }

    public enum PairingSymbol
    {
        /// <summary>
        /// Ok is fixed at 0, so C# numbering makes Next 1 and Error 2.
        /// </summary>
        Ok = 0,
        Next,
        Error
    }
}
