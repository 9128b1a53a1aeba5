using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Calib;
using Gnss.Greis;
using static Gnss.GreisParamUtilities;
using GnssSpectraData;
using LocalResources.Properties;
using NetInterfaces;
using SpectraInterfaces;

namespace Gnss
{
    /// <summary>
    /// The board of the receiver: the model flags SetBoardProps copies, Bluetooth pairing, the
    /// sensors and their calibration results, tilt, baseline, spectrum and AGC.
    /// </summary>
    public partial class GnssReceiver
    {
        #region model flags

        public bool HasModem { get; private set; }

        public bool IsMultiAnt { get; private set; }

        public bool HasCompass { get; private set; }

        public bool HasLevels { get; private set; }

        public bool CanLevelsCalibrate { get; private set; }

        public bool HasGyro { get; private set; }

        public bool HasImu { get; private set; }

        public bool CanCalibImu { get; private set; }

        public bool HasBl { get; private set; }

        public string PartNumber { get; private set; }

        public bool IsNewSpectrum { get; private set; }

        public bool HasAgc { get; private set; }

        public float CalibMatrixCheck { get; private set; }

        public bool IsLinux { get; private set; }

        public bool IsDuo { get; private set; }

        public bool IsQuatro { get; private set; }

        public bool IsOem { get; private set; }

        public int AntCount { get; private set; }

        public char[] AvailModems { get; private set; }

        public char DefaultModemDriver { get; private set; }

        public char DefaultPairDriver { get; private set; }

        public bool IsReady => SpecificModel.IsReady;

        /// <summary>
        /// Copies the model's flags; the modem drivers are the internal radios and the GSM modem,
        /// the pairing (RTK) driver the first radio that is not the GSM modem.
        /// </summary>
        public void SetBoardProps()
        {
            var m = SpecificModel;
            HasModem = m.HasModem;
            IsDuo = m.IsDuo;
            IsQuatro = m.IsQuatro;
            IsMultiAnt = m.IsMultiAnt || IsDuo || IsQuatro;
            AntCount = IsQuatro ? 4 : IsMultiAnt ? 2 : 1;
            HasCompass = m.HasCompass;
            HasLevels = m.HasLevels;
            CanLevelsCalibrate = m.CanLevelsCalibrate;
            HasGyro = m.HasGyro;
            HasImu = m.HasImu;
            CanCalibImu = m.CanCalibImu;
            HasBl = m.HasBl;
            PartNumber = m.PartNumber;
            IsNewSpectrum = m.IsNewSpectrum;
            HasAgc = m.HasAgc;
            CalibMatrixCheck = m.CalibMatrixCheck;
            IsLinux = m.IsLinux;
            IsOem = m.Model == RcModels.RcModel.Oem;
            var radios = m.InternalRadios ?? new char[0];
            AvailModems = m.HasModem || m.HasModemDriver ? radios.Concat(new[] { m.InternalGsm }).Distinct().ToArray() : new char[0];
            DefaultModemDriver = m.InternalGsm;
            DefaultPairDriver = radios.Where(r => r != m.InternalGsm).DefaultIfEmpty(radios.DefaultIfEmpty(m.InternalGsm).First()).First();
        }

        public void SetDuo()
        {
            SpecificModel.IsDuo = true;
            SpecificModel.IsMultiAnt = true;
            SetBoardProps();
        }

        public void SetQua()
        {
            SpecificModel.IsQuatro = true;
            SpecificModel.IsMultiAnt = true;
            SetBoardProps();
        }

        public void SetNewSpec()
        {
            SpecificModel.IsNewSpectrum = true;
            SetBoardProps();
        }

        #endregion

        #region Bluetooth

        /// <summary>
        /// True when the receiver last reported its Bluetooth interface on (GetDeviceStatesAsync).
        /// </summary>
        public bool CheckBlt()
        {
            return SpecificModel.CommunInerfaces?.Any(d => d.Symbol == CommunInerfaceType.Blt && d.State == ComInterfaceState.on) ?? false;
        }

        /// <summary>
        /// Sets the address of the device to pair with ("/par/blt/client/addr") and switches the
        /// client on; the address the receiver then prints, empty when it refused.
        /// </summary>
        public async Task<string> BltPairedAsync(string bltAddress)
        {
            var replies = await SendParamPackAsync(new IGreisCommand[]
            {
                Set("blt_client_addr", "/par/blt/client/addr", bltAddress),
                Set("blt_client", "/par/blt/client", "on"),
                GreisParamUtilities.GetBltAddrClientPack()
            });
            return Value(replies, "blt_client_addr") ?? string.Empty;
        }

        /// <summary>
        /// Sigma pairs from its side: its own address goes to "/par/blt/pair/addr"; the address
        /// the receiver then prints, empty when it refused.
        /// </summary>
        public async Task<string> BltSigmaPairedAsync(string ownAddress)
        {
            var replies = await SendParamPackAsync(new IGreisCommand[]
            {
                Set("blt_pair_addr", "/par/blt/pair/addr", ownAddress),
                Print("blt_pair_addr", "/par/blt/pair/addr")
            });
            return Value(replies, "blt_pair_addr") ?? string.Empty;
        }

