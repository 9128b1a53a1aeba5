/*
 * Runs a six-edge level (accelerometer) calibration on a receiver and optionally pairs it with a
 * gyro calibration. CalibAccelProcess sends GREIS command packs through the base CalibProcess and
 * judges each step from CalibAccelProgress, which carries the orientation the receiver reports and
 * a per-edge progress array. Complete either advances Edge or, on even edges with an active gyro,
 * hands control to the linked CalibGyroProcess, which calls Complete again when it finishes. The
 * run ends only after Edge has passed the last edge and every progress entry reads 100.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Greis;
using LocalResources.Properties;

namespace Gnss.Calib
{
    public class CalibAccelProgress : CalibDeviceProgress
    {
        public int Orient { get; set; }
        /// <summary>
        /// Indexed by edge; each entry is the progress reported for that orientation.
        /// </summary>
        public int[] Progress { get; set; }

        public float OrientProgress
        {
            get
            {
                // A null array or an index past its end yields 0.
                if (Progress == null)
                    return 0;
                return Orient >= Progress.Length ? 0 : Progress[Orient];
            }
        }

        public float CurrentProgress(int edge)
        {
            if (Progress == null)
                return 0;
            return edge >= Progress.Length ? 0 : Progress[edge];
        }
    }

    public class CalibAccelProcess : CalibProcess
    {
        /// <summary>
        /// Edge starts one below the first edge, so IsInited is false until Init runs.
        /// </summary>
        private const short _initEdge = -1;
        private bool _completed;
        private CalibGyroProcess _gyroProcess;
        public short[] Edges { get; } = {0,1,2,3,4,5};

        public CalibAccelProgress AccelProgr
        {
            get { return CalibProgress as CalibAccelProgress; }
        }
        
        private short _edge = _initEdge;
      
        public short Edge
        {
            get { return _edge; }
            set
            {
                _edge = value;
                RaisePropertyChanged("Edge");
                RaisePropertyChanged("IsInited");
            }
        }

        /// <summary>
        /// Starts two below the first edge so it can never match an Edge value, including the -1
        /// idle value.
        /// </summary>
        private short _calibratedEdge = _initEdge - 1;

        public short CalibratedEdge
        {
            get { return _calibratedEdge; }
            set
            {
                _calibratedEdge = value;
                RaisePropertyChanged("CalibratedEdge");
            }
        }

        public bool Completed
        {
            get { return _completed; }
            set
            {
                _completed = value;
                RaisePropertyChanged("Completed");
            }
        }

        public CalibGyroProcess GyroProcess
        {
            get { return _gyroProcess; }
            set
            {
                _gyroProcess = value;
                RaisePropertyChanged("GyroProcess");
                RaisePropertyChanged("HasGyro");
            }
        }

        public bool HasGyro
        {
            get { return GyroProcess != null; }
        }

        public bool IsInited
        {
            // Only true for 0 through 5, so the -1 set after a finished run reads as not inited.
            get { return Edges.Contains(Edge); }
        }

        protected override IGreisCommand[] ProgressPack
        {
            get
            {
                var pack = GreisParamUtilities.LevelsSendPackProgr;
                return pack;
            }
        }

        protected override IGreisCommand[] InitPack
        {
            get { return new[] {GreisParamUtilities.InitLevelsCalibEdge(Edge)}; }
        }

        protected override IGreisCommand[] SavePack
        {
            get
            {
                IGreisCommand[] pack = {GreisParamUtilities.SaveLevelsCalib};
                return pack;
            }
        }
        protected override IGreisCommand[] CancelPack
        {
            get
            {
                IGreisCommand[] pack = { GreisParamUtilities.InitLevelsCalib(false) };
                return pack;
            }
        }

        public override bool IsError
        {
            // Flags an error once the current edge has passed 20 while the receiver reports a
            // different orientation.
            get { return AccelProgr != null && AccelProgr.CurrentProgress(Edge) > 20 && AccelProgr.Orient != Edge; }
        }

        public override bool IsCompleted
        {
            // Needs the reported orientation to equal Edge and that orientation's progress to be
            // exactly 100.
            get{ return AccelProgr != null && AccelProgr.Orient == Edge && AccelProgr.OrientProgress == 100; }
        }

        protected override CalibDeviceProgress ParseProgress(IGreisReply[] reply)
        {
            return GreisParamUtilities.ParseAccelProgressReply(reply);
        }

        public override void Init()
        {
            Completed = false;
            Edge = Edges.First();
            // Reset to two below the first edge, matching the field's initial value.
            CalibratedEdge = (short) (_initEdge - 1);
            if (GyroProcess != null)
            {
                GyroProcess.Clear();
            }
            base.Init();
        }

        public override void Complete()
        {
            IsStarted = false;
            if (IsCompleted)
            {
                CalibratedEdge = Edge;
                // Even edges with an active gyro that has not yet recorded this edge pause for the
                // gyro: for example with Edge 0 and gyro CalibratedEdge -1 the gyro is flagged
                // ready and Edge stays 0; once the gyro has recorded 0, the next completed call
                // moves Edge to 1, and odd edge 1 advances straight to 2.
                if (GyroProcess != null && GyroProcess.IsActivated && Edge % 2 != 1 && GyroProcess.CalibratedEdge < Edge)
                {
                    GyroProcess.IsReady = true;
                }
                else
                {
                    Edge++;
                }
                
            }

            // Finishing needs both Edge past 5 and all edge progress values at 100; otherwise the
            // process waits for the next edge.
            if (AccelProgr != null && Edge > Edges.Last() && AccelProgr.Progress.All(p=>p==100) )
            {
                Completed = true;
                Edge = _initEdge;
                CalibratedEdge = (short) (_initEdge -1);
                base.Complete();
            }
        }

        public override async Task<string> StartCalibrate()
        {
            if (GyroProcess != null)
            {
                GyroProcess.StopTable = false;
            }
            // Cleared so progress from the previous edge is not read for the new one.
            CalibProgress = null;
            var reply = await Receiver.SendParamPackAsync(new IGreisCommand[] {GreisParamUtilities.InitLevelsCalibEdge(Edge)});
            // No reply gives the localized error text; a rejected first reply gives the receiver's
            // raw text.
            if (reply == null || reply.Length < 1) return Resources.CalibrationErrorString;
            if (!reply[0].Ok) return reply[0].Raw.Trim();
            return await base.StartCalibrate();
        }

        public override async Task<string> SaveCalibrate()
        {
            if (GyroProcess != null && GyroProcess.IsActivated)
            {
                // A gyro save error is returned and the accelerometer save is not attempted.
                var gyroError = await GyroProcess.SaveCalibrate();
                if (!string.IsNullOrEmpty(gyroError)) return gyroError;
            }
            return await base.SaveCalibrate();
        }

        public override async Task<string> CancelCalibrate()
        {
            if (GyroProcess != null && GyroProcess.IsActivated)
            {
                // The gyro cancel result is not checked; the accelerometer cancel always follows.
                await GyroProcess.CancelCalibrate();
            }
            return await base.CancelCalibrate();
        }
    }
}
