using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gnss.Greis;
using static Gnss.GreisParamUtilities;
using NetInterfaces;

namespace Gnss.RcModels
{
    /// <summary>
    /// Capabilities and GREIS packs shared by the receiver models; a model class overrides only
    /// what differs. By default a model has a modem with its driver and no sensors.
    /// </summary>
    abstract class SpecificModelBase : ISpecificModel
    {
        /// <summary>
        /// Log file ports read by ParamInfoDataPacket.
        /// </summary>
        private static readonly char[] LogPorts = { 'a', 'b', 'c', 'd', 'e' };

        protected SpecificModelBase(RcModelProperties properties)
        {
            Properties = properties;
            Devices = Enum.GetValues(typeof(CommunInerfaceType))
                          .Cast<CommunInerfaceType>()
                          .Distinct()
                          .Select(t => new RcCommunInerface { Symbol = t })
                          .ToList();
        }

        /// <summary>
        /// The model this class stands for; read through Model.
        /// </summary>
        protected abstract RcModel RcModel { get; }

        public RcModel Model => RcModel;

        public RcModelProperties Properties { get; }

        /// <summary>
        /// One interface per CommunInerfaceType, in its default state until
        /// UpdateCommunInterfaces reads the receiver's replies; the same objects are handed out by
        /// CommunInerfaces.
        /// </summary>
        protected List<RcCommunInerface> Devices { get; }

        public IEnumerable<RcCommunInerface> CommunInerfaces => Devices;

        /// <summary>
        /// All these models speak the GREIS dialect of one vendor.
        /// </summary>
        public string Vendor => NetInterfaces.Vendor.JAVADGNSS.ToString();

        public string Board { get; set; }

        /// <summary>
        /// Ready once the board has been read, the last start parameter the model depends on.
        /// </summary>
        public bool IsReady => Board != null;

        public string Asiq { get; set; }

        /// <summary>
        /// True for a board name that maps to a Linux model class; empty and unknown names are
        /// not Linux.
        /// </summary>
        public static bool IsLinuxBoard(string board)
        {
            return !string.IsNullOrWhiteSpace(board) && SpecificModelCreator.Create(board).IsLinux;
        }

        #region Flags

        public virtual bool HasModem => true;

        /// <summary>
        /// A model with a modem has its driver unless it says otherwise.
        /// </summary>
        public virtual bool HasModemDriver => HasModem;

        public virtual bool NotHasFs => false;

        public bool IsMultiAnt { get; set; }

        public virtual bool IsDuo { get; set; }

        public bool IsQuatro { get; set; }

        public virtual bool IsSigmaPair => false;

        public virtual bool HasCompass => false;

        public virtual bool HasLevels => false;

        /// <summary>
        /// Levels can be calibrated wherever they exist, unless a model says otherwise.
        /// </summary>
        public virtual bool CanLevelsCalibrate => HasLevels;

        public virtual bool HasGyro => false;

        public virtual bool HasImu => false;

        /// <summary>
        /// An IMU can be calibrated wherever it exists, unless a model says otherwise.
        /// </summary>
        public virtual bool CanCalibImu => HasImu;

        public virtual bool HasBl => false;

        public virtual bool IsNewSpectrum { get; set; }

        public virtual bool HasAgc => false;

        /// <summary>
        /// float.Epsilon is the "unset" value that CalibAccelDevice.MatrixCheck starts with.
        /// </summary>
        public virtual float CalibMatrixCheck => float.Epsilon;

        public virtual bool IsLinux { get; set; }

        /// <summary>
        /// Driver letters of the internal radios; the one modem slot 'c' by default.
        /// </summary>
        public virtual char[] InternalRadios => new[] { 'c' };

        /// <summary>
        /// Driver letter of the internal GSM modem.
        /// </summary>
        public virtual char InternalGsm => 'c';

        public virtual bool HasImuDriver => false;

        public virtual bool HasMagDriver => false;

        public virtual string PartNumber => string.Empty;

        public bool IsGsmModem(char driver)
        {
            return driver == InternalGsm;
        }

        public bool IsInternalRadio(char driver)
        {
            return InternalRadios != null && InternalRadios.Contains(driver);
        }

        #endregion

        #region Packs

        /// <summary>
        /// Identity of the receiver (comments id, model, vendor, serial, main, board).
        /// </summary>
        public virtual GreisCommand[] StaticInfoPacket => GreisParamUtilities.MainInfoPacket;

        /// <summary>
        /// The file list (comment "log_files", list of /log) and the messages each log file port
        /// records (comments "rec_a" ... "rec_e", the port's output list; empty when it records
        /// nothing).
        /// </summary>
        public virtual GreisCommand[] ParamInfoDataPacket
        {
            get
            {
                var result = new List<GreisCommand> { new GreisCommand(GreisCommandType.list, "log_files", "/log") };
                result.AddRange(LogPorts.Select(p => new GreisCommand(GreisCommandType.on, $"rec_{p}", $"/par/out/dev/log/{p}")));
                return result.ToArray();
            }
        }

        /// <summary>
        /// Input mode of port a of every interface (comments "blt_a", "ser_a", ...): an error
        /// reply means the receiver has no such interface.
        /// </summary>
        public virtual GreisCommand[] DevicesSendPack =>
            Devices.Select(d => DeviceName(d.Symbol))
                   .Select(n => Print($"{n}_a", $"/par/dev/{n}/a/imode"))
                   .ToArray();

