using Gnss;
using NetInterfaces;

namespace Controllers.ViewModels
{
    /// <summary>
    /// The identity of a receiver (model, serial, firmware ...) for display.
    /// </summary>
    public class RcStaticViewModel
    {
        private readonly IRcModel _model;

        public RcStaticViewModel(IRcModel model)
        {
            _model = model;
        }

        public RcSettings StaticInfo => _model.StaticInfo;
    }
}
