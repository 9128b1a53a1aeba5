/*
 * Drives a gyro calibration that collects gyro messages on three device edges and turns them into
 * per-axis averages and RMS spreads. InitCalibrate saves the receiver's msint values before the
 * base setup. StartCalibrate then clears and starts the stream, runs the base update loop, and
 * stops the stream before putting the saved values back. For each edge, CalculateMatrixes writes
 * the three axis averages into CalibDevice.Ww. CalculateRms must run after it, because it measures
 * spread around those stored averages. StoreRaw keeps that edge's raw bytes, and
 * UpdateCalibratedEdges records the edge once the device accepts it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Greis;

namespace Gnss.Calib
{
    public class CalibIndGyroProcess : CalibGyroProcess
    {
        /// <summary>
        /// Passed to InitIndGyroCalib when the init command pack is built.
        /// </summary>
        private const int interval = 20;
        /// <summary>
        /// Number of messages that counts as a full collection; it also scales GetProgress so that
        /// 1000 messages read as 100.
        /// </summary>
        private const int _count = 1000;

        private DateTime _startTime;
        private int[] _msInts;
        private bool _isCanceled;

        private CalibIndGyroDevice _calibDevice;

        private int[] _calibratedEdges;

        /// <summary>
        /// One raw byte buffer per edge in EdgesToCalibrate, filled by StoreRaw and emptied by
        /// ClearRaw.
        /// </summary>
        public byte[][] Raws { get; } = new byte[3][];

        public override short[] EdgesToCalibrate { get; } = { 0, 2, 5 };

        public IndGyroStreamer MessageStream { get; } = new IndGyroStreamer
        {
            Em = new IGreisCommand[]
            {
                GreisParamUtilities.GyroEm
            },
            Dm = new IGreisCommand[]
            {
                GreisParamUtilities.GyroDm
            },
        };
        protected override IGreisCommand[] InitPack => GreisParamUtilities.InitIndGyroCalib(interval);

        /// <summary>
        /// A cancel also counts as completed, so the collection loop can end early; StartCalibrate
        /// then reports no shortage unless IsTimeout is set.
        /// </summary>
        public override bool IsCompleted => _isCanceled || MessageStream.MessagesCount >= _count;

        public CalibIndGyroDevice CalibDevice
        {
            get { return _calibDevice; }
            set
            {
                _calibDevice = value;
                RaisePropertyChanged();
            }
        }

        public int[] CalibratedEdges
        {
            get { return _calibratedEdges; }
            set
            {
                _calibratedEdges = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when a device is attached and its current edge is 0, 2 or 5.
        /// </summary>
        public bool CorrectEdge => CalibDevice != null && EdgesToCalibrate.Contains(CalibDevice.CurrentEdge);

        public bool Completed
        {
            // An entry counts as filled once it differs from zero by more than float.Epsilon, so
            // an average that is exactly zero reads as not yet measured.
            get
            {
                return CalibDevice != null
                       && CalibDevice.Ww.All(
                           w => Math.Abs(w - 0) > float.Epsilon);
            }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The msint values are read before the base init runs so that RetoreMsint can put them
        /// back after the collection in StartCalibrate.
        /// </summary>
        public override async Task<string> InitCalibrate()
        {
            await StoreMsint();
            return await base.InitCalibrate();
        }

        private async Task StoreMsint()
        {
            var resp = await Receiver.SendParamPackAsync(GreisParamUtilities.GetMsint());
            // Whatever ParseMsIntReply returns is kept as is; restoring later needs at least two
            // values.
            _msInts = GreisParamUtilities.ParseMsIntReply(resp);
        }

        private async Task RetoreMsint()
        {
            if (_msInts != null && _msInts.Length >= 2)
            {
                await Receiver.SendParamPackAsync(GreisParamUtilities.SetMsint(_msInts[0], _msInts[1]));
            }
        }

        /// <summary>
        /// The order matters: the stream is cleared and ordered before the update loop, and it is
        /// disabled before msint is restored.
        /// </summary>
        public override async Task<string> StartCalibrate()
        {
            _isCanceled = false;

            await StartCollectAvAsync();
            await StartUpdateParams(1, 35);
            await StopCollectAvAsync();
            await RetoreMsint();

            // With 1000 messages and no timeout this returns an empty string; with 800 messages it
            // returns the shortage text.
            return IsTimeout || !IsCompleted ? "Not enough data received." : string.Empty;
        }

        public override Task<string> CancelCalibrate()
        {
            _isCanceled = true;
            return Task.FromResult(string.Empty);
        }

        public override void Complete()
        {
            StopTable = true;
        }

        public override Task<CalibDeviceProgress> GetProgress()
        {
            return Task.FromResult((CalibDeviceProgress)new CalibIndGyroProgress
            {
                // Integer division: 537 messages give a progress of 53, and 1000 give 100, which
                // CalibIndGyroProgress treats as complete.
                Progress = MessageStream.MessagesCount / 10
            });
        }

        public async Task StartCollectAvAsync()
        {
            // Clearing first drops the previous edge's messages and resets the count that
            // IsCompleted and GetProgress read.
            MessageStream.Clear();
            _startTime = DateTime.Now;
            await StartNonEpochStream();
            IsStarted = true;
        }

        public async Task StopCollectAvAsync()
        {
            await StopNonEpochStream();
            IsStarted = false;
        }

        public async Task StartNonEpochStream()
        {
            await Receiver.OrderMessages(MessageStream);
        }

        public async Task StopNonEpochStream()
        {
            await Receiver.DisableMessages(MessageStream);
            await MessageStream.Complete();
        }

        /// <summary>
        /// Each access to Avs decodes the whole message list again, so the three averages each
        /// start from a fresh decode.
        /// </summary>
        public string CalculateMatrixes(short edge)
        {
            if (MessageStream.Avs.Length == 0)
            {
                return "No Data";
            }
            if (_isCanceled)
            {
                return "Canceled";
            }
            // Edge 0 maps to slots 0 to 2, edge 2 to slots 3 to 5, and edge 5 to slots 6 to 8 of
            // Ww.
            int startIndex = EdgeToStartIndex(edge);
            CalibDevice.Ww[startIndex] = MessageStream.Avs.Average(m => m.Wx);
            CalibDevice.Ww[startIndex + 1] = MessageStream.Avs.Average(m => m.Wy);
            CalibDevice.Ww[startIndex + 2] = MessageStream.Avs.Average(m => m.Wz);
            return string.Empty;
        }

        /// <summary>
        /// Reads the averages that CalculateMatrixes stored for this edge, so calling it first
        /// would measure spread around whatever Ww already holds.
        /// </summary>
        public string CalculateRms(short edge)
        {
            if (MessageStream.Avs.Length == 0)
            {
                return "No Data";
            }
            if (_isCanceled)
            {
                return "Canceled";
            }
            int startIndex = EdgeToStartIndex(edge);
            CalibDevice.Rms[startIndex] = RmsValue(MessageStream.Avs.Select(m => m.Wx).ToArray(), CalibDevice.Ww[startIndex], MessageStream.Avs.Length);
            CalibDevice.Rms[startIndex + 1] = RmsValue(MessageStream.Avs.Select(m => m.Wy).ToArray(), CalibDevice.Ww[startIndex + 1], MessageStream.Avs.Length);
            CalibDevice.Rms[startIndex + 2] = RmsValue(MessageStream.Avs.Select(m => m.Wz).ToArray(), CalibDevice.Ww[startIndex + 2], MessageStream.Avs.Length);
            return string.Empty;
        }

        public void StoreRaw(short edge)
        {
            // Edge 0, 2 and 5 give slots 0, 1 and 2, which match their positions in
            // EdgesToCalibrate.
            Raws[edge / 2] = MessageStream.GetRawMessages();
        }

        /// <summary>
        /// Nothing is recorded unless the device accepts the update for this edge's start index. A
        /// new array is assigned each time so that the setter raises the change notification, and
        /// an edge already listed is not added twice.
        /// </summary>
        public void UpdateCalibratedEdges(short edge)
        {
            if (!CalibDevice.UpdateCalibrated(EdgeToStartIndex(edge)))
            {
                return;
            }
            if (CalibratedEdges == null)
            {
                CalibratedEdges = new[]
                {
                    (int) edge
                };
                return;
            }
            if (!CalibratedEdges.Contains(edge))
            {
                var tempEdges = new System.Collections.Generic.List<int>();
                tempEdges.AddRange(CalibratedEdges);
                tempEdges.Add(edge);
                CalibratedEdges = tempEdges.ToArray();
            }
        }

        /// <summary>
        /// Gives the root-mean-square deviation of the first n entries around av. For example,
        /// values {1, 3} with av 2 and n 2 give a sum of 2 and a result of 1. Both callers return
        /// early on an empty stream, so n is never zero there.
        /// </summary>
        public static float RmsValue(float[] arr, float av, int n)
        {
            float sum = 0;
            for (var i = 0; i < n; i++)
            {
                sum = sum + (float)Math.Pow(arr[i] - av, 2);
            }
            return (float)Math.Sqrt(sum / n);
        }

        public int EdgeToStartIndex(short edge)
        {
            // An edge that is not in EdgesToCalibrate gives -3.
            return Array.IndexOf(EdgesToCalibrate, edge) * 3;
        }

        public void ClearRaw(short edge)
        {
            var index = Array.IndexOf(EdgesToCalibrate, edge);
            if (index >= 0)
            {
                Raws[index] = null;
            }
        }
    }
}
