/*
 * Runs a compass calibration by supplying the command packs and progress parser that the
 * CalibProcess base sends and reads. For some receiver models, InitCalibrate saves the current
 * message interval and sets a fixed one; Complete sends the saved interval back and sets NeedSave.
 * StartDriver and StopDriver are a pair. StartDriver records the IMU and magnetometer intervals
 * and modes, then switches those drivers on. StopDriver writes the recorded values back, so it
 * relies on StartDriver having run first.
 */
using System;
using System.Threading.Tasks;
using Gnss.Greis;
using Gnss.RcModels;
using LocalResources;

namespace Gnss.Calib
{
    public class CalibCompassProcess : CalibProcess
    {
        /// <summary>
        /// Fixed interval values of 100 that are sent to the receiver during calibration and while
        /// the drivers run.
        /// </summary>
        private readonly int _msIntTr3 = 100;
        private readonly int _msIntTr3Nr = 100;
        private readonly int _msMag = 100;
        private readonly int _msImu = 100;
        /// <summary>
        /// Values read from the receiver before they are overwritten. Zero means nothing was
        /// captured, so the restore steps skip that value.
        /// </summary>
        private int _msIntStore;
        private int _msMagStore;
        private int _msImuStore;
        private float _varnB;
        private string _magMode;
        private string _imuMode;
        private bool _hasImuDriver;

        public float VarnB
        {
            get { return _varnB; }
            set
            {
                _varnB = value;
                RaisePropertyChanged("VarnB");
            }
        }

        protected override IGreisCommand[] ProgressPack
        {
            get
            {
                var pack = GreisParamUtilities.CompassSendPackProgr;
                return pack;
            }
        }

        protected override IGreisCommand[] InitPack
        {
            get
            {
                // Built from VarnB each time it is read, so VarnB must be set before InitCalibrate
                // sends this pack.
                var pack = GreisParamUtilities.StartCompassCalib(true, VarnB);
                return pack;
            }
        }

        protected override IGreisCommand[] SavePack
        {
            get
            {
                IGreisCommand[] pack = {GreisParamUtilities.SaveCompassCalib};
                return pack;
            }
        }

        protected override IGreisCommand[] CancelPack
        {
            get
            {
                var pack = new[] {GreisParamUtilities.InitCompassCalib(false)};
                return pack;
            }
        }

        protected override CalibDeviceProgress ParseProgress(IGreisReply[] reply)
        {
            return GreisParamUtilities.ParseCompassProgressReply(reply);
        }

        public override async Task<string> InitCalibrate()
        {
            var msInt = 0;
            // Only Tr3, Tr3Nr, Tr1Mp and PulserOne get a nonzero interval. For example, Tr3 gives
            // 100 and the interval is changed. Any other model leaves msInt at 0 and its interval
            // is not changed.
            if (Receiver.SpecificModel.Model == RcModel.Tr3)
            {
                msInt = _msIntTr3;
            }
            else if(Receiver.SpecificModel.Model == RcModel.Tr3Nr || Receiver.SpecificModel.Model == RcModel.Tr1Mp || Receiver.SpecificModel.Model == RcModel.PulserOne)
            {
                msInt = _msIntTr3Nr;
            }
            if (msInt > 0)
            {
                // The interval is stored before it is overwritten so that Complete can restore it.
                _msIntStore = await Receiver.GetMsint();
                await Receiver.SendSingleParam(GreisParamUtilities.SetRawMsint(msInt));
            }
            return await base.InitCalibrate();
        }

        public override void Complete()
        {
            base.Complete();
            // Sends the stored interval back only if InitCalibrate captured a positive one.
            RetoreMsint();
            NeedSave = true;
        }


        private async Task RetoreMsint()
        {
            if (_msIntStore > 0)
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetRawMsint(_msIntStore));
            }
        }

        public async Task<string> StartDriver()
        {
            var imuMode = await Receiver.PrintSingleParam(GreisParamUtilities.GetImuMode);
            // A reply of "error" to the IMU mode query counts as no IMU driver. Any other reply
            // counts as a driver present, and that reply is later kept as the mode to restore.
            _hasImuDriver = imuMode != "error";
            // With no IMU or magnetometer driver, nothing is changed and the empty string reports
            // success.
            if (!Receiver.SpecificModel.HasImuDriver && !Receiver.SpecificModel.HasMagDriver && !_hasImuDriver) return string.Empty;

            if (Receiver.SpecificModel.HasImuDriver || _hasImuDriver)
            {
                _msImuStore = await Receiver.GetMsint(GreisParamUtilities.GetImuMsint);
                _imuMode = imuMode;
            }
            if (Receiver.SpecificModel.HasMagDriver)
            {
                _msMagStore = await Receiver.GetMsint(GreisParamUtilities.GetMagMsint);
                _magMode = await Receiver.PrintSingleParam(GreisParamUtilities.GetMagMode);
            }
            string errorMsg;
            if (Receiver.SpecificModel.HasImuDriver || _hasImuDriver)
            {
                // The driver is switched on only if setting its interval returned no error. The
                // first error ends the method before the magnetometer is handled.
                errorMsg = await Receiver.SendSingleParam(GreisParamUtilities.SetImuMsint(_msImu));
                if (string.IsNullOrEmpty(errorMsg))
                {
                    errorMsg = await Receiver.SendSingleParam(GreisParamUtilities.ImuDriverOnSendPack);
                }
                if (!string.IsNullOrEmpty(errorMsg)) return errorMsg;
            }
            if (Receiver.SpecificModel.HasMagDriver)
            {
                errorMsg = await Receiver.SendSingleParam(GreisParamUtilities.SetMagMsint(_msImu));
                if (string.IsNullOrEmpty(errorMsg))
                {
                    errorMsg = await Receiver.SendSingleParam(GreisParamUtilities.MagDriverOnSendPack);
                }
                if (!string.IsNullOrEmpty(errorMsg)) return errorMsg;

            }
            // An empty string means success; a failed rate or switch-on command is returned as
            // the error.
            return string.Empty;
        }

        public async Task<string> StopDriver()
        {
            if (_msMagStore != 0)
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetMagMsint(_msMagStore));
            }
            if (_msImuStore != 0)
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetImuMsint(_msImuStore));
            }
            var errorMsg =string.Empty;
            // The magnetometer is switched off here only if its recorded mode was "off" or "n"
            // before StartDriver turned it on.
            if (_magMode == "off" || _magMode == "n")
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetMagMode(false));
            }
            if (!string.IsNullOrEmpty(_imuMode))
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetImuMode(_imuMode));
            }
            return errorMsg;
        }
    }
}
