/*
 * Drives a BL calibration on the receiver. InitCalibrate saves the current hd mode before the base
 * initialisation runs. StartCalibrate sends the start pack with Epochs, waits on progress updates
 * parsed by ParseProgress, and then restores the saved mode. Epochs stays 0 until it is set or
 * loaded by GetTuneEpochs, and StartCalibrate uses whatever it holds. Subclasses extend
 * StoreParams and RestoreParams to save and restore more settings around the same run.
 */
using LocalResources.Properties;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Greis;
using System.Globalization;

namespace Gnss.Calib
{
    public class CalibBlProcess : CalibProcess
    {
        private int _epochs;
        public int Epochs
        {
            get { return _epochs; }
            set
            {
                _epochs = value;
                RaisePropertyChanged("Epochs");
            }
        }

        /// <summary>
        /// Mode value that CancelPack sends to turn the calibration off.
        /// </summary>
        private const string _cancel            = "off";
        /// <summary>
        /// Timeout handed to StartUpdateParams, together with 1, in StartCalibrate.
        /// </summary>
        private const int    _defaultTimeout    = 150;

        private bool _completed;
        private string _hdMode;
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

        protected override IGreisCommand[] ProgressPack => GreisParamUtilities.BlCalibProgrPack;
        protected override IGreisCommand[] CancelPack  => new[] { GreisParamUtilities.BlCalibMode(_cancel) };
        protected override IGreisCommand[] SavePack { get; }
        protected override IGreisCommand[] InitPack => GreisParamUtilities.InitBlCalib;

        protected override CalibDeviceProgress ParseProgress(IGreisReply[] reply)
        {
            return GreisParamUtilities.ParseBlProgressReply( reply );
        }

        protected virtual async Task StoreParams()
        {
            string reply = await Receiver.PrintSingleParam(GreisParamUtilities.PrintBlHdMode);
            // An "error" reply is stored as empty, so RestoreParams skips the write.
            _hdMode = (reply != "error") ? reply : string.Empty;
        }

        protected virtual async Task RestoreParams()
        {
            if (!string.IsNullOrEmpty(_hdMode))
            {
                await Receiver.SendSingleParam(GreisParamUtilities.SetBlHdMode(_hdMode));
            }
        }

        public override async Task<string> InitCalibrate()
        {
            await StoreParams();
            return await base.InitCalibrate();
        }

        public override async Task<string> StartCalibrate()
        {
            IGreisReply[] replies = await Receiver.SendParamPackAsync(GreisParamUtilities.BlStartCalibPack(Epochs));
            // A null or empty reply array, or any reply without an RE status (see GreisReply.Ok),
            // counts as failure. In that case the method returns before the update wait and before
            // RestoreParams.
            if (replies == null || replies.Length < 1 || replies.Any(r=>!r.Ok))
                return Resources.CalibrationErrorString;

            await StartUpdateParams(1, _defaultTimeout);
            // Runs after the update wait whether it finished or timed out, so the saved settings
            // come back in both cases.
            await RestoreParams();
            return IsTimeout ? Resources.OperationTimeoutString : string.Empty;
        }

        public async Task GetTuneEpochs()
        {
            string reply = await Receiver.PrintSingleParam(GreisParamUtilities.BlPrintTuneNaver);
            int res;
            // Falls back to 300 on an "error" reply or on text that does not parse. With
            // NumberStyles.Any and the invariant culture, "250" gives 250 and "1,000" gives 1000.
            Epochs = (reply!="error" && int.TryParse(reply, NumberStyles.Any, CultureInfo.InvariantCulture, out res)) ? res : 300;
        }
    }
}
