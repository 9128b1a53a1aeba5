/*
 * Runs the BL calibration with an IMU output interval: InitPack configures the receiver with an
 * interval of 50. The receiver's own interval values are read before calibration and written back
 * after it. Each override does its own interval work first and then calls the base version, which
 * handles the hd mode.
 */
using Gnss.Greis;
using LocalResources.Properties;
using System.Threading.Tasks;

namespace Gnss.Calib
{
    public class CalibBlImuProcess : CalibBlProcess
    {
        private readonly int _msInt = 50;
        private int[] _msInts;

        protected override IGreisCommand[] InitPack => GreisParamUtilities.InitBlImuCalib(_msInt);
        protected override IGreisCommand[] SavePack { get; }

        protected override async Task StoreParams()
        {
            IGreisReply[] replies = await Receiver.SendParamPackAsync(GreisParamUtilities.GetMsint());
            _msInts = GreisParamUtilities.ParseMsIntReply(replies);
            await base.StoreParams();
        }

        protected override async Task RestoreParams()
        {
            // Only the first two parsed values are sent back. A failed or short parse leaves the
            // receiver's intervals untouched.
            if (_msInts != null && _msInts.Length >= 2)
                await Receiver.SendParamPackAsync(GreisParamUtilities.SetMsint(_msInts[0], _msInts[1]));

            await base.RestoreParams();
        }
    }
}
