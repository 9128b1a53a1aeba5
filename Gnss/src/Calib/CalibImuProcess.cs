/*
 * Runs an IMU calibration on a connected receiver on top of the shared CalibProcess flow, and
 * supplies the command packs that flow sends for init, progress, save and cancel. InitCalibrate
 * must run first. It picks the message interval for the receiver model and records the receiver's
 * current interval values before the base init, whose InitPack uses MsInt, _msImuDevInt and the
 * 1000-epoch count. StartCalibrate then puts the IMU into calibration mode, waits on progress
 * updates and writes the recorded intervals back. SwitchCalibration is a separate step that sends
 * SwitchGyroCalibToUser.
 */
using Gnss.Greis;
using LocalResources.Properties;
using System;
using System.Threading.Tasks;

namespace Gnss.Calib
{
    public class CalibImuProcess : CalibProcess
    {
        private const int _epochs = 1000;
        private const string _calib = "calib";
        private const string _cancel = "off";
        private const int _defaultTimeout = 150;

        /// <summary>
        /// Interval values read from the receiver in InitCalibrate; zero means nothing was read, so
        /// RetoreMsint skips that value.
        /// </summary>
        private int _msIntStore;
        private int _msDevStore;

        public string GyroCalibParamsRawBefore { get; set; } = String.Empty;

        public string ImuCalibParamsRawBefore { get; set; } = String.Empty;

        private readonly int _msIntTr3 = 20;
        private readonly int _msIntTr3Nr = 20;
        private int _msInt = 20;
        /// <summary>
        /// Stays 0 unless the model is Tr3Nr, Tr1Mp or PulserOne, so InitPack gets 0 here for every
        /// other model.
        /// </summary>
        private int _msImuDevInt;
        public int MsInt
        {
            get
            {
                return _msInt;
            }
            set
            {
                _msInt = value;
                RaisePropertyChanged("MsInt");
            }
        }

        private bool _completed;
        public bool Completed
        {
            get
            {
                return _completed;
            }
            set
            {
                _completed = value;
                RaisePropertyChanged("Completed");
            }
        }

        protected override IGreisCommand[] ProgressPack => GreisParamUtilities.ImuSendPackProgr;
        protected override IGreisCommand[] InitPack 
            => GreisParamUtilities.InitImuDevMsintCalib(MsInt, _msImuDevInt, _epochs);
        protected override IGreisCommand[] SavePack 
            => new[] { GreisParamUtilities.SaveGyroCalib };
        protected override IGreisCommand[] CancelPack 
            => new[] { GreisParamUtilities.ImuCalibMode(_cancel) };
        private IGreisCommand[] SwitchPack 
            => new[] { GreisParamUtilities.SwitchGyroCalibToUser };

        protected override CalibDeviceProgress ParseProgress(IGreisReply[] reply)
        {
            return GreisParamUtilities.ParseImuProgressReply( reply );
        }

        public override async Task<string> InitCalibrate()
        {
            // Models not listed below keep the current MsInt, which is 20 unless it was set
            // earlier.
            if (Receiver.SpecificModel.Model == RcModels.RcModel.Tr3)
            {
                MsInt = _msIntTr3;
            }
            else if (Receiver.SpecificModel.Model == RcModels.RcModel.Tr3Nr || Receiver.SpecificModel.Model == RcModels.RcModel.Tr1Mp || Receiver.SpecificModel.Model == RcModels.RcModel.PulserOne)
            {
                MsInt = _msIntTr3Nr;
                _msImuDevInt = _msIntTr3Nr;
            }

            // The current values are saved for restore only when the interval is positive. The IMU
            // device interval is read only for the three models that also get _msImuDevInt set.
            if (MsInt > 0)
            {
                _msIntStore = await Receiver.GetMsint();
                if (Receiver.SpecificModel.Model == RcModels.RcModel.Tr3Nr || Receiver.SpecificModel.Model == RcModels.RcModel.Tr1Mp || Receiver.SpecificModel.Model == RcModels.RcModel.PulserOne)
                {
                    _msDevStore = await Receiver.GetImuDevMsint();
                }
            }

            return await base.InitCalibrate();
        }

        private async Task RetoreMsint()
        {
            if (_msIntStore > 0)
                await Receiver.SendSingleParam(GreisParamUtilities.SetRawMsint(_msIntStore));
            if (_msDevStore > 0)
                await Receiver.SendSingleParam(GreisParamUtilities.SetImuDevMsint(_msDevStore));
        }

        public override async Task<string> StartCalibrate()
        {
            // A non-empty reply counts as failure, so the progress wait never starts and nothing
            // is restored.
            if (!string.IsNullOrEmpty(await Receiver.SendSingleParam(GreisParamUtilities.ImuCalibMode(_calib))))
                return Resources.CalibrationErrorString;

            await StartUpdateParams(1, _defaultTimeout);
            // Runs after the wait however it ended: normally, by timeout or with an error.
            await RetoreMsint();

            // Timeout is checked before error, so if both are set the timeout message is returned.
            return IsTimeout ? Resources.OperationTimeoutString : IsError ? Resources.CalibrationErrorString : string.Empty;
        }

        public async Task<string> SwitchCalibration()
        {
            // Nothing is sent without a connection, and the empty string is the same value
            // returned on success.
            if (!Receiver.Connected)
                return string.Empty;

            IGreisReply[] replies = await Receiver.SendParamPackAsync(SwitchPack);
            string res = ProcessReply(replies);
            if (!string.IsNullOrEmpty(res))
                return res;

            return string.Empty;
        }
    }
}
