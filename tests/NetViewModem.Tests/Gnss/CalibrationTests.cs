using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gnss;
using Gnss.Calib;
using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// The calibration processes driven as the calibration screen drives them, through a
    /// GnssReceiver against the receiver stand-in, whose runs last CalibrationTime.
    /// </summary>
    public class CalibrationTests
    {
        private static readonly TimeSpan Period = TimeSpan.FromMilliseconds(40);

        /// <summary>
        /// The stand-in (params.txt with the given lines put over it), whose runs last
        /// calibrationTime, and a receiver detected on it.
        /// </summary>
        private static Task<ReceiverRig> Open(TimeSpan calibrationTime, params string[] paramLines)
        {
            return ReceiverRig.OpenAsync(standIn => standIn.CalibrationTime = calibrationTime, paramLines);
        }

        /// <summary>
        /// The sets the stand-in received whose text contains any of the parts, as "path,value".
        /// </summary>
        private static string[] Sets(ReceiverRig rig, params string[] parts)
        {
            return rig.StandIn.Commands.Where(c => c.Contains("%set,") && parts.Any(c.Contains))
                .Select(c => c.Substring(c.IndexOf("set,", StringComparison.Ordinal) + 4)).ToArray();
        }

        // The screen's processes with a short polling period (and timeout) for the test.

        private class QuickCompass : CalibCompassProcess
        {
            public TimeSpan Timeout = TimeSpan.FromSeconds(10);
            protected override TimeSpan UpdatePeriod => Period;
            protected override TimeSpan UpdateTimeout => Timeout;
        }

        private class QuickAccel : CalibAccelProcess
        {
            protected override TimeSpan UpdatePeriod => Period;
        }

        private class QuickGyro : CalibGyroProcess
        {
            protected override TimeSpan UpdatePeriod => Period;
        }

        [Fact]
        public async Task CompassCalibrationRunsToASavedResult()
        {
            using (var rig = await Open(TimeSpan.FromMilliseconds(300)))
            {
                var compass = new QuickCompass { Receiver = rig.Receiver, VarnB = 0.48f };

                Assert.Equal(string.Empty, await compass.InitCalibrate());
                Assert.Equal(string.Empty, await compass.StartCalibrate());

                Assert.True(compass.IsCompleted);
                Assert.False(compass.IsStarted);
                Assert.True(compass.NeedSave);
                var progress = Assert.IsType<CalibCompassProgress>(compass.CalibProgress);
                Assert.Equal(100f, progress.Progress);
                Assert.True(progress.IsChecked);
                Assert.True(rig.StandIn.Commands.Count(c => c.Contains("print,/par/mag/calib/progress")) > 2);
                // Nothing is kept before the save.
                Assert.Equal("{1,0,0,1,0,1,0,0,0,0}", (await rig.Receiver.GetCompassState()).CalibParamsRaw);

                Assert.Equal(string.Empty, await compass.SaveCalibrate());

                Assert.False(compass.NeedSave);
                var saved = await rig.Receiver.GetCompassState();
                Assert.Equal(new[] { 0.9914f, 0.0123f, -0.0041f, 1.0078f, 0.0066f, 0.9952f, 31.5f, -12.25f, 4.75f, 0.48f }, saved.CalibParams);
                Assert.Equal(new[] { "/par/mag/calib/varnb,0.48", "/par/mag/calib/mode,on", "/par/mag/calib/mode,save" }, Sets(rig, "/par/mag/calib/"));
            }
        }

        /// <summary>
        /// Faces 0 to 5 in turn; on the even ones the gyro runs once the face is done, and a first
        /// gyro run comes before face 0. Gyro and levels results are saved together.
        /// </summary>
        [Fact]
        public async Task LevelsCalibrationRunsSixFacesWithGyroOnTheEvenOnes()
        {
            using (var rig = await Open(TimeSpan.FromMilliseconds(120), "ro /par/rcv/model TRIUMPH3"))
            {
                var accel = new QuickAccel { Receiver = rig.Receiver };
                var gyro = new QuickGyro { Receiver = rig.Receiver, W = 15 };
                gyro.SetAccelProcess(accel);

                Assert.Equal(string.Empty, await accel.InitCalibrate());
                Assert.Equal(string.Empty, await gyro.InitCalibrate());
                Assert.Equal(string.Empty, await gyro.StartCalibrate());
                for (var step = 0; step < 12 && !accel.Completed; step++)
                {
                    if (gyro.IsReady)
                    {
                        Assert.Equal(string.Empty, await gyro.InitCalibrate());
                        Assert.Equal(string.Empty, await gyro.StartCalibrate());
                    }
                    else
                        Assert.Equal(string.Empty, await accel.StartCalibrate());
                }

                Assert.True(accel.Completed);
                Assert.Equal(-1, accel.Edge);
                Assert.Equal(new[] { 100, 100, 100, 100, 100, 100 }, accel.AccelProgr.Progress);
                var gyroOn = "/par/gyro/calib/mode,on";
                Assert.Equal(new[] { "0", gyroOn, "0", gyroOn, "1", "2", gyroOn, "3", "4", gyroOn, "5" },
                    Sets(rig, "/par/lvl/calib/edge", gyroOn).Select(s => s.Replace("/par/lvl/calib/edge,", "")));

                Assert.Equal(string.Empty, await accel.SaveCalibrate());

                var levels = await rig.Receiver.GetLevelsState();
                Assert.True(levels.IsCalibrated);
                Assert.Equal("Passed", levels.ReportParams["result"]);
                Assert.Equal(999.25f, levels.MagnitudeParams);
                var gyroState = await rig.Receiver.GetGyroState();
                Assert.Equal(9, gyroState.K.Length);
                Assert.Equal(new[] { 0.12f, -0.08f, 0.05f }, gyroState.Offsets);
                Assert.True(gyroState.IsMatrixCalculated);
            }
        }

        /// <summary>
        /// The IMU-aided baseline run: the intervals and heading mode it changes come back, and the
        /// length found is the receiver's; there is nothing to save.
        /// </summary>
        /// <summary>
        /// A driver rate the receiver refuses leaves the driver off, and the refusal is the
        /// result the screen shows.
        /// </summary>
        [Fact]
        public async Task CompassDriverWhoseRateIsRefusedReportsIt()
        {
            using (var rig = await Open(TimeSpan.FromMilliseconds(300), "ro /par/imu/msint 100"))
            {
                var compass = new QuickCompass { Receiver = rig.Receiver };

                Assert.NotEqual(string.Empty, await compass.StartDriver());
                Assert.Equal("off", rig.Param("/par/imu/mode"));
            }
        }

        [Fact]
        public async Task BaselineCalibrationRunsToTheLength()
        {
            using (var rig = await Open(TimeSpan.FromMilliseconds(500)))
            {
                var bl = new CalibBlImuProcess { Receiver = rig.Receiver };
                await bl.GetTuneEpochs();
                Assert.Equal(300, bl.Epochs);

                Assert.Equal(string.Empty, await bl.InitCalibrate());
                Assert.Equal("50", rig.Param("/par/imu/msint"));
                Assert.Equal(string.Empty, await bl.StartCalibrate());

                Assert.True(bl.IsCompleted);
                Assert.False(bl.IsTimeout);
                Assert.Equal(BlCalibState.ready, Assert.IsType<CalibBlProgress>(bl.CalibProgress).CalibState);
                Assert.Equal(1.2031f, (await rig.Receiver.GetDuoBaselineState()).CalibLen);
                Assert.Equal("100", rig.Param("/par/raw/msint"));
                Assert.Equal("100", rig.Param("/par/imu/msint"));
                Assert.Equal("on", rig.Param("/par/bl/hd/mode"));
                Assert.Equal(string.Empty, await bl.SaveCalibrate());
            }
        }

        /// <summary>
        /// A cancel while polling ends the run cancelled, not failed; the receiver drops the run,
        /// so a save after it is refused with the receiver's text.
        /// </summary>
        [Fact]
        public async Task CancelledRunEndsCancelled()
        {
            using (var rig = await Open(TimeSpan.FromSeconds(10)))
            {
                var compass = new QuickCompass { Receiver = rig.Receiver };
                Assert.Equal(string.Empty, await compass.InitCalibrate());
                var run = compass.StartCalibrate();
                for (var i = 0; i < 100 && compass.CalibProgress == null; i++)
                    await Task.Delay(10);

                Assert.Equal(string.Empty, await compass.CancelCalibrate());
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));

                Assert.Equal(string.Empty, run.Result);
                Assert.True(compass.IsCanceled);
                Assert.False(compass.IsCompleted);
                Assert.False(compass.IsTimeout);
                Assert.Equal("off", rig.Param("/par/mag/calib/mode"));
                Assert.Contains("no calibration to save", await compass.SaveCalibrate());
                Assert.Equal("{1,0,0,1,0,1,0,0,0,0}", rig.Param("/par/mag/calib/params"));
            }
        }

        [Fact]
        public async Task RunThatNeverCompletesEndsInTimeout()
        {
            using (var rig = await Open(Timeout.InfiniteTimeSpan))
            {
                var compass = new QuickCompass { Receiver = rig.Receiver, Timeout = TimeSpan.FromMilliseconds(300) };
                Assert.Equal(string.Empty, await compass.InitCalibrate());

                Assert.Equal(LocalResources.Properties.Resources.OperationTimeoutString, await compass.StartCalibrate());

                Assert.True(compass.IsTimeout);
                Assert.False(compass.IsCompleted);
                Assert.False(compass.IsStarted);
            }
        }

        /// <summary>
        /// The levels rule's branches beside the magnitude limit (CalibrationScreenTests): under a
        /// model's matrix check (MatrixCheck; its setter is internal) offsets within Config's
        /// limits (the strict ones for the report) and off-diagonal terms 0, of a full list;
        /// without it, no term exactly 1.
        /// </summary>
        [Theory]
        [InlineData(1f, "{1.0021,0,0,0.9987,0,1.0012,8.5,-1.5,0.75,999.25,24.5}", true, false)]
        [InlineData(1f, "{1.0021,0,0,0.9987,0,1.0012,2.5,-10.5,0.75,999.25,24.5}", false, false)]
        [InlineData(1f, "{1.0021,0.02,0,0.9987,0,1.0012,2.5,-1.5,0.75,999.25,24.5}", false, false)]
        [InlineData(1f, "{1.0021,0,0,0.9987,0,1.0012,2.5,-1.5,0.75,999.25}", false, false)]
        [InlineData(float.Epsilon, "{1.0021,0,0,0.9987,0,1.0012,12,-1.5,0.75,900,24.5}", true, true)]
        [InlineData(float.Epsilon, "{1,0,0,1,0,1,0,0,0,1000,25}", false, false)]
        public void LevelsResultIsJudgedByTheRule(float matrixCheck, string calibParams, bool calibrated, bool strong)
        {
            var levels = new CalibAccelDevice { CalibParamsRaw = calibParams, Result = true };
            typeof(CalibAccelDevice).GetProperty("MatrixCheck").SetValue(levels, matrixCheck);

            Assert.Equal(calibrated, levels.IsCalibrated);
            Assert.Equal(strong, levels.IsStrongCalibrated);
            Assert.Equal(strong ? "Passed" : "Failed", levels.ReportParams["result"]);
        }
    }
}
