using System;
using System.Threading.Tasks;
using Controllers.Receiver;
using Gnss;
using Gnss.Calib;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// The calibration screen's calls (ReceiverControls.CalibrateControl) replayed in order through
    /// GnssViewModel against the receiver stand-in: Load reads the sensor states, InitCaliProcess
    /// makes the processes from them, then a command's handler runs.
    /// </summary>
    public class CalibrationScreenTests
    {
        private sealed class Screen
        {
            public GnssViewModel Model;
            public CalibCompassProcess Compass = new CalibCompassProcess();
            public CalibAccelProcess Accel = new CalibAccelProcess();
            public CalibGyroProcess Gyro = new CalibGyroProcess();
            public CalibImuProcess Imu = new CalibImuProcess();

            /// <summary>
            /// Load's reads, then InitCaliProcess.
            /// </summary>
            public static async Task<Screen> LoadAsync(GnssReceiver receiver)
            {
                var screen = new Screen { Model = new GnssViewModel(receiver) };
                var model = screen.Model;
                await model.CompassUpdate();
                await model.LevelsUpdate();
                await model.GyroUpdate();
                await model.ImuUpdate();

                screen.Compass.Receiver = receiver;
                if (model.Compass != null)
                    screen.Compass.VarnB = model.Compass.VarnB;
                screen.Accel.Receiver = receiver;
                if (model.Gyro != null)
                {
                    screen.Gyro.Receiver = receiver;
                    screen.Gyro.W = model.Gyro.W;
                    screen.Gyro.SetAccelProcess(screen.Accel);
                }
                screen.Imu.Receiver = receiver;
                return screen;
            }
        }

        private static Task<ReceiverRig> Open(params string[] paramLines)
        {
            return ReceiverRig.OpenAsync(s => s.CalibrationTime = TimeSpan.FromMilliseconds(100), paramLines);
        }

        [Fact]
        public async Task CompassCalibrationKeepsTheReceiversVarnb()
        {
            using (var rig = await Open("/par/mag/calib/varnb 0.47"))
            {
                var screen = await Screen.LoadAsync(rig.Receiver);

                // cmdCalibCompass
                Assert.Equal(string.Empty, await screen.Compass.InitCalibrate());

                Assert.Equal(0.47f, screen.Model.Compass.VarnB);
                Assert.Equal("0.47", rig.Param("/par/mag/calib/varnb"));
            }
        }

        /// <summary>
        /// cmdCalibImu: offsets before, the run, the switch to the new calibration (offered while
        /// it is not the current one), the report.
        /// </summary>
        [Fact]
        public async Task ImuReportHoldsTheGyroOffsetsAndTheCurrentCalibration()
        {
            using (var rig = await Open())
            {
                var screen = await Screen.LoadAsync(rig.Receiver);
                var model = screen.Model;
                screen.Imu.GyroCalibParamsRawBefore = model.Imu.GyroCalibParamsRaw;
                Assert.Equal(string.Empty, await screen.Imu.InitCalibrate());
                Assert.Equal(string.Empty, await screen.Imu.StartCalibrate());
                await model.ImuUpdate();
                Assert.False(model.Imu.IsCurrentCalib);
                Assert.Equal(string.Empty, await screen.Imu.SwitchCalibration());
                await model.ImuUpdate();

                Assert.Equal("{0,0,0}", screen.Imu.GyroCalibParamsRawBefore);
                Assert.Equal("{0.12,-0.08,0.05}", model.Imu.ReportParams["gyro_offsets"]);
                Assert.True(model.Imu.IsCurrentCalib);
                Assert.Equal("user", model.Imu.IsCurrentCalibStr);
            }
        }

        /// <summary>
        /// cmdCalibGyroEdge 0 right after the screen loads: init, the gyro state, the run.
        /// </summary>
        [Fact]
        public async Task GyroCalibrationStartsFromTheScreensOrderOfCalls()
        {
            using (var rig = await Open("ro /par/rcv/model TRIUMPH3"))
            {
                var screen = await Screen.LoadAsync(rig.Receiver);

                Assert.Equal(string.Empty, await screen.Gyro.InitCalibrate());
                await screen.Model.GyroUpdate();
                Assert.Equal(string.Empty, await screen.Gyro.StartCalibrate());

                Assert.True(screen.Gyro.IsInited);
                Assert.False(screen.Gyro.IsError);
                Assert.Equal(100f, Assert.IsType<CalibGyroProgress>(screen.Gyro.CalibProgress).Progress);
            }
        }

        /// <summary>
        /// The magnitude limit is read from the settings file (Gnss.Calib.Config's section, which
        /// the screens' CalibConfig shares); a lower limit raised above the result refuses it.
        /// The limits apply under a model's matrix check (MatrixCheck, set from the model).
        /// </summary>
        [Fact]
        public async Task LevelsResultOutsideTheSettingsFileLimitsIsRefused()
        {
            using (var rig = await Open("ro /par/rcv/model TRIUMPH3", "ro /par/lvl/calib/params {1.0021,0,0,0.9987,0,1.0012,2.5,-1.5,0.75,997.75,24.5}"))
            {
                var model = new GnssViewModel(rig.Receiver);
                var settings = Config.Instance.Configuration;
                var min = Config.Instance.MagnitudeMin;
                await model.LevelsUpdate();
                typeof(CalibAccelDevice).GetProperty("MatrixCheck").SetValue(model.Levels, 1f);
                Assert.True(model.Levels.IsCalibrated);
                try
                {
                    settings.Set("MagnitudeMin", 998);

                    Assert.False(model.Levels.IsCalibrated);
                    Assert.Equal("Failed", model.Levels.ReportParams["result"]);
                }
                finally
                {
                    settings.Set("MagnitudeMin", min);
                }
            }
        }
    }
}
