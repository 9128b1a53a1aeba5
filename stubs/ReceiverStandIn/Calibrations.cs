// A stand-in for the GNSS receiver device: its sensor calibrations.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ReceiverStandIn
{
    /// <summary>
    /// Runs the compass (mag), levels (lvl, six faces), gyro, IMU and baseline (bl) calibrations
    /// started by setting their "/par/.../calib/..." parameters. A run's progress goes from 0 to
    /// 100 percent over CalibrationTime and is written to its read-only progress parameters when
    /// they are read. A finished compass, levels or gyro run waits for "mode save", which writes
    /// what it found ("/sim/.../found") to "/par/.../calib/params"; "mode off" drops it. The IMU
    /// and baseline runs write their results when they finish; the IMU run also writes the gyro
    /// offsets it found to "/par/imu/goffs/offs".
    /// </summary>
    public partial class Receiver
    {
        private const string Mag = "/par/mag/calib/";
        private const string Lvl = "/par/lvl/calib/";
        private const string Gyro = "/par/gyro/calib/";
        private const string Imu = "/par/imu/calib/";
        private const string Bl = "/par/bl/calib/";
        private const string ImuGoffs = "/par/imu/goffs/";

        /// <summary>
        /// When each running calibration started; null while it does not run.
        /// </summary>
        private DateTime? _magStart, _lvlStart, _gyroStart, _imuStart, _blStart;

        private bool _magFound, _lvlFound, _gyroFound;
        private int _lvlEdge = -1;
        private readonly int[] _lvlProgress = new int[6];

        /// <summary>
        /// Time one run (or one levels face) takes; Timeout.InfiniteTimeSpan: it never ends.
        /// </summary>
        public TimeSpan CalibrationTime { get; set; } = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Percent of a run started at start, from CalibrationTime.
        /// </summary>
        private int Percent(DateTime start)
        {
            if (CalibrationTime == Timeout.InfiniteTimeSpan) return 0;
            if (CalibrationTime <= TimeSpan.Zero) return 100;
            var part = (DateTime.UtcNow - start).TotalMilliseconds / CalibrationTime.TotalMilliseconds;
            return (int)Math.Min(100, Math.Floor(100 * part));
        }

        /// <summary>
        /// Brings the progress parameters of the running calibrations up to now; called under
        /// the store's lock.
        /// </summary>
        private void UpdateCalibrations()
        {
            if (_magStart != null)
            {
                var p = Percent(_magStart.Value);
                _params[Mag + "progress"] = Text(p);
                // Enough data once a third is in; checked when all of it is.
                _params[Mag + "collected"] = p >= 30 ? "y" : "n";
                _params[Mag + "checked"] = p == 100 ? "y" : "n";
                if (p == 100)
                {
                    _magStart = null;
                    _magFound = true;
                }
            }
            if (_lvlStart != null)
            {
                _lvlProgress[_lvlEdge] = Percent(_lvlStart.Value);
                _params[Lvl + "progress"] = "{" + string.Join(",", _lvlProgress.Select(Text)) + "}";
                if (_lvlProgress[_lvlEdge] == 100)
                {
                    _lvlStart = null;
                    _lvlFound = _lvlProgress.All(v => v == 100);
                }
            }
            if (_gyroStart != null)
            {
                var p = Percent(_gyroStart.Value);
                _params[Gyro + "progress"] = Text(p);
                if (p == 100)
                {
                    _gyroStart = null;
                    _gyroFound = true;
                }
            }
            if (_imuStart != null)
            {
                var p = Percent(_imuStart.Value);
                var epochs = Int(_params[Imu + "epochs"]);
                _params[Imu + "progress"] = "{" + Text(epochs) + "," + Text(epochs * p / 100) + "}";
                if (p == 100)
                {
                    _imuStart = null;
                    _params[Imu + "state"] = "ready";
                    _params[Imu + "params"] = _params["/sim/imu/found"];
                    // The run also finds the gyro offsets, kept until a gyro save.
                    _gyroFound = true;
                    _params[ImuGoffs + "offs"] = "{" + string.Join(",", Items("/sim/gyro/found").Split(',').Skip(9)) + "}";
                }
            }
            // The IMU's gyro offsets are used once the user calibration is chosen.
            if (_params.ContainsKey(ImuGoffs + "use"))
                _params[ImuGoffs + "use"] = _params.TryGetValue(Gyro + "use", out var use) && use == "user" ? "y" : "n";
            if (_blStart != null)
            {
                var p = Percent(_blStart.Value);
                _params[Bl + "progress"] = Text(p);
                // The first fifth waits for a fixed solution.
                _params[Bl + "state"] = p < 20 ? "wait" : p < 100 ? "run" : "ready";
                if (p == 100)
                {
                    _blStart = null;
                    _params[Bl + "len"] = _params["/sim/bl/len"];
                }
            }
        }

        /// <summary>
        /// Starts, cancels or saves a calibration for a set of its parameters; null when the
        /// value may be stored (value may be changed first), else the GREIS error body.
        /// </summary>
        private string SetCalibration(string path, ref string value)
        {
            UpdateCalibrations();
            var now = DateTime.UtcNow;
            switch (path)
            {
                case Mag + "mode":
                    switch (value)
                    {
                        case "on":
                            _magStart = now;
                            _magFound = false;
                            _params[Mag + "progress"] = "0";
                            _params[Mag + "collected"] = "n";
                            _params[Mag + "checked"] = "n";
                            return null;
                        case "off":
                            _magStart = null;
                            _magFound = false;
                            return null;
                        case "save":
                            if (!_magFound) return NothingToSave;
                            _params[Mag + "params"] = "{" + Items("/sim/mag/found") + "," + _params[Mag + "varnb"] + "}";
                            _magFound = false;
                            value = "off";
                            return null;
                    }
                    return WrongValue;
                case Lvl + "edge":
                    int edge;
                    if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out edge) || edge < 0 || edge > 5)
                        return WrongValue;
                    // The first face of a run starts from nothing; a face set again starts over.
                    if (_params[Lvl + "mode"] != "on")
                        Array.Clear(_lvlProgress, 0, _lvlProgress.Length);
                    _params[Lvl + "mode"] = "on";
                    _lvlEdge = edge;
                    _lvlProgress[edge] = 0;
                    _lvlStart = now;
                    _lvlFound = false;
                    _params[Lvl + "orient"] = Text(edge);
                    _params[Lvl + "progress"] = "{" + string.Join(",", _lvlProgress.Select(Text)) + "}";
                    return null;
                case Lvl + "mode":
                    switch (value)
                    {
                        case "on":
                            if (_params[Lvl + "mode"] != "on")
                                Array.Clear(_lvlProgress, 0, _lvlProgress.Length);
                            return null;
                        case "off":
                            _lvlStart = null;
                            _lvlFound = false;
                            return null;
                        case "save":
                            if (!_lvlFound) return NothingToSave;
                            _params[Lvl + "params"] = "{" + Items("/sim/lvl/found") + "," + _params["/sim/temp"] + "}";
                            _lvlFound = false;
                            value = "off";
                            return null;
                    }
                    return WrongValue;
                case Gyro + "mode":
                    switch (value)
                    {
                        case "on":
                            _gyroStart = now;
                            _gyroFound = false;
                            _params[Gyro + "progress"] = "0";
                            return null;
                        case "off":
                            _gyroStart = null;
                            _gyroFound = false;
                            return null;
                        case "save":
                            if (!_gyroFound) return NothingToSave;
                            _params[Gyro + "params"] = _params["/sim/gyro/found"];
                            _gyroFound = false;
                            value = "off";
                            return null;
                    }
                    return WrongValue;
                case Imu + "mode":
                    switch (value)
                    {
                        case "calib":
                            _imuStart = now;
                            _params[Imu + "state"] = "active";
                            _params[Imu + "progress"] = "{" + _params[Imu + "epochs"] + ",0}";
                            return null;
                        case "off":
                            if (_imuStart != null) _params[Imu + "state"] = "aborted";
                            _imuStart = null;
                            return null;
                    }
                    return WrongValue;
                case Bl + "mode":
                    switch (value)
                    {
                        case "on":
                            _blStart = now;
                            _params[Bl + "state"] = "wait";
                            _params[Bl + "progress"] = "0";
                            return null;
                        case "off":
                            _blStart = null;
                            _params[Bl + "state"] = "off";
                            return null;
                    }
                    return WrongValue;
            }
            return null;
        }

        private const string WrongValue = "{2,,wrong value}";

        private const string NothingToSave = "{3,,no calibration to save}";

        /// <summary>
        /// Items of a "{a,b,c}" parameter without the braces.
        /// </summary>
        private string Items(string path)
        {
            return _params[path].Trim().Trim('{', '}');
        }

        private static string Text(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static int Int(string value)
        {
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result);
            return result;
        }
    }
}