        #endregion

        #region sensors

        public async Task<bool> CheckHasCompass()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(GreisParamUtilities.GetMagMode));
        }

        public async Task<bool> CheckHasLevels()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(Print("lvl_mode", "/par/lvl/mode")));
        }

        public async Task<bool> CheckHasGyro()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(Print("gyro_mode", "/par/gyro/mode")));
        }

        public async Task<bool> CheckHasImu()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(GreisParamUtilities.GetImuMode));
        }

        /// <summary>
        /// The calibration results (the model's CompassSendPack) and the magnetic field value a
        /// calibration is started with ("/par/mag/calib/varnb"); Result is false when the
        /// receiver gave no results.
        /// </summary>
        public async Task<CalibCompassDevice> GetCompassState()
        {
            var pack = SpecificModel.CompassSendPack;
            var replies = await SendParamPackAsync(pack.Concat(new[] { Print("mag_varnb", "/par/mag/calib/varnb") }).ToArray());
            var raw = FirstValue(replies?.Take(pack.Length).ToArray());
            return new CalibCompassDevice { CalibParamsRaw = raw, Result = raw != null, VarnB = ToFloat(Value(replies, "mag_varnb")) };
        }

        public async Task<CalibAccelDevice> GetLevelsState()
        {
            var raw = FirstValue(await SendParamPackAsync(SpecificModel.LevelsSendPack));
            return new CalibAccelDevice
            {
                CalibParamsRaw = raw,
                Result = raw != null,
                MatrixCheck = SpecificModel.CalibMatrixCheck,
                CanCalibrate = SpecificModel.CanLevelsCalibrate
            };
        }

        /// <summary>
        /// The coefficients, then three offsets as the last numbers.
        /// </summary>
        public async Task<CalibGyroDevice> GetGyroState()
        {
            var raw = FirstValue(await SendParamPackAsync(SpecificModel.GyroSendPack));
            var device = new CalibGyroDevice { CalibParamsRaw = raw, Result = raw != null };
            var values = device.CalibParams;
            device.K = values.Take(Math.Max(0, values.Length - 3)).ToArray();
            device.Offsets = values.Skip(device.K.Length).ToArray();
            return device;
        }

        /// <summary>
        /// The offsets (the model's ImuSendPack), the calibration state, the gyro offsets the IMU
        /// calibration found ("/par/imu/goffs/offs") and whether the receiver uses them (y/n).
        /// </summary>
        public async Task<CalibImuDevice> GetImuState()
        {
            var pack = SpecificModel.ImuSendPack;
            var state = GreisParamUtilities.ImuSendPackProgr.First();
            var replies = await SendParamPackAsync(pack.Concat(new[]
            {
                state, Print("imu_goffs", "/par/imu/goffs/offs"), Print("imu_goffs_use", "/par/imu/goffs/use")
            }).ToArray());
            return new CalibImuDevice
            {
                CalibParamsRaw = FirstValue(replies?.Take(pack.Length).ToArray()),
                StateRaw = Value(replies, state.Comment),
                GyroCalibParamsRaw = Value(replies, "imu_goffs"),
                ImuGoffsUse = Value(replies, "imu_goffs_use")
            };
        }

        /// <summary>
        /// Tilt mode ("/par/tilt/mode"), angle in degrees and status; error is the first refusal.
        /// </summary>
        public async Task<(bool enabled, string error, double tilt, string status)> GetTiltState()
        {
            var replies = await SendParamPackAsync(new IGreisCommand[]
            {
                Print("tilt_mode", "/par/tilt/mode"),
                Print("tilt_angle", "/par/tilt/angle"),
                Print("tilt_status", "/par/tilt/status")
            });
            return (GreisParamUtilities.GetBool(Value(replies, "tilt_mode")), ErrorOf(replies),
                ToFloat(Value(replies, "tilt_angle")), Value(replies, "tilt_status") ?? string.Empty);
        }

        public async Task<bool> CheckHdMode()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(GreisParamUtilities.PrintBlHdMode));
        }

        /// <summary>
        /// Battery voltage ("/par/pwr/soc"); 0 when it cannot be read.
        /// </summary>
        public async Task<float> CheckSoc()
        {
            return ToFloat(await PrintSingleParam(Print("soc", "/par/pwr/soc")));
        }

        /// <summary>
        /// The model's DuoBaselineSendPack; CalibLen is NaN when no calibrated length came.
        /// </summary>
        public async Task<BaseLineState> GetDuoBaselineState()
        {
            var replies = await SendParamPackAsync(SpecificModel.DuoBaselineSendPack);
            var calib = Value(replies, "bl_calib_len");
            return new BaseLineState
            {
                CalibLen = calib == null ? float.NaN : ToFloat(calib),
                FixedLen = ToFloat(Value(replies, "bl_fixed_len")),
                UserUse = GreisParamUtilities.GetBool(Value(replies, "bl_fixed_use")),
                Error = ErrorOf(replies)
            };
        }

        /// <summary>
        /// Second RTK engine switched on ("/par/pos/rtk/multi").
        /// </summary>
        public async Task<bool> CheckMultiRtk()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(Print("rtk_multi", "/par/pos/rtk/multi")));
        }

        /// <summary>
        /// Antenna cables M1 and M2 attached ("/par/ant/att").
        /// </summary>
        public async Task<bool> CheckAttState()
        {
            return GreisParamUtilities.GetBool(await PrintSingleParam(Print("ant_att", "/par/ant/att")));
        }

        #endregion

        #region spectrum and AGC

        /// <summary>
        /// Null when the receiver gave no statistic of the last spectrum (SpectrumStatisticPack).
        /// </summary>
        public async Task<SpectrumCondition> GetSpectrumCondition()
        {
            return FirstValue(await SendParamPackAsync(SpecificModel.SpectrumStatisticPack)) == null ? null : new SpectrumCondition();
        }

        /// <summary>
        /// Averaging as the model's SpectrumInitPack reads it; what is not read keeps its default.
        /// </summary>
        public async Task<SpectrumInitParams> GetSpecInitParamsAsync()
        {
            var replies = await SendParamPackAsync(SpecificModel.SpectrumInitPack);
            var result = new SpectrumInitParams();
            if (int.TryParse(Value(replies, "spec_naver"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var nAver)) result.NAver = nAver;
            if (Enum.TryParse(Value(replies, "spec_maver"), true, out SpectrumMode mAver)) result.MAver = mAver;
            return result;
        }

        /// <summary>
        /// Bands ("/par/spectr/bands"), their lowest frequencies ("/par/spectr/minfrq") and
        /// frequency steps of the new spectrum, with the output count as LastNum; null when no
        /// bands came.
        /// </summary>
        public async Task<ISpectrumParams> GetSpecParams()
        {
            var replies = await SendParamPackAsync(new IGreisCommand[]
            {
                Print("spec_bands", "/par/spectr/bands"),
                Print("spec_minfrq", "/par/spectr/minfrq"),
                GreisParamUtilities.SpecFreqStepParam,
                GreisParamUtilities.SpecNOutParam
            });
            var bands = RcUtils.ListParse(Value(replies, "spec_bands"));
            if (bands.Length == 0) return null;
            var steps = Numbers(Value(replies, "spec_frqstep"));
            return new SpectrumParams
            {
                LastNum = ToInt(Value(replies, "spec_nout")),
                BandsFreqs = new[]
                {
                    new BandFreqs
                    {
                        Bands = bands,
                        MinFreq = Numbers(Value(replies, "spec_minfrq")),
                        FreqSteps = steps.Length == 1 ? bands.Select(b => steps[0]).ToArray() : steps
                    }
                }
            };
        }

        public Task<string> SetSpectrLogPoint(string v)
        {
            return SendSingleParam(Set("spec_log", "/par/spectr/log", v));
        }

        public Task<string> SetSpectrAnt(char ant = 'a', bool on = true)
        {
            return SendSingleParam(GreisParamUtilities.SetSpectrAnt(ant, on));
        }

        public Task<string> GetSpectrAnts()
        {
            return PrintSingleParam(GreisParamUtilities.GetSpectrAnts());
        }

        /// <summary>
        /// AGC of the receiver ("/par/agc"); null when it has none.
        /// </summary>
        public async Task<AgcState> GetAgcParamsAsync()
        {
            return await PrintSingleParam(Print("agc", "/par/agc")) == "error" ? null : new AgcState();
        }

        /// <summary>
        /// AGC of each antenna ("/par/agc/a" ...), for those the receiver reports.
        /// </summary>
        public async Task<AgcState[]> GetAgcMultiParamsAsync()
        {
            var ants = Enumerable.Range(0, AntCount).Select(i => (char)('a' + i)).ToArray();
            var replies = await SendParamPackAsync(ants.Select(a => Print($"agc_{a}", $"/par/agc/{a}")).ToArray());
            return ants.Where(a => Value(replies, $"agc_{a}") != null).Select(a => new AgcState()).ToArray();
        }

        /// <summary>
        /// The reference levels ("/par/ref/got"); null when the receiver has none.
        /// </summary>
        public async Task<RefGot> GetGotParamsAsync()
        {
            return await PrintSingleParam(Print("ref_got", "/par/ref/got")) == "error" ? null : new RefGot();
        }

        #endregion

        /// <summary>
        /// Text of the first Ok reply; null when there is none.
        /// </summary>
        private static string FirstValue(IGreisReply[] replies)
        {
            var reply = replies?.FirstOrDefault(r => r != null && r.Ok);
            return reply == null ? null : Text(reply);
        }

        /// <summary>
        /// Text of the first refused reply, a timeout text without replies, else empty.
        /// </summary>
        private static string ErrorOf(IGreisReply[] replies)
        {
            if (replies == null) return Resources.OperationTimeoutString;
            var error = replies.FirstOrDefault(r => r.IsError);
            return error == null ? string.Empty : Text(error);
        }

        private static double[] Numbers(string list)
        {
            return RcUtils.ListParse(list)
                .Select(i => double.TryParse(i, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0)
                .ToArray();
        }
    }
}
