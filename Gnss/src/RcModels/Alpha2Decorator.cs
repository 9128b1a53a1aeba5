/*
 * Decorator for Alpha2 receivers: one Alpha2GnssReceiver first serves as both model and board, and
 * a Linux board name brings in a separate board delegate.
 */
using Gnss.Greis;
using NetInterfaces;

namespace Gnss.RcModels
{
    class Alpha2Decorator : AbstractDmiDecorator
    {
        private string _board;

        public Alpha2Decorator(RcModelProperties properties)
        {
            specificModel = new Alpha2GnssReceiver(properties);
            specificBoard = specificModel;
        }

        public override string Board
        {
            get { return _board; }
            set
            {
                // Setting the same name again is a no-op, so no new board delegate is created.
                if (_board == value) return;
                _board = value;
                var isLinux = SpecificModelBase.IsLinuxBoard(_board);
                if (isLinux)
                {
                    specificBoard = SpecificModelCreator.Create(_board);
                }
                ((Alpha2GnssReceiver)specificModel).IsLinux = isLinux;
                IsReady = true;
            }
        }

    }
}
