using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// Factory of the receiver's GREIS commands and parsers of their replies. Every member builds
    /// new command objects, so callers may change Comment or IsList freely.
    /// Message streams are ordered as "em,/wrap/ID,/msg/telneren/{A,B}:period": the receiver sends
    /// them as "&gt;&gt;" wrap messages whose first body byte is ID. IDs: 1 epoch, 2 compass and
    /// orientation, 3 spectrum, 4 gyro rates, 50 raw levels, 60 NMEA.
    /// </summary>
    public static partial class GreisParamUtilities
    {
        private const string MsgPath = "/msg/telneren/";

        private const byte EpochWrap = 1;
        private const byte OrientWrap = 2;
        private const byte SpecWrap = 3;
        private const byte GyroWrap = 4;
        private const byte LevelsRawWrap = 50;
        private const byte NmeaWrap = 60;

        /// <summary>
        /// Message names of one full epoch; RT ([~~]) opens it and ET ([::]) closes it.
        /// </summary>
        private const string EpochBody = "RD,PG,VG,SG,DP,TO,DO,SI,NN,AN,EL,AZ,EC,E1,E2,E3,E5,SS";
        private const string DmiMessages = "BL,ar,AR";

        #region helpers

        public static GreisCommand Print(string comment, string param)
        {
            return new GreisCommand(GreisCommandType.print, comment, param);
        }

        /// <summary>
        /// The comment gets a "set_" prefix, so it never equals the comment of the print.
        /// </summary>
        public static GreisCommand Set(string comment, string param, string value)
        {
            return new GreisCommand(GreisCommandType.set, "set_" + comment, param, value);
        }

        private static GreisCommand Set(string comment, string param, float value)
        {
            return Set(comment, param, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string OnOff(bool on)
        {
            return on ? "on" : "off";
        }

        /// <summary>
        /// Orders the messages (comma separated names) on wrap channel id every period seconds.
        /// </summary>
        private static GreisCommand Em(string comment, byte id, string messages, double period = 1)
        {
            var list = messages.Contains(",") ? "{" + messages + "}" : messages;
            return new GreisCommand(GreisCommandType.em, comment, $"/wrap/{id}",
                MsgPath + list + ":" + period.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Disables every message of wrap channel id.
        /// </summary>
        private static GreisCommand DmWrap(string comment, byte id)
        {
            return new GreisCommand(GreisCommandType.dm_port, comment, "", $"/wrap/{id}");
        }

        /// <summary>
        /// Disables the given messages on the current terminal, whatever their channel.
        /// </summary>
        private static GreisCommand DmMessages(string comment, string messages)
        {
            var list = messages.Contains(",") ? "{" + messages + "}" : messages;
            return new GreisCommand(GreisCommandType.dm_concr, comment, "", MsgPath + list);
        }

        /// <summary>
        /// Trimmed value of the reply with this comment; null when it is missing or not Ok.
        /// </summary>
        public static string Value(IGreisReply[] replies, string comment)
        {
            var reply = replies?.FirstOrDefault(r => r != null && r.Comment == comment);
            if (reply == null || !reply.Ok || reply.Reply == null) return null;
            return reply.Reply.Trim().Trim('"');
        }

        /// <summary>
        /// "{1,2,3}" or "1,2,3" to its items.
        /// </summary>
        private static string[] Items(string value)
        {
            if (value == null) return new string[0];
            return value.Trim().TrimStart('{').TrimEnd('}').Split(',').Select(i => i.Trim()).ToArray();
        }

        public static int ToInt(string value)
        {
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var res);
            return res;
        }

        internal static float ToFloat(string value)
        {
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var res);
            return res;
        }

        #endregion

        #region receiver info

        /// <summary>
        /// Receiver identity; reply comments: id, model, vendor, serial, main (firmware), board.
        /// </summary>
        public static GreisCommand[] MainInfoPacket => new[]
        {
            Print("id", "/par/rcv/id"),
            Print("model", "/par/rcv/model"),
            Print("vendor", "/par/rcv/vendor"),
            Print("serial", "/par/rcv/sn"),
            Print("main", "/par/rcv/ver/main"),
            Print("board", "/par/rcv/ver/board")
        };

        /// <summary>
        /// MainInfoPacket plus the Linux version (comment "linux").
        /// </summary>
        public static IEnumerable<GreisCommand> LinuxInfoPacket
        {
            get
            {
                foreach (var command in MainInfoPacket)
                    yield return command;
                yield return Print("linux", "/par/rcv/ver/linux");
            }
        }

        /// <summary>
        /// Name of the port this session talks through, e.g. "/dev/tcp/a".
        /// </summary>
        public static GreisCommand CurTermPacket => Print("cur_term", "/cur/term");

        public static GreisCommand GetBltClientPack()
        {
            return Print("blt_client", "/par/blt/client");
        }

        public static GreisCommand GetBltAddrClientPack()
        {
            return Print("blt_client_addr", "/par/blt/client/addr");
        }

        #endregion

        #region intervals and drivers

        public static GreisCommand SetRawMsint(int msInt)
        {
            return Set("raw_msint", "/par/raw/msint", msInt.ToString(CultureInfo.InvariantCulture));
        }

        public static GreisCommand SetImuMsint(int msInt)
        {
            return Set("imu_msint", "/par/imu/msint", msInt.ToString(CultureInfo.InvariantCulture));
        }

        public static GreisCommand SetImuDevMsint(int msInt)
        {
            return Set("imu_dev_msint", "/par/imu/dev/msint", msInt.ToString(CultureInfo.InvariantCulture));
        }

        public static GreisCommand SetMagMsint(int msInt)
        {
            return Set("mag_msint", "/par/mag/msint", msInt.ToString(CultureInfo.InvariantCulture));
        }

        public static GreisCommand GetImuMsint => Print("imu_msint", "/par/imu/msint");

        public static GreisCommand GetMagMsint => Print("mag_msint", "/par/mag/msint");

        /// <summary>
        /// Raw then IMU interval; ParseMsIntReply reads the replies in this order.
        /// </summary>
        public static IGreisCommand[] GetMsint()
        {
            return new IGreisCommand[] { Print("raw_msint", "/par/raw/msint"), Print("imu_msint", "/par/imu/msint") };
        }

        /// <summary>
        /// Counterpart of GetMsint: raw interval, then IMU interval.
        /// </summary>
        public static IGreisCommand[] SetMsint(int rawMsInt, int imuMsInt)
        {
            return new IGreisCommand[] { SetRawMsint(rawMsInt), SetImuMsint(imuMsInt) };
        }

        /// <summary>
        /// The integer replies in order; stops at the first one that is missing, not Ok or not a
        /// number, so positions never shift.
        /// </summary>
        public static int[] ParseMsIntReply(IGreisReply[] replies)
        {
            var result = new List<int>();
            if (replies == null) return result.ToArray();
            foreach (var reply in replies)
            {
                if (reply == null || !reply.Ok || reply.Reply == null ||
                    !int.TryParse(reply.Reply.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                    break;
                result.Add(value);
            }
            return result.ToArray();
        }

        public static GreisCommand GetImuMode => Print("imu_mode", "/par/imu/mode");

        public static GreisCommand SetImuMode(string mode)
        {
            return Set("imu_mode", "/par/imu/mode", mode);
        }

        public static GreisCommand ImuDriverOnSendPack => Set("imu_mode", "/par/imu/mode", "on");

        public static GreisCommand GetMagMode => Print("mag_mode", "/par/mag/mode");

        public static GreisCommand SetMagMode(bool on)
        {
            return Set("mag_mode", "/par/mag/mode", OnOff(on));
        }

        public static GreisCommand MagDriverOnSendPack => Set("mag_mode", "/par/mag/mode", "on");

        #endregion

        #region levels (accelerometer) calibration

        public static IGreisCommand InitLevelsCalib(bool on)
        {
            return Set("lvl_calib_mode", "/par/lvl/calib/mode", OnOff(on));
        }

        /// <summary>
        /// Starts collecting on face edge (0..5).
        /// </summary>
        public static IGreisCommand InitLevelsCalibEdge(short edge)
        {
            return Set("lvl_calib_edge", "/par/lvl/calib/edge", edge.ToString(CultureInfo.InvariantCulture));
        }

        public static IGreisCommand SaveLevelsCalib => Set("lvl_calib_mode", "/par/lvl/calib/mode", "save");

        /// <summary>
        /// Takes the current tilt as the level offsets; refused when the slope is too big.
        /// </summary>
        public static GreisCommand OffsetsLevelsCalib => new GreisCommand(GreisCommandType.init, "lvl_offs", "/par/lvl/offs");

        /// <summary>
        /// Face the device lies on, then one percentage per face.
        /// </summary>
        public static IGreisCommand[] LevelsSendPackProgr => new IGreisCommand[]
        {
            Print("lvl_orient", "/par/lvl/calib/orient"),
            Print("lvl_progress", "/par/lvl/calib/progress")
        };

        /// <summary>
        /// Raw accelerometer messages on wrap channel 50 at 20 Hz, and at 100 Hz.
        /// </summary>
        public static GreisCommand LevelsRawEm => Em("lvl_raw_em", LevelsRawWrap, "RT,lA,tA", 0.05);

        public static GreisCommand LevelsRaw100HzEm => Em("lvl_raw_em", LevelsRawWrap, "RT,lA,tA", 0.01);

        public static GreisCommand LevelsRawDm => DmWrap("lvl_raw_dm", LevelsRawWrap);

        #endregion

        #region compass calibration

        public static IGreisCommand InitCompassCalib(bool on)
        {
            return Set("mag_calib_mode", "/par/mag/calib/mode", OnOff(on));
        }

        /// <summary>
        /// Sets the magnetic field value, then switches calibration on or off.
        /// </summary>
        public static IGreisCommand[] StartCompassCalib(bool on, float varnB)
        {
            return new[] { Set("mag_calib_varnb", "/par/mag/calib/varnb", varnB), InitCompassCalib(on) };
        }

        public static IGreisCommand SaveCompassCalib => Set("mag_calib_mode", "/par/mag/calib/mode", "save");

        public static IGreisCommand[] CompassSendPackProgr => new IGreisCommand[]
        {
            Print("mag_collected", "/par/mag/calib/collected"),
            Print("mag_checked", "/par/mag/calib/checked"),
            Print("mag_progress", "/par/mag/calib/progress")
        };

        public static GreisCommand CompassEpoch => Em("compass_em", OrientWrap, "RT,ha,MA,ET");

        public static GreisCommand DuoCompassEpoch => Em("compass_em", OrientWrap, "RT,ha,BL,MA,ET");

        public static GreisCommand DmCompassEpoch => DmWrap("compass_dm", OrientWrap);

        public static GreisCommand OrientDmiEpoch => Em("orient_em", OrientWrap, "RT,ar,AR,BL,ET");

        public static GreisCommand DmOrientDmiEpoch => DmWrap("orient_dm", OrientWrap);

        #endregion

        #region gyro and IMU calibration

        public static IGreisCommand InitGyroCalib(bool on)
        {
            return Set("gyro_calib_mode", "/par/gyro/calib/mode", OnOff(on));
        }

        /// <summary>
        /// Sets the rotation rate w, then switches calibration on or off.
        /// </summary>
        public static IGreisCommand[] StartGyroCalib(bool on, float w)
        {
            return new[] { Set("gyro_calib_w", "/par/gyro/calib/w", w), InitGyroCalib(on) };
        }

        public static IGreisCommand SaveGyroCalib => Set("gyro_calib_mode", "/par/gyro/calib/mode", "save");

        public static IGreisCommand SwitchGyroCalibToUser => Set("gyro_calib_use", "/par/gyro/calib/use", "user");

        public static IGreisCommand[] GyroSendPackProgr => new IGreisCommand[] { Print("gyro_progress", "/par/gyro/calib/progress") };


        /// <summary>
        /// Angular-rate messages on wrap channel 4 every 20 ms.
        /// </summary>
        public static IGreisCommand GyroEm => Em("gyro_em", GyroWrap, "aV", 0.02);

        public static IGreisCommand GyroDm => DmWrap("gyro_dm", GyroWrap);

        /// <summary>
        /// Both intervals set to interval ms.
        /// </summary>
        public static IGreisCommand[] InitIndGyroCalib(int interval)
        {
            return SetMsint(interval, interval);
        }

        /// <summary>
        /// "calib" starts, "off" aborts.
        /// </summary>
        public static GreisCommand ImuCalibMode(string mode)
        {
            return Set("imu_calib_mode", "/par/imu/calib/mode", mode);
        }

        /// <summary>
        /// Raw interval, the IMU device interval when above 0, and the epoch count.
        /// </summary>
        public static IGreisCommand[] InitImuDevMsintCalib(int msInt, int devMsInt, int epochs)
        {
            var result = new List<IGreisCommand> { SetRawMsint(msInt) };
            if (devMsInt > 0) result.Add(SetImuDevMsint(devMsInt));
            result.Add(Set("imu_calib_epochs", "/par/imu/calib/epochs", epochs.ToString(CultureInfo.InvariantCulture)));
            return result.ToArray();
        }

        /// <summary>
        /// State (active, ready, aborted, error), then {total,collected} epochs.
        /// </summary>
        public static IGreisCommand[] ImuSendPackProgr => new IGreisCommand[]
        {
            Print("imu_state", "/par/imu/calib/state"),
            Print("imu_progress", "/par/imu/calib/progress")
        };

        #endregion

        #region baseline

        public static GreisCommand BlCalibMode(string mode)
        {
            return Set("bl_calib_mode", "/par/bl/calib/mode", mode);
        }

        public static GreisCommand PrintBlHdMode => Print("bl_hd_mode", "/par/bl/hd/mode");

        public static GreisCommand SetBlHdMode(string mode)
        {
            return Set("bl_hd_mode", "/par/bl/hd/mode", mode);
        }

        /// <summary>
        /// Number of epochs averaged by a calibration.
        /// </summary>
        public static GreisCommand BlPrintTuneNaver => Print("bl_naver", "/par/bl/tune/naver");

        /// <summary>
        /// Calibration off and heading mode off, so the baseline is solved freely.
        /// </summary>
        public static IGreisCommand[] InitBlCalib => new IGreisCommand[] { BlCalibMode("off"), SetBlHdMode("off") };

        /// <summary>
        /// IMU interval (and raw interval) to msInt, then InitBlCalib.
        /// </summary>
        public static IGreisCommand[] InitBlImuCalib(int msInt)
        {
            return SetMsint(msInt, msInt).Concat(InitBlCalib).ToArray();
        }

        public static IGreisCommand[] BlStartCalibPack(int epochs)
        {
            return new IGreisCommand[]
            {
                Set("bl_naver", "/par/bl/tune/naver", epochs.ToString(CultureInfo.InvariantCulture)),
                BlCalibMode("on")
            };
        }

        /// <summary>
        /// State (off, run, wait, ready), then percentage.
        /// </summary>
        public static IGreisCommand[] BlCalibProgrPack => new IGreisCommand[]
        {
            Print("bl_state", "/par/bl/calib/state"),
            Print("bl_progress", "/par/bl/calib/progress")
        };

        public static GreisCommand SetFixedBaseLineSetPack(float length)
        {
            return Set("bl_fixed_len", "/par/bl/fixed/len", length);
        }

        public static IGreisCommand[] BaseLineSetPack(float fixedLen, bool userUse)
        {
            return new IGreisCommand[]
            {
                SetFixedBaseLineSetPack(fixedLen),
                Set("bl_fixed_use", "/par/bl/fixed/use", userUse ? "y" : "n")
            };
        }

        #endregion

        #region epochs

        private static string Epoch(string extra = null)
        {
            return "RT," + EpochBody + (string.IsNullOrEmpty(extra) ? "" : "," + extra) + ",ET";
        }

        /// <summary>
        /// Satellite messages only, enough for spectrum collection.
        /// </summary>
        public static IGreisCommand[] TrancateEpoch => new IGreisCommand[]
        {
            Em("epoch_em", EpochWrap, "RT,SI,NN,AN,EL,AZ,EC,E1,E2,E3,E5,ET")
        };

        /// <summary>
        /// Epoch with the dual-antenna baseline.
        /// </summary>
        public static GreisCommand[] MultiDuoEpoch => new[] { Em("epoch_em", EpochWrap, Epoch("BL")) };

        /// <summary>
        /// Epoch with the three baselines of a four-antenna board.
        /// </summary>
        public static GreisCommand[] MultiEpoch => new[] { Em("epoch_em", EpochWrap, Epoch("bL")) };

        /// <summary>
        /// Epoch with baseline and orientation; DmDmiEpoch disables the orientation part.
        /// </summary>
        public static GreisCommand[] DmiEpoch => new[] { Em("epoch_em", EpochWrap, Epoch(DmiMessages)) };

        /// <summary>
        /// Disables the whole epoch channel.
        /// </summary>
        public static GreisCommand[] DmEpoch => new[] { DmWrap("epoch_dm", EpochWrap) };

        public static GreisCommand DmDmiEpoch => DmMessages("epoch_dmi_dm", DmiMessages);

        #endregion

        #region spectrum

        public static GreisCommand[] GnssSpec => new[] { Em("spec_em", SpecWrap, "sP") };

        public static GreisCommand[] DmSpec => new[] { DmMessages("spec_dm", "sP") };

        public static GreisCommand[] GnssSpecNew => new[] { Em("spec_em", SpecWrap, "Sp") };

        public static GreisCommand[] DmSpecNew => new[] { DmMessages("spec_dm", "Sp") };

        public static GreisCommand[] RadioSpec => new[] { Em("radio_spec_em", SpecWrap, "ms") };

        public static GreisCommand[] DmRadioSpec => new[] { DmMessages("radio_spec_dm", "ms") };

        public static GreisCommand SpecNOutParam => Print("spec_nout", "/par/spectr/nout");

        public static GreisCommand SpecFreqStepParam => Print("spec_frqstep", "/par/spectr/frqstep");

        public static GreisCommand[] GetNewSpectrumParamPack => new[] { SpecNOutParam, SpecFreqStepParam };

        public static GreisCommand[] GetNewDuoSpectrumParamPack => new[] { SpecNOutParam, SpecFreqStepParam, GetSpectrAnts() };

        /// <summary>
        /// Per-antenna switches as a list, e.g. "{on,off}" for antennas a and b.
        /// </summary>
        public static GreisCommand GetSpectrAnts()
        {
            return Print("spec_ants", "/par/spectr/ant");
        }

        public static GreisCommand SetSpectrAnt(char ant, bool on)
        {
            return Set($"spec_ant_{ant}", $"/par/spectr/ant/{ant}", OnOff(on));
        }

        #endregion

        #region modems, files, NMEA

        public static GreisCommand GetGsmModel(char driver)
        {
            return Print($"modem_{driver}_model", $"/par/modem/{driver}/model");
        }

        public static GreisCommand GetModemRevision(char driver)
        {
            return Print($"modem_{driver}_rev", $"/par/modem/{driver}/rev");
        }

        public static GreisCommand GetRadioModemSw(char driver)
        {
            return Print($"modem_{driver}_sw", $"/par/modem/{driver}/sw");
        }

        public static GreisCommand GetRadioModemMcu(char driver)
        {
            return Print($"modem_{driver}_mcu", $"/par/modem/{driver}/mcu");
        }

        /// <summary>
        /// Stops logging into file port a, b, ...
        /// </summary>
        public static GreisCommand StopFile(char file)
        {
            return new GreisCommand(GreisCommandType.dm_port, $"stop_file_{file}", "", $"/dev/log/{file}");
        }

        /// <summary>
        /// Meteo NMEA sentences on wrap channel 60, once a second.
        /// </summary>
        public static IGreisCommand NmeaStream => new GreisCommand(GreisCommandType.em, "nmea_em", $"/wrap/{NmeaWrap}", "/msg/nmea/XDR:1");

        public static IGreisCommand NmeaDm => DmWrap("nmea_dm", NmeaWrap);

        #endregion

        #region text

        private static readonly Regex _lineMask = new Regex("^\\s*(?:%([^%]*)%)?(.*?)\\s*$");

        /// <summary>
        /// One typed line ("%c%print,/par/x", "set,/par/x,1", "em,port,msgs", "dm", ...) as a
        /// GreisCommand; commands without a type of their own are sent raw.
        /// </summary>
        public static GreisCommand Parse(string line)
        {
            var match = _lineMask.Match(line ?? string.Empty);
            var comment = match.Groups[1].Value;
            var text = match.Groups[2].Value;
            var comma = text.IndexOf(',');
            var name = comma < 0 ? text : text.Substring(0, comma);
            var rest = comma < 0 ? string.Empty : text.Substring(comma + 1);
            var restComma = rest.IndexOf(',');
            var first = restComma < 0 ? rest : rest.Substring(0, restComma);
            var second = restComma < 0 ? string.Empty : rest.Substring(restComma + 1);

            switch (name.Trim().ToLowerInvariant())
            {
                case "print":
                    return new GreisCommand(GreisCommandType.print, comment, rest);
                case "list":
                    return new GreisCommand(GreisCommandType.list, comment, rest);
                case "set":
                    return new GreisCommand(GreisCommandType.set, comment, first, second);
                case "em":
                    return new GreisCommand(GreisCommandType.em, comment, first, second);
                case "out":
                    return new GreisCommand(GreisCommandType.out_, comment, first, second);
                case "init":
                    return new GreisCommand(GreisCommandType.init, comment, rest);
                case "create":
                    return new GreisCommand(GreisCommandType.create_msg, comment, rest);
                case "remove":
                    return new GreisCommand(GreisCommandType.remove_msg, comment, rest);
                case "dm":
                    if (comma < 0) return new GreisCommand(GreisCommandType.dm, comment);
                    if (restComma < 0) return new GreisCommand(GreisCommandType.dm_port, comment, "", rest);
                    if (first.Length == 0) return new GreisCommand(GreisCommandType.dm_concr, comment, "", second);
                    break;
            }
            return new GreisCommand(GreisCommandType.raw, comment, text);
        }

        /// <summary>
        /// True for on, y, yes, true and 1 (any case, quotes ignored).
        /// </summary>
        public static bool GetBool(string value)
        {
            if (value == null) return false;
            switch (value.Trim().Trim('"').ToLowerInvariant())
            {
                case "on":
                case "y":
                case "yes":
                case "true":
                case "1":
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
