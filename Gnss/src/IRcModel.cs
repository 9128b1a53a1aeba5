using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gnss.Calib;
using Gnss.Greis;
using Gnss.RcModels;
using Gnss.RcParamModels;
using GnssSpectraData;
using DorvoTor;
using DorvoTor.Enums;
using NetInterfaces;
using SpectraInterfaces;

namespace Gnss
    {
    /// <summary>
    /// Represents Greis-receiver (Radiant (TR1, TR4), Delta, JungleLink, Omega).
    /// Contains all Greis sessions.
    /// </summary>
    public interface IRcModel : IObservable<SessionInfo[]>, IDisposable
        {
        /// <summary>
        /// Unique receiver ID (Telneren)
        /// that may be set from TelnerenSet (for example worker_id).
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Model
        /// </summary>
        string Model { get; }
        /// <summary>
        /// Add new data session to thr receiver
        /// </summary>
        /// <param name="session">Session to add</param>
        System.Threading.Tasks.Task AddSession(IGnssSession session);

        /// <summary>
        /// Remove the session from the collection and returns it.
        /// If Type == MESSAGE or MESSAGES, then closes it first. 
        /// If GreisSendCommandStream, then Flush command before.
        /// </summary>
        /// <param name="uuid">SessionToRemove unique ID</param>
        System.Threading.Tasks.Task<IGnssSession> RemoveSession(Utilities.UUID uuid);

        /// <summary>
        /// Disconnect all receiver on client side : close port and stream 
        /// runtime values are set to default status .
        /// Receiver settings do not change.
        /// Nmea is Off.
        /// </summary>
        void DisconnectAll();

        /// <summary>
        /// Disconnect all receiver on client side : close port and stream 
        /// runtime values are set to default status .
        /// Receiver settings do not change.
        /// Nmea is Off.
        /// </summary>
        System.Threading.Tasks.Task DisconnectAllAsync();
        /// <summary>
        /// Get static information about the receiver.
        /// </summary>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task GetStaticInfoAsync();

        /// <summary>
        /// Gets basic receiver information.
        /// </summary>
        /// <returns>Receiver info params</returns>
        System.Threading.Tasks.Task<ReceiverInfoParams> GetInfoParamsAsync();

        /// <summary>
        /// Gets the current device states.
        /// </summary>
        /// <returns>Devices states</returns>
        System.Threading.Tasks.Task<IEnumerable<RcCommunInerface>> GetDeviceStatesAsync();


        /// <summary>
        /// Gets the signal slots.
        /// </summary>
        System.Threading.Tasks.Task<Dictionary<SatSystem, Dictionary<int, SignalFreq>>> GetSignalSlots();

        /// <summary>
        /// Static information settings.
        /// </summary>
        RcSettings StaticInfo { get; set; }


        /// <summary>
        /// Closes the session asynchronous.
        /// </summary>
        /// <param name="uuid">The sess uuid.</param>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task CloseSessionAsync(Utilities.UUID uuid);

        /// <summary>
        /// Sends a sequence of commands to RC and waits while the last command will complete.
        /// Use only for initialization command sequence.
        /// Commands that causes MESSAGE_STREAM_TOO_LONG error can not be sent like this.
        /// </summary>
        /// <param name="commands">The strings.</param>
        /// <returns>Echo replies sequence</returns>
        System.Threading.Tasks.Task<IGreisReply[]> SendParamPackAsync(IGreisCommand[] commands);


        /// <summary>
        /// Checks the Bluetooth pairing.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if paired; otherwise, <c>false</c>.
        /// </returns>
        bool CheckBlt();


        /// <summary>
        /// Gets the default modem driver.
        /// </summary>
        char DefaultModemDriver { get; }
        /// <summary>
        /// Gets the default RTK driver.
        /// </summary>
        char DefaultPairDriver { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has modem.
        /// </summary>
        bool HasModem { get; }
        /// <summary>
        /// Print single param db bt, 
        /// sends set bt pair to RC and saves config, 
        /// blt reset, returns address
        /// </summary>
        System.Threading.Tasks.Task<string> BltPairedAsync(string bltAddress);

        /// <summary>
        /// Gets the specific model.
        /// </summary>
        ISpecificModel SpecificModel { get; }


        /// <summary>
        /// Locks the needed channel and create a new Session for it.
        /// </summary>
        System.Threading.Tasks.Task<IGnssSession> LockChannelAsync(Utilities.UUID sessionUuid, GnssSessionMode mode);

        /// <summary>
        /// Gets the channel to lock for new session.
        /// </summary>
        IGnssSession GetChannelToLock();

        /// <summary>
        /// Gets the outfiles.
        /// </summary>
        /// <value>
        /// The outfiles.
        /// </value>
        ObservableCollection<TelnerenFile> TelnerenFiles { get; }
        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        string Error { get; }
        /// <summary>
        /// Gets the file list from the receiver.
        /// </summary>
        System.Threading.Tasks.Task<bool> GetFileList();

        /// <summary>
        /// Create new session from existing file to download the raw data
        /// </summary>
        TelnerenFile GetFileToDownLoad();

        /// <summary>
        /// Updates the file recording state from the receiver.
        /// </summary>
        System.Threading.Tasks.Task<bool> UpdateRecording();




        /// <summary>
        /// Gets the stream in LLA.
        /// </summary>
        PositionStreamer PositionStream { get; }
        /// <summary>
        /// Gets the stream in Greis language.
        /// </summary>
        EpochStreamer EpochStream { get; set; }
        /// <summary>
        /// Gets the non epoch stream in Greis language.
        /// </summary>
        NonEpochStreamer NonEpochStream { get; set; }

        /// <summary>
        /// Orders the messages of the given streamer.
        /// </summary>
        /// <param name="streamer">The epoch stream.</param>
        /// <returns>
        /// Task
        /// </returns>
        System.Threading.Tasks.Task<bool> OrderMessages(IMessageStreamer streamer);


        /// <summary>
        /// Orders the position messages.
        /// </summary>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task<bool> OrderPosMessages();



        /// <summary>
        /// Orders the raw epoch messages.
        /// </summary>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task<bool> OrderEpochMessages();


        /// <summary>
        /// Orders the non epoch messages.
        /// </summary> 
        System.Threading.Tasks.Task<bool> OrderNonEpochMessages();


        /// <summary>
        /// Gets a value indicating whether this instance is multi ant.
        /// </summary>
        bool IsMultiAnt { get; }

        /// <summary>
        /// Gets the sensitivity params (got) of the color decorating calc.
        /// </summary>
        System.Threading.Tasks.Task<RefGot> GetGotParamsAsync();

        /// <summary>
        /// Checks the attachment state between antenna cables M1 and M2 for GIS Mo
        /// </summary>
        /// <returns>True if it attached</returns>
        System.Threading.Tasks.Task<bool> CheckAttState();

        /// <summary>
        /// Gets the spectrum condition (M1+M2 (for test purpose)
        /// </summary>
        System.Threading.Tasks.Task<SpectrumCondition> GetSpectrumCondition();

        /// <summary>
        /// Gets the spectrum init parameters.
        /// </summary>
        System.Threading.Tasks.Task<SpectrumInitParams> GetSpecInitParamsAsync();

        /// <summary>
        /// Sets the duo.
        /// </summary>
        void SetDuo();
        /// <summary>
        /// Sets the qua.
        /// </summary>
        void SetQua();

        /// <summary>
        /// Sets the new spec.
        /// </summary>
        void SetNewSpec();

        /// <summary>
        /// Size switch of the receiver; callers use it to choose between small and normal block
        /// handling.
        /// </summary>
        bool IsSmallBlock();

        /// <summary>
        /// Commands stored per session uuid, to be sent before that session closes; a second call
        /// for the same uuid gives that session a new set.
        /// </summary>
        void SetBeforeCloseCommands(Utilities.UUID uuid, IGreisCommand[] buildEm);
        /// <summary>
        /// Drops the stored commands for this session uuid, so nothing extra is sent when it
        /// closes.
        /// </summary>
        void ClearBeforeCloseCommands(Utilities.UUID uuid);
        /// <summary>
        /// Modem driver letters, the same char form as DefaultModemDriver and DefaultPairDriver.
        /// </summary>
        char[] AvailModems { get; }
        /// <summary>
        /// Number of antennas; IsMultiAnt, IsDuo and IsQuatro describe the same hardware as flags.
        /// </summary>
        int AntCount { get; }

        /// <summary>
        /// Gets a value indicating the presence of a compass.
        /// </summary>
        bool HasCompass { get; }
        /// <summary>
        /// Gets a value indicating the presence of a levels.
        /// </summary>
        bool HasLevels { get; }
        /// <summary>
        /// Gets a value indicating the presence of a can calibrate.
        /// </summary>
        bool CanLevelsCalibrate { get; }
        /// <summary>
        /// Gets a value indicating presence of a Gyro.
        /// </summary>
        bool HasGyro { get; }
        /// <summary>
        /// Gets a value indicating presence of a Imu.
        /// </summary>
        bool HasImu { get; }

        /// <summary>
        /// Gets a value indicating whether this instance can calib imu.
        /// </summary>
        bool CanCalibImu { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has bl.
        /// </summary>
        bool HasBl { get; }

        /// <summary>
        /// Part number of the board, taken from the specific model.
        /// </summary>
        string PartNumber { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is new gir spectrum.
        /// </summary>
        bool IsNewSpectrum { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has AGC.
        /// </summary>
        bool HasAgc { get; }
        /// <summary>
        /// Gets the value.
        /// </summary>
        float CalibMatrixCheck { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is linux receiver
        /// </summary>
        bool IsLinux { get; }


        /// <summary>
        /// Gets a value indicating whether this instance is duo.
        /// </summary>
        bool IsDuo { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is quatro.
        /// </summary>
        bool IsQuatro { get; }


        /// <summary>
        /// OEM board flag; RcModel has its own Oem member for the same kind of device.
        /// </summary>
        bool IsOem { get; }

        /// <summary>
        /// Gets a value indicating whether all start params are inited 
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Bluetooth pairing for sigma model
        /// </summary>
        /// <param name="ownAddress">Bt address</param>
        /// <returns>True if success</returns>
        System.Threading.Tasks.Task<string> BltSigmaPairedAsync(string ownAddress);


        /// <summary>
        /// Checks whether the receiver has compass
        /// </summary>
        /// <returns>True if = "on"; </returns>
        System.Threading.Tasks.Task<bool> CheckHasCompass();
        /// <summary>
        /// Checks whether the receiver has levels
        /// </summary>
        /// <returns>True if = "on"; </returns>
        System.Threading.Tasks.Task<bool> CheckHasLevels();

        /// <summary>
        /// Checks whether the receiver has gyro
        /// </summary>
        /// <returns>True if = "on"; </returns>
        System.Threading.Tasks.Task<bool> CheckHasGyro();


        /// <summary>
        /// Gets the state of the magnetometer calibration and correction process
        /// </summary>
        System.Threading.Tasks.Task<CalibCompassDevice> GetCompassState();

        /// <summary>
        /// Gets the state of the accelerometer calibration and correction process
        /// </summary>
        System.Threading.Tasks.Task<CalibAccelDevice> GetLevelsState();



        /// <summary>
        /// Gets the state of the Gyro calibration
        /// </summary>
        System.Threading.Tasks.Task<CalibGyroDevice> GetGyroState();



        /// <summary>
        /// Gets the state of the Imu calibration
        /// </summary>
        System.Threading.Tasks.Task<CalibImuDevice> GetImuState();



        /// <summary>
        /// Gets the current tilt level
        /// </summary>
        /// <returns>(enabled, error, tilt, status)</returns>
        System.Threading.Tasks.Task<(bool enabled, string error, double tilt, string status)> GetTiltState();


        /// <summary>
        /// Gets the SpectrumParams for a new protocol
        /// </summary>
        System.Threading.Tasks.Task<ISpectrumParams> GetSpecParams();


        /// <summary>
        /// Sets the spectrogram log time for a new protocol
        /// </summary>
        System.Threading.Tasks.Task<string> SetSpectrLogPoint(string v);

        /// <summary>
        /// Sets the spectrum antenna on|off at or b and returns string error
        /// Only for model with 2 antennas of spectrum
        /// </summary>
        System.Threading.Tasks.Task<string> SetSpectrAnt(char ant = 'a', bool on = true);

        /// <summary>
        /// Gets  spec ants for a new protocol
        /// </summary>
        System.Threading.Tasks.Task<string> GetSpectrAnts();
        /// <summary>
        /// Checks the multi RTK (M2)
        /// </summary>
        System.Threading.Tasks.Task<bool> CheckMultiRtk();

        /// <summary>
        /// Gets the AGC parameters.
        /// </summary>
        /// <returns>AgcState - struct of agc params.</returns>
        System.Threading.Tasks.Task<AgcState> GetAgcParamsAsync();

        /// <summary>
        /// Gets the AGC parameters.
        /// </summary>
        /// <returns>AgcState - struct of agc params.</returns>
        System.Threading.Tasks.Task<AgcState[]> GetAgcMultiParamsAsync();

        /// <summary>
        /// Gets the recording parameters.
        /// </summary>
        /// <returns>Recording parameters.</returns>
        System.Threading.Tasks.Task<Dictionary<char, string>> GetRecordingAsync();

        /// <summary>
        /// Gets the recording ref arp parameters.
        /// </summary>
        /// <returns>array of referens starting points .</returns>
        System.Threading.Tasks.Task<double[]> GetRefArpParamsAsync();

        /// <summary>
        /// Gets the RTPK status.
        /// </summary>
        System.Threading.Tasks.Task<RtpkStatus> GetRtpkStatusAsync();


        /// <summary>
        /// Disables the messages.
        /// </summary>
        /// <param name="epochStream">The epoch stream.</param>
        System.Threading.Tasks.Task DisableMessages(IMessageStreamer epochStream);



        /// <summary>
        /// Sends the single parameter.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>answer</returns>
        System.Threading.Tasks.Task<string> SendSingleParam(GreisCommand command);

        /// <summary>
        /// Sends the print single parameter.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>answer</returns>
        System.Threading.Tasks.Task<string> PrintSingleParam(GreisCommand command);


        /// <summary>
        /// Asks the receiver itself, unlike HasImu, which is the static model flag; the two may
        /// disagree.
        /// </summary>
        System.Threading.Tasks.Task<bool> CheckHasImu();

        /// <summary>
        /// Gets the msint.
        /// </summary>
        /// <returns>answer</returns>
        System.Threading.Tasks.Task<int> GetMsint();

        /// <summary>
        /// Gets the IMU device msint.
        /// </summary>
        /// <returns>answer</returns>
        System.Threading.Tasks.Task<int> GetImuDevMsint();

        /// <summary>
        /// Gets the port output.
        /// </summary>
        /// <param name="port">The port Uart1-Uart2-Aux1-Bt1-Bt2-Zigbee</param>
        /// <returns>port output state</returns>
        System.Threading.Tasks.Task<string> GetPortOutputAsync(string port);

        /// <summary>
        /// Checks whether the receiver has HD mode right now
        /// </summary>
        /// <returns>True if HD mode; </returns>
        System.Threading.Tasks.Task<bool> CheckHdMode();

        /// <summary>
        /// Checks the state of charge.
        /// </summary>
        /// <returns>soc voltage in V or 0 if no data; </returns>
        System.Threading.Tasks.Task<float> CheckSoc();

        /// <summary>
        /// Gets the duo baseline state.
        /// </summary>
        System.Threading.Tasks.Task<BaseLineState> GetDuoBaselineState();
        /// <summary>
        /// Set up the prop of the IRcModel from the model
        /// </summary>
        void SetBoardProps();
        }
    }