        /// <summary>
        /// Each interface takes the state of the first reply whose comment starts with its name:
        /// on when the receiver answered it, unavailable when it refused; unanswered replies
        /// change nothing.
        /// </summary>
        public void UpdateCommunInterfaces(IGreisReply[] elements)
        {
            if (elements == null) return;
            foreach (var device in Devices)
            {
                var name = DeviceName(device.Symbol);
                var reply = elements.FirstOrDefault(r => r?.Comment != null && r.Comment.StartsWith(name, StringComparison.Ordinal));
                if (reply == null || (!reply.Ok && !reply.IsError)) continue;
                device.State = reply.Ok ? ComInterfaceState.on : ComInterfaceState.unavailable;
            }
        }

        /// <summary>
        /// Calibration results of the magnetometer (comment "mag_params").
        /// </summary>
        public virtual GreisCommand[] CompassSendPack => new[] { Print("mag_params", "/par/mag/calib/params") };

        /// <summary>
        /// Calibration results of the accelerometers (comment "lvl_params").
        /// </summary>
        public virtual GreisCommand[] LevelsSendPack => new[] { Print("lvl_params", "/par/lvl/calib/params") };

        /// <summary>
        /// Calibration results of the gyro (comment "gyro_params").
        /// </summary>
        public virtual GreisCommand[] GyroSendPack => new[] { Print("gyro_params", "/par/gyro/calib/params") };

        /// <summary>
        /// Calibration results of the IMU (comment "imu_params").
        /// </summary>
        public virtual GreisCommand[] ImuSendPack => new[] { Print("imu_params", "/par/imu/calib/params") };

        /// <summary>
        /// Calibrated length (comment "bl_calib_len"), fixed length ("bl_fixed_len") and whether
        /// the fixed length is used ("bl_fixed_use"); the last two are the parameters
        /// BaseLineSetPack sets.
        /// </summary>
        public virtual GreisCommand[] DuoBaselineSendPack => new[]
        {
            Print("bl_calib_len", "/par/bl/calib/len"),
            Print("bl_fixed_len", "/par/bl/fixed/len"),
            Print("bl_fixed_use", "/par/bl/fixed/use")
        };

        /// <summary>
        /// Averaging of the old ("sP") spectrum (comments "spec_naver", "spec_maver") and its
        /// output count ("spec_nout").
        /// </summary>
        public virtual GreisCommand[] SpectrumInitPack => new[]
        {
            Print("spec_naver", "/par/spectr/naver"),
            Print("spec_maver", "/par/spectr/maver"),
            GreisParamUtilities.SpecNOutParam
        };

        /// <summary>
        /// Per-band statistic of the last spectrum (comment "spec_stat").
        /// </summary>
        public virtual GreisCommand[] SpectrumStatisticPack => new[] { Print("spec_stat", "/par/spectr/stat") };

        /// <summary>
        /// One full epoch on wrap channel 1 every second: time (RT ... ET), date, position,
        /// velocity, their RMS, DOP, time offsets and the satellite messages.
        /// </summary>
        public virtual GreisCommand[] EpochMessages()
        {
            return new[]
            {
                new GreisCommand(GreisCommandType.em, "epoch_em", "/wrap/1",
                    "/msg/telneren/{RT,RD,PG,VG,SG,DP,TO,DO,SI,NN,AN,EL,AZ,EC,E1,E2,E3,E5,SS,ET}:1")
            };
        }

        public virtual GreisCommand[] DmEpochMessages()
        {
            return GreisParamUtilities.DmEpoch;
        }

        /// <summary>
        /// Joins terminal term and the modem on port both ways: the receiver's modem driver is
        /// switched off, each port echoes into the other, and term stops reading commands.
        /// </summary>
        public virtual GreisCommand[] GetDaisyChainOnPack(string port, string modemDriver, string term)
        {
            var modemPort = PortPath(port);
            var termPort = PortPath(term);
            return new[]
            {
                Set("dc_driver", $"/par/modem/{modemDriver}/mode", "off"),
                Set("dc_port_echo", $"/par{modemPort}/echo", termPort),
                Set("dc_term_echo", $"/par{termPort}/echo", modemPort),
                Set("dc_term_imode", $"/par{termPort}/imode", "echo")
            };
        }

        /// <summary>
        /// Undoes GetDaisyChainOnPack from another terminal: term reads commands again, the
        /// echoes stop and the modem driver is switched back on.
        /// </summary>
        public virtual GreisCommand[] GetDaisyChainOffPack(string port, string modemDriver, string term)
        {
            var modemPort = PortPath(port);
            var termPort = PortPath(term);
            return new[]
            {
                Set("dc_term_imode", $"/par{termPort}/imode", "cmd"),
                Set("dc_term_echo", $"/par{termPort}/echo", "/dev/null"),
                Set("dc_port_echo", $"/par{modemPort}/echo", "/dev/null"),
                Set("dc_driver", $"/par/modem/{modemDriver}/mode", "on")
            };
        }

        #endregion

        private static GreisCommand Set(string comment, string param, string value)
        {
            return new GreisCommand(GreisCommandType.set, comment, param, value);
        }

        /// <summary>
        /// "blt" for Blt: the name of the interface in GREIS paths.
        /// </summary>
        private static string DeviceName(CommunInerfaceType type)
        {
            return type.ToString().ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "dev/ser/d" and "/dev/ser/d" both give "/dev/ser/d".
        /// </summary>
        private static string PortPath(string port)
        {
            port = (port ?? string.Empty).Trim();
            return port.StartsWith("/", StringComparison.Ordinal) ? port : "/" + port;
        }
    }
}
