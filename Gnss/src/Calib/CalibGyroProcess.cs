/*
 * Runs gyro calibration as a companion step to the accelerometer calibration. SetAccelProcess
 * links both processes in each direction. After each gyro pass, Complete records the
 * accelerometer's current edge and calls the accelerometer's Complete so it can move on;
 * Deactivate does the same while marking the gyro inactive, which lets the accelerometer advance
 * without pausing. IsInited, IsReady and StopTable track whether a first gyro pass has run and
 * whether the gyro is waiting for the user.
 */
using System;
using System.Threading.Tasks;
using Gnss.Greis;
using LocalResources;

namespace Gnss.Calib
{
    public class CalibGyroProcess : CalibProcess
    {
        public virtual short[] EdgesToCalibrate { get; } = { 0, 2, 4 };
 
        public CalibAccelProcess _accelProcess;
        private bool _isActivated = true;
        private float _w;
        private bool _isReady = true;
        private bool _isInited;
        private short _calibratedEdge = -1;
        private string _autoStartCommand;
        private string _autoStopCommand;
        private bool _stopTable;

        public float W
        {
            get { return _w; }
            set
            {
                _w = value;
                RaisePropertyChanged("W");
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                RaisePropertyChanged("IsActivated");
            } 
        }

        public bool IsReady
        {
            get { return _isReady; }
            set
            {
                _isReady = value;
                RaisePropertyChanged("IsReady");
            }
        }

        public bool IsInited
        {
            get { return _isInited; }
            set
            {
                _isInited = value;
                RaisePropertyChanged("IsInited");
            }
        }

        public short CalibratedEdge
        {
            get { return _calibratedEdge; }
            set
            {
                _calibratedEdge = value;
                RaisePropertyChanged("CalibratedEdge");
                RaisePropertyChanged("IsEdgeToCalibrate");
            }
        }

        public string AutoStartCommand
        {
            get { return _autoStartCommand; }
            set
            {
                _autoStartCommand = value;
                RaisePropertyChanged("AutoStartCommand");
            }
        }
        public string AutoStopCommand
        {
            get { return _autoStopCommand; }
            set
            {
                _autoStopCommand = value;
                RaisePropertyChanged("AutoStopCommand");
            }
        }

        public bool StopTable
        {
            get { return _stopTable; }
            set
            {
                _stopTable = value;
                RaisePropertyChanged("StopTable");
            }
        }

        public bool IsEdgeToCalibrate
        {
            get
            {
                // True when the gyro has recorded the same edge the accelerometer last finished.
                return _accelProcess != null &&  _accelProcess.CalibratedEdge == CalibratedEdge;
            }
        }

        protected override IGreisCommand[] ProgressPack
        {
            get
            {
                var pack = GreisParamUtilities.GyroSendPackProgr;
                return pack;
            }
        }

        protected override IGreisCommand[] InitPack
        {
            get
            {
                var pack = GreisParamUtilities.StartGyroCalib(true, W);
                return pack;
            }
        }

        protected override IGreisCommand[] SavePack
        {
            get
            {
                IGreisCommand[] pack = { GreisParamUtilities.SaveGyroCalib};
                return pack;
            }
        }

        protected override IGreisCommand[] CancelPack
        {
            get
            {
                var pack = new[] { GreisParamUtilities.InitGyroCalib(false) };
                return pack;
            }
        }

        protected override CalibDeviceProgress ParseProgress(IGreisReply[] reply)
        {
            return GreisParamUtilities.ParseGyroProgressReply(reply);
        }

        public override void Init()
        {
            CalibratedEdge = -1;
            base.Init();
        }

        public override async Task<string> StartCalibrate()
        {
            if (IsInited)
            {
                // Set only after a gyro pass has already completed since the last Clear.
                StopTable = true;
            }
            return await base.StartCalibrate();
        }

        public override void Complete()
        {
            base.Complete();
            IsReady = false;
            CompleteAccel();
            // Set after CompleteAccel, so the first pass after Clear does not record an edge in
            // CalibratedEdge.
            IsInited = true; 
        }

        private void CompleteAccel()
        {
            if (_accelProcess != null)
            {
                if (!IsError && IsInited)
                {
                    CalibratedEdge = _accelProcess.Edge;
                }
                _accelProcess.Complete();
            }
        }

        public void SetAccelProcess(CalibAccelProcess accelProcess)
        {
            _accelProcess = accelProcess;
            // Gives the accelerometer its back-reference so its Complete can consult this gyro.
            _accelProcess.GyroProcess = this;
        }

        internal void Clear()
        {
            // Called from the accelerometer's Init to reset the gyro for a new run; it leaves the
            // gyro activated.
            CalibratedEdge = -1;
            IsReady = false;
            IsActivated = true;
            IsInited = false;
            StopTable = false;
        }

        public override void Deactivate()
        {
            Clear();
            // Set after Clear, since Clear turns activation back on.
            IsActivated = false;
            // With the gyro inactive, the accelerometer's Complete advances Edge instead of
            // waiting.
            CompleteAccel();
        }
    }
}
