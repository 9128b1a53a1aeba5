/*
 * Duo variant that clears the duo flag, sets the quatro flag and sends MultiEpoch messages
 * instead.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class QuattroGnssReceiver : DuoGnssReceiver
    {
        public QuattroGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
            // Runs after the DuoGnssReceiver constructor has set IsDuo true, so it reverses that.
            IsDuo = false;
            IsQuatro = true;
        }

        public override GreisCommand[] EpochMessages()
        {
            return GreisParamUtilities.MultiEpoch;
        }
    }
}
