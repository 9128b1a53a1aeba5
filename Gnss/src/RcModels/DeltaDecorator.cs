/*
 * Decorator for Delta receivers: one DeltaGnssReceiver first acts as both model and board until a
 * board name is set.
 */
using Gnss.Greis;
using NetInterfaces;

namespace Gnss.RcModels
{
    class DeltaDecorator : AbstractDmiDecorator
    {
        private string _board;

        public DeltaDecorator(RcModelProperties properties)
        {
            specificModel = new DeltaGnssReceiver(properties);
            specificBoard = specificModel;
        }


        public override string Board
        {
            get { return _board; }
            set
            {
                if (_board == value) return;
                _board = value;
                var isLinux = SpecificModelBase.IsLinuxBoard(_board);
                if (isLinux)
                {
                    // Only Linux boards get a separate delegate from SpecificModelCreator;
                    // otherwise the model keeps answering board questions.
                    specificBoard = SpecificModelCreator.Create(_board);
                }
                ((DeltaGnssReceiver)specificModel).IsLinux = isLinux;
                IsReady = true;
            }
        }
    }
}
