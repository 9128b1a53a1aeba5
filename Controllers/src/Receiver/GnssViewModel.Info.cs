using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvoTor;
using DorvoTor.Enums;
using DorvoTor.Messages;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Calib;
using Gnss.Greis;
using NetInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// Identity, board flags, sensors, position and the text reports of the receiver.
    /// </summary>
    public partial class GnssViewModel
    {
        private int _hw;
        private string _housing = string.Empty;
        private bool _isMultiRtk;
        private bool _hdMode;
        private bool _meteoSupported;
        private bool _rtpkSupported;
        private ReceiverInfoParams _infoParams = new ReceiverInfoParams();
        private CalibCompassDevice _compass;
        private CalibAccelDevice _levels;
        private CalibGyroDevice _gyro;
        private CalibImuDevice _imu;
        private BaseLineState _blState;
        private GeodeticPosition _gdPosition;
        private CartesianPositionMessage _ctPosition;
        private Dictionary<SatSystem, Dictionary<int, SignalFreq>> _slotSignals;

        #region identity

        public string Model => _receiver.Model;

        public string Serial => _receiver.StaticInfo?.Serial ?? string.Empty;

        public string FWVersion => _receiver.StaticInfo?.FWVersion ?? string.Empty;

        /// <summary>
        /// Board with its revision as the receiver reports it, e.g. "TRIUMPH2_10".
        /// </summary>
        public string BoardVer => _receiver.StaticInfo?.BoardVer ?? string.Empty;

        /// <summary>
        /// Board name without the revision ("TRIUMPH2_10" gives "TRIUMPH2").
        /// </summary>
        public string Board
        {
            get
            {
                var board = FwUtilities.GetBoard(BoardVer);
                return string.IsNullOrEmpty(board) ? BoardVer : board;
            }
        }

        /// <summary>
        /// Board revision, the number after the last '_' of BoardVer; empty without one.
        /// </summary>
        public string Revision
        {
            get
            {
                var index = BoardVer.LastIndexOf('_');
                var revision = index < 0 ? string.Empty : BoardVer.Substring(index + 1);
                return revision.All(char.IsDigit) ? revision : string.Empty;
            }
        }

        /// <summary>
        /// Hardware code that firmware files must match.
        /// </summary>
        public int Hw => _hw;

        public string Housing => _housing;

        public string Asiq => _receiver.SpecificModel.Asiq ?? string.Empty;

        public string PartNumber => _receiver.PartNumber;

        #endregion

        #region board flags

        public bool IsReady => _receiver.IsReady;

        public bool IsMultiAnt => _receiver.IsMultiAnt;

        public bool IsDuo => _receiver.IsDuo;

        public bool IsLinux => _receiver.IsLinux;

        public bool IsOem => _receiver.IsOem;

        public bool IsNewSpectrum => _receiver.IsNewSpectrum;

        public bool HasAgc => _receiver.HasAgc;

        public int AntCount => _receiver.AntCount;

        public bool HasModem => _receiver.HasModem;

        public bool HasModemDriver => _receiver.SpecificModel.HasModemDriver;

        public char DefaultModemDriver => _receiver.DefaultModemDriver;

        public char DefaultPairDriver => _receiver.DefaultPairDriver;

        public char[] AvailModems => _receiver.AvailModems;

        public bool IsSigmaPair => _receiver.SpecificModel.IsSigmaPair;

        public bool HasCompass => _receiver.HasCompass;

        public bool HasLevels => _receiver.HasLevels;

        public bool CanLevelsCalibrate => _receiver.CanLevelsCalibrate;

        public bool HasGyro => _receiver.HasGyro;

        public bool HasImu => _receiver.HasImu;

        public bool CanCalibImu => _receiver.CanCalibImu;

        public bool HasBl => _receiver.HasBl;

        /// <summary>
        /// Any of the sensors can be calibrated.
        /// </summary>
        public bool CanCalib => HasCompass || CanLevelsCalibrate || HasGyro || CanCalibImu || HasBl;

        public double CalibMatrixCheck => _receiver.CalibMatrixCheck;

        /// <summary>
        /// Heading comes from a second antenna or the compass.
        /// </summary>
        public bool HasHeading => IsMultiAnt || HasCompass;

        /// <summary>
        /// The full rotation comes from the baseline in HD mode.
        /// </summary>
        public bool HasRotation => HasBl && _hdMode;

        public bool IsOrientAvail => HasHeading || HasBl;

        public bool IsMultiRtk => _isMultiRtk;

        public bool MeteoSupported => _meteoSupported;

        public bool RtpkSupported => _rtpkSupported;

        public Dictionary<SatSystem, Dictionary<int, SignalFreq>> SlotSignals
        {
            get { return _slotSignals; }
            set
            {
                _slotSignals = value;
                RaisePropertyChanged(nameof(SlotSignals));
                RaisePropertyChanged(nameof(SlotsStatistic));
            }
        }

        /// <summary>
        /// One entry per system with the slots of its signals.
        /// </summary>
        public SysSlotInfo[] SlotsStatistic =>
            _slotSignals == null ? new SysSlotInfo[0] : _slotSignals.Select(s => new SysSlotInfo(s.Key, s.Value)).ToArray();

        #endregion

        #region init and refresh

        /// <summary>
        /// Reads the identity, hardware code, signal slots, file information, interfaces and
        /// features of the receiver.
        /// </summary>
        public async Task Init()
        {
            await _receiver.GetStaticInfoAsync();
            await ReadHardwareAsync();
            SlotSignals = await _receiver.GetSignalSlots();
            await UpdateInfoParamsAsync();
            await _receiver.GetDeviceStatesAsync();
            await GetBaseParams();
            await CheckMeteoSupported();
            RaiseInfo();
        }

        /// <summary>
        /// Reads the identity again.
        /// </summary>
        public async Task GnssInfoUpdate()
        {
            await _receiver.GetStaticInfoAsync();
            RaiseInfo();
        }

        public ReceiverInfoParams InfoParams => _infoParams;

        /// <summary>
        /// File count and what each log port records; the last values stay when none came.
        /// </summary>
        public async Task UpdateInfoParamsAsync()
        {
            var info = await _receiver.GetInfoParamsAsync();
            if (info == null) return;
            _infoParams = info;
            RaisePropertyChanged(nameof(InfoParams));
        }

        /// <summary>
        /// Second RTK engine and RTPK support.
        /// </summary>
        public async Task GetBaseParams()
        {
            _isMultiRtk = await _receiver.CheckMultiRtk();
            _rtpkSupported = await _receiver.PrintSingleParam(Print("rtpk_mode", "/par/rtpk/mode")) != "error";
            RaisePropertyChanged(nameof(IsMultiRtk));
            RaisePropertyChanged(nameof(RtpkSupported));
        }

        public async Task GetHdModeParams()
        {
            _hdMode = await _receiver.CheckHdMode();
            RaisePropertyChanged(nameof(HasRotation));
        }

        public async Task CheckMeteoSupported()
        {
            _meteoSupported = await _receiver.PrintSingleParam(Print("meteo_mode", "/par/dev/meteo/a/imode")) != "error";
            RaisePropertyChanged(nameof(MeteoSupported));
        }

        public Task<IEnumerable<RcCommunInerface>> GetDeviceStatesAsync()
        {
            return _receiver.GetDeviceStatesAsync();
        }

        /// <summary>
        /// Hardware code ("/par/rcv/ver/hw") and housing ("/par/rcv/ver/housing").
        /// </summary>
        private async Task ReadHardwareAsync()
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[]
            {
                Print("hw", "/par/rcv/ver/hw"),
                Print("housing", "/par/rcv/ver/housing")
            });
            int.TryParse(Value(replies, "hw"), NumberStyles.Integer, CultureInfo.InvariantCulture, out _hw);
            _housing = Value(replies, "housing") ?? string.Empty;
            if (_receiver.StaticInfo != null) _receiver.StaticInfo.Hw = _hw;
        }

        private void RaiseInfo()
        {
            foreach (var name in new[]
            {
                nameof(Model), nameof(Serial), nameof(FWVersion), nameof(BoardVer), nameof(Board), nameof(Revision),
                nameof(Hw), nameof(Housing), nameof(Asiq), nameof(PartNumber), nameof(IsReady), nameof(IsMultiAnt),
                nameof(IsDuo), nameof(IsLinux), nameof(IsOem), nameof(IsNewSpectrum), nameof(AntCount), nameof(HasModem),
                nameof(HasCompass), nameof(HasLevels), nameof(HasGyro), nameof(HasImu), nameof(HasBl), nameof(CanCalib)
            })
            {
                RaisePropertyChanged(name);
            }
        }

        #endregion

        #region sensors

        public CalibCompassDevice Compass => _compass;

        public CalibAccelDevice Levels => _levels;

        public CalibGyroDevice Gyro => _gyro;

        public CalibImuDevice Imu => _imu;

        public BaseLineState BlState => _blState;

        public bool NeedAccelReoprt { get; set; }

        public bool NeedGyroReoprt { get; set; }

        public bool NeedCompassReoprt { get; set; }

        public bool NeedImuReoprt { get; set; }

        public async Task CompassUpdate()
        {
            _compass = await _receiver.GetCompassState();
            RaisePropertyChanged(nameof(Compass));
        }

        public async Task LevelsUpdate()
        {
            _levels = await _receiver.GetLevelsState();
            RaisePropertyChanged(nameof(Levels));
        }

        public async Task GyroUpdate()
        {
            _gyro = await _receiver.GetGyroState();
            RaisePropertyChanged(nameof(Gyro));
        }

        public async Task ImuUpdate()
        {
            _imu = await _receiver.GetImuState();
            RaisePropertyChanged(nameof(Imu));
        }

        /// <summary>
        /// The compass and the levels the receiver has.
        /// </summary>
        public async Task CompassLevelsUpdate()
        {
            if (HasCompass) await CompassUpdate();
            if (HasLevels) await LevelsUpdate();
        }

        public async Task DuoBaselineUpdate()
        {
            _blState = await _receiver.GetDuoBaselineState();
            RaisePropertyChanged(nameof(BlState));
        }

        /// <summary>
        /// Reads the tilt state; its error is shown as the action error.
        /// </summary>
        public async Task GetTiltStateAsync()
        {
            var state = await _receiver.GetTiltState();
            if (!string.IsNullOrEmpty(state.error)) ActivityStatus.ActionError = state.error;
        }

        /// <summary>
        /// Writes the IMU calibration values ("name = value" lines) into a report file in the
        /// receiver's Imu calibration folder.
        /// </summary>
        public void GenerateImuReport(Dictionary<string, string> dict)
        {
            var lines = dict.Select(p => p.Key + " = " + p.Value);
            var path = ReportPath(Constants.ImuCalibReportPath, Constants.PrmReport, DateTime.UtcNow, ".txt");
            File.WriteAllLines(path, lines, Encoding.UTF8);
            NeedImuReoprt = false;
        }

        /// <summary>
        /// Writes raw receiver data captured during a calibration step into the receiver's
        /// Levels calibration folder.
        /// </summary>
        public void GenerateRawReport(byte[] raw, string reportName, DateTime utcNow)
        {
            File.WriteAllBytes(ReportPath(Constants.LevelsCalibReportPath, reportName, utcNow, ".jps"), raw ?? new byte[0]);
        }

        /// <summary>
        /// CalibTestFolder\kind\Id\name_yyyyMMdd_HHmmss.ext; the folder is created.
        /// </summary>
        private string ReportPath(string kind, string name, DateTime utc, string extension)
        {
            var folder = Path.Combine(Config.Instance.CalibTestFolder, kind, Id);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name + "_" + utc.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + extension);
        }

        #endregion

        #region position

        public GeodeticPosition GdPosition => _gdPosition;

        public CartesianPositionMessage CtPosition => _ctPosition;

        /// <summary>
        /// Position of the last epoch; without a running epoch stream the position messages are
        /// ordered for up to five seconds.
        /// </summary>
        public async Task GetPosition()
        {
            var epoch = EpochStream.IsLinked ? EpochStream.LastEpoch : null;
            if (epoch?.GeodeticPosition == null)
            {
                epoch = await ReadPositionEpoch(TimeSpan.FromSeconds(5));
            }
            if (epoch == null) return;
            if (epoch.GeodeticPosition != null) _gdPosition = GeodeticPosition.CreateFromMessage(epoch.GeodeticPosition);
            if (epoch.CartesianPosition != null) _ctPosition = epoch.CartesianPosition;
            RaisePropertyChanged(nameof(GdPosition));
            RaisePropertyChanged(nameof(CtPosition));
        }

        private async Task<EpochInfo> ReadPositionEpoch(TimeSpan timeout)
        {
            var stream = _receiver.PositionStream;
            var got = new TaskCompletionSource<EpochInfo>();
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (e.PropertyName == nameof(EpochStreamer.LastEpoch)) got.TrySetResult(stream.LastEpoch);
            };
            stream.PropertyChanged += handler;
            try
            {
                if (!await _receiver.OrderPosMessages()) return null;
                var done = await Task.WhenAny(got.Task, Task.Delay(timeout));
                return done == got.Task ? got.Task.Result : null;
            }
            finally
            {
                stream.PropertyChanged -= handler;
                await _receiver.DisableMessages(stream);
                await stream.Complete();
            }
        }

        /// <summary>
        /// Latitude, longitude (degrees) and height of the reference ARP.
        /// </summary>
        public Task<double[]> GetArpParams()
        {
            return _receiver.GetRefArpParamsAsync();
        }

        #endregion

        #region reports

        /// <summary>
        /// The receiver's identity as report lines.
        /// </summary>
        public async Task<string> GetTotalInfo()
        {
            await _receiver.GetStaticInfoAsync();
            var report = new StringBuilder();
            report.Append("\r\n -- Receiver information \r\n");
            report.AppendFormat(CultureInfo.InvariantCulture, " Name:      {0}\r\n", CustomName);
            report.AppendFormat(CultureInfo.InvariantCulture, " Model:     {0}\r\n", Model);
            report.AppendFormat(CultureInfo.InvariantCulture, " ID:        {0}\r\n", Id);
            report.AppendFormat(CultureInfo.InvariantCulture, " Serial:    {0}\r\n", Serial);
            report.AppendFormat(CultureInfo.InvariantCulture, " Board:     {0}\r\n", BoardVer);
            report.AppendFormat(CultureInfo.InvariantCulture, " Firmware:  {0}\r\n", FWVersion);
            report.AppendFormat(CultureInfo.InvariantCulture, " Hardware:  {0}\r\n", Hw);
            report.AppendFormat(CultureInfo.InvariantCulture, " ASIC:      {0}\r\n", Asiq);
            report.AppendFormat(CultureInfo.InvariantCulture, " Channels:  {0}\r\n", ChannelInfo);
            return report.ToString();
        }

        /// <summary>
        /// Time, position and satellites of the last epoch; empty without one.
        /// </summary>
        public string GetTotalEpoch()
        {
            var epoch = EpochStream.LastEpoch;
            if (epoch == null) return string.Empty;
            var report = new StringBuilder();
            report.Append("\r\n -- Epoch information \r\n");
            if (epoch.RTime != null)
                report.AppendFormat(CultureInfo.InvariantCulture, " Time:       {0}\r\n", epoch.RTime.Time);
            var geo = epoch.GeodeticPosition;
            if (geo != null)
            {
                var position = GeodeticPosition.CreateFromMessage(geo);
                report.AppendFormat(CultureInfo.InvariantCulture, " Position:   {0} {1} {2:0.000}\r\n", position.Lat, position.Lon, position.Alt);
            }
            var satellites = epoch.Satellites?.Satellites ?? new List<SatInfo>();
            report.AppendFormat(CultureInfo.InvariantCulture, " Satellites: {0}\r\n", satellites.Count);
            foreach (var system in satellites.GroupBy(s => s.SatSys))
                report.AppendFormat(CultureInfo.InvariantCulture, "   {0}: {1}\r\n", system.Key, string.Join(",", system.Select(s => s.NumDisplay)));
            return report.ToString();
        }

        /// <summary>
        /// Every parameter with its value ("print,/par:on").
        /// </summary>
        public async Task<string> GetAllParameters()
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[] { new GreisCommand(GreisCommandType.on, "all_par", "/par") });
            var reply = replies?.FirstOrDefault();
            return reply?.Reply ?? string.Empty;
        }

        /// <summary>
        /// The files in /log as the receiver lists them.
        /// </summary>
        public async Task<string> GetFileListRaw()
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[] { new GreisCommand(GreisCommandType.list, "file_list", "/log") });
            var reply = replies?.FirstOrDefault();
            return reply?.Reply ?? string.Empty;
        }

        #endregion
    }
}
