using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Actions of a receiver that its activity state shows. Labels come from Resources where a key
    /// exists; the others are plain text. None is the idle state.
    /// </summary>
    public enum ReceiverAction
    {
        [LocalizedEnum("")]
        None,
        [LocalizedEnum("Baseline calibration start")]
        BlCalibInit,
        [LocalizedEnum("Calibration cancel")]
        CalibCancel,
        [LocalizedEnum("Compass calibration start")]
        CalibCompassInit,
        [LocalizedEnum("Gyro calibration step")]
        CalibGyroEdge,
        [LocalizedEnum("Gyro calibration start")]
        CalibGyroInit,
        [LocalizedEnum("Gyro calibration command")]
        CalibGyroSendCommand,
        [LocalizedEnum("Gyro calibration command error")]
        CalibGyroSendCommandError,
        [LocalizedEnum("IMU calibration start")]
        CalibImuInit,
        [LocalizedEnum("Calibration saving")]
        CalibSave,
        [LocalizedEnum("Calibration")]
        CalibStart,
        [LocalizedEnum("Clearing access point list")]
        ClearApList,
        [LocalizedEnum("Clearing NVRAM")]
        ClearNVRam,
        [LocalizedEnum("File downloading")]
        DownLoadFile,
        [LocalizedEnum("FirmwareDownloading", NameResourceType = typeof(Resources))]
        DownloadingFw,
        [LocalizedEnum("Options downloading")]
        DownloadingOptions,
        [LocalizedEnum("Firmware updating")]
        FirmwareUpdating,
        [LocalizedEnum("Reading file list")]
        GetFileList,
        [LocalizedEnum("Reading options")]
        GetOption,
        [LocalizedEnum("Information report")]
        InformationReport,
        [LocalizedEnum("Collection start")]
        InitCollect,
        [LocalizedEnum("File system initialization")]
        InitFileSystem,
        [LocalizedEnum("Parameters initialization")]
        InitParameters,
        [LocalizedEnum("Options loading")]
        OptionLoading,
        [LocalizedEnum("Options report")]
        OptionsReport,
        [LocalizedEnum("Parameters report")]
        ParameterReport,
        [LocalizedEnum("Firmware reloading")]
        ReloadFw,
        [LocalizedEnum("Reset")]
        Reset,
        [LocalizedEnum("Resetting")]
        Reseting,
        [LocalizedEnum("IMU reset")]
        ResetImu,
        [LocalizedEnum("INS reset")]
        ResetIns,
        [LocalizedEnum("RTK reset")]
        ResetRtk,
        [LocalizedEnum("Tilt reset")]
        ResetTilt,
        [LocalizedEnum("Restoring")]
        Restore,
        [LocalizedEnum("RTPK start")]
        RtpkStart,
        [LocalizedEnum("RTPK stop")]
        RtpkStop,
        [LocalizedEnum("Saving", NameResourceType = typeof(Resources))]
        Saving,
        [LocalizedEnum("Spectrum collection")]
        SpecOsn,
        [LocalizedEnum("Spectrum statistics")]
        SpecStatistics,
        [LocalizedEnum("Spectrum collection")]
        SpectrumCollect,
        [LocalizedEnum("Spectrum parameters")]
        SpectrumParams,
        [LocalizedEnum("Spectrum stop")]
        SpectrumStop,
        [LocalizedEnum("Compass driver start")]
        StartCompassDriver,
        [LocalizedEnum("Spoofing detection start")]
        StartSpoofDetect,
        [LocalizedEnum("Collection stop")]
        StopCollect,
        [LocalizedEnum("Compass driver stop")]
        StopCompassDriver,
        [LocalizedEnum("Firmware unpacking")]
        UnzipFirmwareFile,
        [LocalizedEnum("Firmware update")]
        UpdateFw,
        [LocalizedEnum("Modem update")]
        UpdateModem,
        [LocalizedEnum("File uploading")]
        UploadFile,
        [LocalizedEnum("Waiting for next collection")]
        WaitNextCollect
    }
}
